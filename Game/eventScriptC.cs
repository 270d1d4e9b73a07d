using UnityEngine;

public class eventScriptC : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }
	
    void PrintEvent(int num)
    {
    }
	
    /// <summary>
    /// Plays the given clip on this object's AudioSource, which must be attached.
    /// </summary>
    void PlayAudio(AudioClip aud)
    {
        audio.clip = aud;
        audio.Play();
    }
}
