/*
 * One unit entry in a mail report: it sets the sprite and count, then hides the level badge for
 * level 0 and shows the number for any other level.
 */
using UnityEngine;

public class MailArmyIcon : MonoBehaviour
{
    public UISprite Face;
    public UILabel Value;
    public UILabel Level;

    // Use this for initialization
    public void InitInfo(string spriteName,int number,int level)
    {
        Face.spriteName = spriteName;
        Value.text = number + "";

        // Prefabs without a Level label stop here with only the face and count filled.
        if (Level == null)
        {
            return;
        }
        if (level == 0)
        {
            Level.transform.parent.gameObject.SetActive(false);
        }
        else
        {            
            Level.transform.parent.gameObject.SetActive(true);
            Level.text = level + "";
        }
        
    }
}
