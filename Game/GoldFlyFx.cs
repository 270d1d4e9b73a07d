using UnityEngine;

/// <summary>
/// A collected coin that flies on a curve from the mine (EmitterPos) to the resource counter of
/// the main menu (UITargetTrans, under the UI camera) and is destroyed when it arrives.
/// </summary>
public class GoldFlyFx : MonoBehaviour
{
    public Vector3 EmitterPos;
    public Transform UITargetTrans;
    public float FlyTime = 0.8f;

    private Bezier mBezier;
    private float mElapsed;

    void Start()
    {
        // The counter's place on the screen, carried into the world at the emitter's depth.
        Vector3 screen = GameGui.UICamera.WorldToScreenPoint(UITargetTrans.position);
        screen.z = EmitterPos.z - Camera.main.transform.position.z;
        Vector3 target = Camera.main.ScreenToWorldPoint(screen);
        target.z = EmitterPos.z;

        // The coins of one collect spread out on their way up before they turn to the counter.
        Vector3 p1 = EmitterPos + new Vector3(Random.Range(-20f, 20f), Random.Range(20f, 40f), 0f);
        Vector3 p2 = target + new Vector3(Random.Range(-20f, 20f), Random.Range(-20f, 0f), 0f);
        mBezier = new Bezier(EmitterPos, p1, p2, target);
    }

    void Update()
    {
        mElapsed += Time.deltaTime;
        float t = Mathf.Min(mElapsed / FlyTime, 1f);
        transform.position = mBezier.GetPointAtTime(t);
        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
