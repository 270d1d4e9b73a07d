using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The touches of this frame, rebuilt by Update. The left mouse button stands in for one finger,
/// as the engine reports it: Began on the frame it goes down, Moved or Stationary while it is
/// held, Ended on the frame it comes up.
/// </summary>
public class XInput
{
    public List<XTouch> Touches = new List<XTouch>();

    private bool mMouseDown;
    private Vector3 mLastMousePosition;

    public void Init()
    {
        Touches.Clear();
        mMouseDown = false;
        mLastMousePosition = UnityEngine.Input.mousePosition;
    }

    public void Update(float elapsed)
    {
        Touches.Clear();
        Vector3 position = UnityEngine.Input.mousePosition;
        Vector3 delta = position - mLastMousePosition;

        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            mMouseDown = true;
            Touches.Add(new XTouch(XTouchPase.Began, position, Vector3.zero));
        }
        else if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            mMouseDown = false;
            Touches.Add(new XTouch(XTouchPase.Ended, position, delta));
        }
        else if (mMouseDown)
        {
            Touches.Add(new XTouch(delta == Vector3.zero ? XTouchPase.Stationary : XTouchPase.Moved, position, delta));
        }
        mLastMousePosition = position;
    }

    public void Quit()
    {
        Touches.Clear();
        mMouseDown = false;
    }

    /// <summary>
    /// Takes the current mouse position as the last one, so the next delta starts from here.
    /// </summary>
    public void ResetMousePosition()
    {
        mLastMousePosition = UnityEngine.Input.mousePosition;
    }
}
