/*
 * Fills a magic icon from three numbers. A positive unLockLevel shows only that level and grays
 * the face; zero or less shows the level and cost and restores the face atlas. For example,
 * InitInfo(2, 5, 100) shows just "5".
 */
using UnityEngine;

public class MagicIcon : MonoBehaviour
{
    public UILabel Level;
    public UILabel UnlockLevel;
    public UILabel PointCost;
    public UISprite Face;

    public void InitInfo(int level,int unLockLevel,int firstCost)
    {
        if (unLockLevel > 0)
        {
            Level.parent.gameObject.SetActive(false);
            PointCost.gameObject.SetActive(false);
            UnlockLevel.parent.gameObject.SetActive(true);
            UnlockLevel.text = unLockLevel + "";

            Face.atlas = GameGui.AtlasToGray(Face.atlas);

        }
        else
        {
            Level.parent.gameObject.SetActive(true);
            Level.text = level + "";

            PointCost.gameObject.SetActive(true);
            PointCost.text = firstCost + "";

            
            UnlockLevel.parent.gameObject.SetActive(false);

            Face.atlas = GameGui.AtlasBack(Face.atlas);

        }
    }
}
