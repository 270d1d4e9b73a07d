using UnityEngine;

/// <summary>
/// One hint of the Alert panel: a copy of the panel's model hint that shows the text of its tip
/// and plays its "Hint" animation, at whose end the panel removes it.
/// </summary>
public class TipsInfo : MonoBehaviour
{
    /// <summary>
    /// The hint's label; the tip's localisation key is its member name.
    /// </summary>
    public UILocalize Content;

    public void InitInfo(ETipsType type)
    {
        Content.SetKey(type.ToString());
        GetComponent<Animation>().Play("Hint");
    }
}
