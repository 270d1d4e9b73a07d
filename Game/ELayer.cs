/// <summary>
/// Engine layers of the town. Layer 8 holds the clickable facilities (GameGui ray casts), so the
/// rooms' colliders sit on a layer of their own.
/// </summary>
public enum ELayer
{
    RoomCollider = 9,
}

/// <summary>
/// The layer StoryController compares a Move step's target with, as NGController does with the
/// literal 8 for the same step: a target on it is a facility of the town (layer 8, Building.cs),
/// whose position is carried through the screen onto the UI camera.
/// </summary>
public enum VellelioGameLayer
{
    VELLELIO_UI = 8,
}
