/*
 * Plays click sounds through one shared AudioSource, found at start on the Sound child of the
 * GameApp object. If the same object has a UIButton, its click plays AudioClip. PlaySound plays
 * the given clip, or AudioClip when the given one is null.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{

    private UIButton ButtonTarget;

    public AudioClip AudioClip;
    private AudioSource AudioSource;

	// Use this for initialization
	void Start ()
	{
	   ButtonTarget = gameObject.GetComponent<UIButton>();
	    if (ButtonTarget != null)
	    {
	        ButtonTarget.onClick.Add(new EventDelegate(OnClickButton));
	    }
        // PlayOneShot lets clips overlap on the one shared source.
        AudioSource = GameObject.Find("GameApp").transform.FindChild("Sound").GetComponent<AudioSource>();
	}
	
    private void OnClickButton()
    {
        if (AudioClip != null)
        {
            AudioSource.PlayOneShot(AudioClip);
        }
    }

    /// <summary>
    /// call this function to play a sound
    /// </summary>
    public void PlaySound(AudioClip ac)
    {
        if (ac != null)
        {
            AudioSource.PlayOneShot(ac);
        }
        else if (AudioClip != null)
        {
            AudioSource.PlayOneShot(AudioClip);
        }

    }
}
