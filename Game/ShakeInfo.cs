/*
 * Holds four camera-shake presets in a static table and parses them on request. Awake publishes
 * the component as the static shakeInfo. Start empties the table and refills it with presets keyed
 * 1 to 4, each a comma string of four floats. GetShakeLevelInfo splits the string for a key into a
 * ShakeFloat4 of time length, range, frequency and damping, returning null for an unknown key.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShakeInfo : MonoBehaviour
{
    public GameObject CameraObj;
    public static ShakeInfo shakeInfo;

    static Dictionary<int, string> ShakeLevelInfo = new Dictionary<int, string>();
	void Awake()
	{
		shakeInfo = this;
	}
	// Use this for initialization
	void Start () 
    {
		// The table is static and outlives any one component, so it is emptied before being filled
		// again.
		if(ShakeInfo.ShakeLevelInfo.Count > 0)
	    {
			for(int i = 0;i < ShakeInfo.ShakeLevelInfo.Count;i++)
			{
				ShakeInfo.ShakeLevelInfo.Remove(i);
			}
			ShakeInfo.ShakeLevelInfo.Clear();
		}
	    ShakeDataInit();
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    void ShakeDataInit()
    {
		string ShakeLevel_1 = "0.8,0.6,0.07,1.0";
		string ShakeLevel_2 = "1,0.6,0.08,1.0";
		string ShakeLevel_3 = "1,1,0.08,1.0";
		string ShakeLevel_4 = "1.2,1.2,0.08,1.0";
        // The empty check keeps Add from throwing on keys already present.
        if(ShakeInfo.ShakeLevelInfo.Count == 0)
        {
            ShakeInfo.ShakeLevelInfo.Add(1,ShakeLevel_1);
            ShakeInfo.ShakeLevelInfo.Add(2,ShakeLevel_2);
            ShakeInfo.ShakeLevelInfo.Add(3,ShakeLevel_3);
            ShakeInfo.ShakeLevelInfo.Add(4,ShakeLevel_4);
        }
    }

    public class ShakeFloat4{
        float mTimeLength;
        float mShakeRange;
        float mFrequency;
        float mDamping;
        public float TimeLength{
            set{
                this.mTimeLength = value;
            }
            get{
                return this.mTimeLength;
            }
        }
        public float ShakeRange{
            set{
                this.mShakeRange = value;
            }
            get{
                return this.mShakeRange;
            }
        }
        public float Frequency{
            set{
                this.mFrequency = value;
            }
            get{
                return this.mFrequency;
            }
        }
        public float Damping{
            set{
                this.mDamping = value;
            }
            get{
                return this.mDamping;
            }
        }
    }
    

    /// <summary>
    /// Parses a new object on each call. The preset needs four fields and exists only after some
    /// instance has run Start.
    /// </summary>
    public static ShakeInfo.ShakeFloat4 GetShakeLevelInfo(int key)
    {
        if(ShakeInfo.ShakeLevelInfo.ContainsKey(key))
        {
            string[] target = ShakeInfo.ShakeLevelInfo[key].Split(',');
            return new ShakeInfo.ShakeFloat4()
            {
                TimeLength = CommonSettings.ToFloat(target[0]),
                ShakeRange = CommonSettings.ToFloat(target[1]),
                Frequency = CommonSettings.ToFloat(target[2]),
                Damping = CommonSettings.ToFloat(target[3]),
            };
        }

        return null;
    }
    

}
