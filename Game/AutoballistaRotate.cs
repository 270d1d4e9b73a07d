/*
 * Periodically turns the child object named "Rotation" about its Y axis. It waits out a stand
 * timer, turns in a random direction for a random 1 to 3 seconds, then waits again; without that
 * child it does nothing.
 */
using System;
using UnityEngine;

public class AutoballistaRotate : MonoBehaviour
{
    private static int msAutoballistaStandTime = 6;
    private static int msAutoballistaRotateSpeed = 50;
    private static int randomSeed = 1;
    private float mStandTimeLeft;
    /// <summary>
    /// Each instance takes the next value of the shared seed counter, so instances get different
    /// random sequences.
    /// </summary>
    private System.Random mRandom = new System.Random(randomSeed++);
    private GameObject mRotateObject;

    private bool mIsStartRotate = false;

    private bool mIsRotateRight;
    private float mRotateTime;
    private void Start()
    {
        mRotateObject = XUtility.FindGameObjectInChildrenRecursively(gameObject, "Rotation");
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        if(mRotateObject == null)
        {
            return;
        }
        if (!mIsStartRotate)
        {
            mStandTimeLeft -= deltaTime;
            if (mStandTimeLeft <= 0)
            {
                mIsRotateRight = mRandom.NextDouble() > 0.5 ? true : false;
                // NextDouble is in [0, 1), so the turn lasts from 1 up to but not including 3
                // seconds.
                mRotateTime = (float)mRandom.NextDouble() * 2 + 1;
                mIsStartRotate = true;
                // The stand timer is refilled here but only counts down while not rotating, so
                // each pause lasts 6 seconds after a turn ends. Because it starts at 0, the first
                // turn begins on the first frame.
                mStandTimeLeft = msAutoballistaStandTime;
            }
        }
        else if (mIsStartRotate)
        {
            if(mRotateObject == null){
                return;
            }
            
            if (mIsRotateRight)
            {
                // Turns at 50 degrees per second; "right" is the negative Y direction.
                mRotateObject.transform.Rotate(new Vector3(0, -deltaTime * msAutoballistaRotateSpeed, 0));
            }
            else
            {
                mRotateObject.transform.Rotate(new Vector3(0, deltaTime * msAutoballistaRotateSpeed, 0));
            }

            mRotateTime -= deltaTime;
            if (mRotateTime <= 0)
            {
                mIsStartRotate = false;
            }
        }
    }
}
