using UnityEngine;

/// <summary>
/// Grows its object from nothing to its own size over GrowTime seconds, so a facility's attack
/// range marker opens up when it appears.
/// </summary>
public class GradCubage : MonoBehaviour
{
    public float GrowTime = 0.2f;

    private Vector3 mScale;
    private float mElapsed;

    void Start()
    {
        mScale = transform.localScale;
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (mElapsed >= GrowTime)
        {
            return;
        }
        mElapsed += Time.deltaTime;
        transform.localScale = mScale * Mathf.Min(mElapsed / GrowTime, 1f);
    }
}
