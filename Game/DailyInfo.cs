/*
 * Shows the daily medal reward and lets the player claim it. Show stores the reward and returns
 * true only when it holds some gold, meat or crystal; in that case it shows the medal count, the
 * claim button and each nonzero currency. Otherwise Show hides everything. A claim calls
 * GameWorld.GetDaily and adds each nonzero currency to the player town. It then records the
 * action, clears both the world's and the local reward, and hides the panel.
 */
using UnityEngine;

public class DailyInfo : MonoBehaviour
{
	public UIButton ButtonGet;
	
	public UILabel MedalValue;
	
	public UILabel GoldValue;
	
	public UILabel MeatValue;
	
	public UILabel CrystalValue;
	
	private GameWorld.Daily mDaily;

    public DailyInfo()
	{
		
	}
	
	
	// Use this for initialization
	void Start () 
	{
		ButtonGet.onClick.Add(new EventDelegate(OnclickButtonGet));
	}
	
	/// <summary>
	/// Gets the daily.
	/// </summary>
	/// <param name="dailty">Dailty.</param>
	public bool Show(GameWorld.Daily dailty)
	{
		bool result = false;
		mDaily = dailty;
		if (dailty != null)
		{
            // Medals alone do not count: a reward with only medals is hidden, and Show returns
            // false.
            if (dailty.mGold > 0 || dailty.mMeat > 0 || dailty.mCrystal > 0)
            {
				MedalValue.transform.parent.gameObject.SetActive(true);
				MedalValue.text = dailty.mMedal+string.Empty;
				ButtonGet.gameObject.SetActive(true);
				if (dailty.mGold>0)
				{
					GoldValue.transform.parent.gameObject.SetActive(true);
					GoldValue.text = dailty.mGold+string.Empty;
				}
				else
				{
					GoldValue.transform.parent.gameObject.SetActive(false);
				}
				if (dailty.mMeat>0)
				{
					MeatValue.transform.parent.gameObject.SetActive(true);
					MeatValue.text = dailty.mMeat+string.Empty;
				}
				else
				{
					MeatValue.transform.parent.gameObject.SetActive(false);
				}
				if (dailty.mCrystal>0)
				{
					CrystalValue.transform.parent.gameObject.SetActive(true);
					CrystalValue.text = dailty.mCrystal+string.Empty;
				}
				else
				{
					CrystalValue.transform.parent.gameObject.SetActive(false);
				}
				result = true;
			}
			else
			{
				Hidden();
			}
		}
		else
		{
			Hidden();
		}
		return result;
	}
	
	/// <summary>
	/// Each value is hidden through its label's parent object, so the whole row goes with it.
	/// </summary>
	public void Hidden()
	{
		ButtonGet.gameObject.SetActive(false);
		CrystalValue.transform.parent.gameObject.SetActive(false);
		MeatValue.transform.parent.gameObject.SetActive(false);
		GoldValue.transform.parent.gameObject.SetActive(false);
		MedalValue.transform.parent.gameObject.SetActive(false);
	}
	
	private void OnclickButtonGet()
	{
		GameApp.GameWorld.GetDaily();
        Town playerTown = GameApp.GameWorld.PlayerTown;
        // mDaily must be non-null here; the button is shown only after Show found a nonzero
        // reward.
        if (mDaily.mGold > 0 || mDaily.mMeat > 0 || mDaily.mCrystal>0)
        {
        	if (mDaily.mGold>0)
			{
				playerTown.AddResources(ECurrencyType.Gold,mDaily.mGold, "daily_medal_reward");
			}
			if (mDaily.mMeat>0)
			{
				playerTown.AddResources(ECurrencyType.Meat,mDaily.mMeat, "daily_medal_reward");
			}
			if (mDaily.mCrystal>0)
			{
				playerTown.AddResources(ECurrencyType.Crystal,mDaily.mCrystal, "daily_medal_reward");
			}

            GameApp.GameWorld.AddRecordAction(ERecordAction.ReceiveRewardDaily);
			// Clearing both references means the same reward cannot be added again from this
			// panel.
			GameApp.GameWorld.mDaily = null;
			mDaily = null;
        }
        Hidden();
	}
}
