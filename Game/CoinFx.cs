using UnityEngine;

/// <summary>
/// A coin or drink that pops out of a looted or collected building: it is thrown up and sideways
/// at random, falls back under gravity and is destroyed after LifeTime seconds.
/// </summary>
public class CoinFx : MonoBehaviour
{
    public float LifeTime = 1f;
    public float Gravity = 60f;

    private Vector3 mVelocity;
    private float mElapsed;

    void Start()
    {
        mVelocity = new Vector3(Random.Range(-10f, 10f), Random.Range(20f, 30f), 0f);
    }

    void Update()
    {
        float elapsed = Time.deltaTime;
        mElapsed += elapsed;
        mVelocity.y -= Gravity * elapsed;
        transform.position = transform.position + mVelocity * elapsed;
        if (mElapsed >= LifeTime)
        {
            Destroy(gameObject);
        }
    }
}
