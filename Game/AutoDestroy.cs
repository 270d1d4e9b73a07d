using UnityEngine;

/// <summary>
/// Destroys its object DelayTime seconds after it starts. The delay may be changed while it runs:
/// a looping effect gets a very long one and is ended by setting it to 0.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float DelayTime = 1f;

    private float mElapsed;

    void Update()
    {
        mElapsed += Time.deltaTime;
        if (mElapsed >= DelayTime)
        {
            Destroy(gameObject);
        }
    }
}
