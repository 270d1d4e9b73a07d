/// <summary>
/// Names of the monsters' animation clips.
/// </summary>
public enum EAnimation
{
    Victory,
}
