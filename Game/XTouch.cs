using UnityEngine;

/// <summary>
/// Phase of a touch in XInput.Touches.
/// </summary>
public enum XTouchPase
{
    Began,
    Moved,
    /// <summary>held down without moving this frame</summary>
    Stationary,
    Ended,
}

/// <summary>
/// One touch of XInput.Touches: its phase this frame, its screen position and how far it moved
/// since the last frame.
/// </summary>
public class XTouch
{
    public XTouchPase Phase;
    public Vector3 Position;
    public Vector3 DeltaPosition;

    public XTouch(XTouchPase phase, Vector3 position, Vector3 deltaPosition)
    {
        Phase = phase;
        Position = position;
        DeltaPosition = deltaPosition;
    }
}
