/*
 * Moves the object along a Bezier curve defined by the four points given to InitFly. t grows by
 * 0.015 each frame, so it passes 1 after about 67 frames, at which point the object is destroyed.
 */
using UnityEngine;

public class CollectFly : MonoBehaviour
{
	
	Vector2 p0;
	Vector2 p1;
	Vector2 p2;
	Vector2 p3;
	float t;
    bool mIsFly = false;
	Bezier myBezier;
    void Update()
    {
        if (mIsFly)
        {
		t+=0.015f;
		myBezier = new Bezier(p0, p1, p2, p3);
		Vector3 target = myBezier.GetPointAtTime(t);
		transform.position = new Vector3(target.x,target.y,0);
		if(t>1){
                mIsFly = false;
			    DestroyObject(gameObject);
		}
        }
    }
    public void InitFly(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
        this.p3 = p3;
        mIsFly = true;
    }
}
