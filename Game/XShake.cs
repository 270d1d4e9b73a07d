using UnityEngine;

/// <summary>
/// Shakes the object it is put on (the camera) for TimeLength seconds: every Frequency seconds the
/// object jumps to a new random offset of up to ShakeRange on x and y, and the range shrinks over
/// the shake as Damping says (1 brings it to nothing at the end, 0 keeps it). At the end the object
/// is back where the shake found it and the component removes itself. Moves made by others during
/// the shake are kept.
/// </summary>
public class XShake : MonoBehaviour
{
    public float TimeLength;
    public float ShakeRange;
    public float Frequency;
    public float Damping;

    private float mTimer;
    private float mStepTimer;
    private Vector3 mOffset = Vector3.zero;

    void Update()
    {
        mTimer += Time.deltaTime;
        if (mTimer >= TimeLength)
        {
            transform.position -= mOffset;
            mOffset = Vector3.zero;
            Destroy(this);
            return;
        }

        mStepTimer += Time.deltaTime;
        if (mStepTimer >= Frequency)
        {
            mStepTimer = 0f;
            float range = Mathf.Max(0f, ShakeRange * (1f - Damping * mTimer / TimeLength));
            Vector3 offset = new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0f);
            transform.position += offset - mOffset;
            mOffset = offset;
        }
    }
}
