using System;
using UnityEngine;

/// <summary>
/// Sits on a model and passes the events of its animation clips to whoever listens: an attack clip
/// carries an audio event as the swing starts, an effect event, and the focus event at the moment it
/// strikes. An attack plays its clip and then makes itself the listener (OnAnimEvent), so a new
/// listener means a clip has just been played for it: the clip's events go to it on the next update,
/// in that order. Speed is the play speed of the model's clips (negative plays them backwards, as a
/// spinning unit turning the other way). AutoPlayClip is the sound the model plays by itself and
/// Particle the particle object that goes with the model.
/// </summary>
public class AnimationController : MonoBehaviour
{
    public enum AnimEventType
    {
        AnimFocus,
        AnimAudio,
        AnimEffect,
    }

    public delegate void AnimEventHandler(AnimationState anim, string message);

    public AnimEventHandler OnAnimEvent;
    public AudioClip AutoPlayClip;
    public GameObject Particle;
    public float Speed = 1f;

    private AnimEventHandler mServedHandler;
    private float mAppliedSpeed = 1f;

    void Update()
    {
        if (Speed != mAppliedSpeed)
        {
            mAppliedSpeed = Speed;
            Animation clips = GetComponent<Animation>();
            if (clips != null)
            {
                foreach (string clipName in Enum.GetNames(typeof(BattleUnitAction)))
                {
                    AnimationState state = clips[clipName];
                    if (state != null)
                    {
                        state.speed = Speed;
                    }
                }
            }
        }

        if (OnAnimEvent != null && OnAnimEvent != mServedHandler)
        {
            mServedHandler = OnAnimEvent;
            PlayClipEvents(mServedHandler);
        }
    }

    private void PlayClipEvents(AnimEventHandler handler)
    {
        Animation clips = GetComponent<Animation>();
        AnimationState state = null;
        if (clips != null)
        {
            foreach (string clipName in Enum.GetNames(typeof(BattleUnitAction)))
            {
                if (clips.IsPlaying(clipName))
                {
                    state = clips[clipName];
                }
            }
        }
        handler(state, AnimEventType.AnimAudio.ToString());
        handler(state, AnimEventType.AnimEffect.ToString());
        handler(state, AnimEventType.AnimFocus.ToString());
    }
}
