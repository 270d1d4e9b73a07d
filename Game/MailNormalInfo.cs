/*
 * Fills one battle mail entry from a Mail: destruction percentage, stars, win or lose text,
 * rewards, enemy name and level, the replay and revenge buttons, and a table of unit icons cloned
 * from IconModel. InitInfo does the full setup and ends by calling UpdateInfo, which refreshes the
 * elapsed time since the battle and the revenge button's visibility and can be called again on its
 * own. Cloned icons are kept in mIconList and destroyed at the start of each InitInfo, so repeated
 * calls replace the table rather than adding to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailNormalInfo : MonoBehaviour
{
    public UILabel CombatProgress;

    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;

    public GameObject TextLose;
    public GameObject TextWin;

    public UILabel TextTimeLeft;

    public UIButton ButtonReplay;
    public UIButton ButtonRevenge;

    public UILabel GoldValue;
    public UILabel MeatValue;
    public UILabel LevelValue;
    public UILabel MedalValue;


    public UILabel Name;
    public UITable TableArmy;
    public MailArmyIcon IconModel;

    private List<MailArmyIcon> mIconList = new List<MailArmyIcon>();

    public Mail mMail;

    public void InitInfo(Mail mail)
    {
        mMail = mail;
        CombatProgress.text = mMail.DestroyPartion + "%";
        InitStar(mMail.Star);

        // Only one of TextWin and TextLose is hidden, and the other keeps its prefab state. With
        // Result 0, a Defense mail keeps TextWin and an Attack mail keeps TextLose, so the same
        // Result reads the opposite way for the two types.
        if (mMail.Type == EMailType.Defense)
        {
            if (mMail.Result == 0)
            {
                TextLose.SetActive(false);
            }
            else
            {
                TextWin.SetActive(false);
            }                    
        }
        else if (mMail.Type == EMailType.Attack)
        {
            if (mMail.Result == 0)
            {
                TextWin.SetActive(false);                
            }
            else
            {
                TextLose.SetActive(false);              
            }
        }

        LevelValue.text = mail.EnemyLevel + "";

        // An empty ReplayId hides the replay button. Otherwise a handler is added, and each
        // InitInfo call adds one more.
        if (mail.ReplayId.Length == 0)
        {
            ButtonReplay.gameObject.SetActive(false);

        }
        else
        {
            ButtonReplay.onClick.Add(new EventDelegate(OnClickReplay));
        }

        if (mMail.Type == EMailType.Attack)
        {
            if (ButtonRevenge != null)
            {
                ButtonRevenge.gameObject.SetActive(false);
            }
            
        }
        else if (mMail.Type == EMailType.Defense)
        {
            if (ButtonRevenge != null)
            {
                
                // The revenge button shows only when Revenge equals 1; UpdateInfo repeats this
                // check on later refreshes.
                if (mMail.Revenge == 1)
                {
                    ButtonRevenge.gameObject.SetActive(true);
                    ButtonRevenge.onClick.Add(new EventDelegate(OnClickRevenge));
                }
                else
                {
                    ButtonRevenge.gameObject.SetActive(false);
                }
            }

        }

        GoldValue.text = mMail.AwardGold+"";
        MeatValue.text = mMail.AwardMeat + "";
        // Positive medal counts get a leading "+", so 12 shows "+12", while 0 shows "0" and -5
        // shows "-5".
        MedalValue.text = mMail.AwardMedal >0 ?"+"+  mMail.AwardMedal: mMail.AwardMedal + "";
        
        Name.text = mMail.EnemyName;


        IconModel.gameObject.SetActive(false);
        ClearIconList();
        // Monsters holds entries joined by "+", each made of three integers joined by "-": unit
        // type, template id and count. Example: two entries split at "+" give two icons. A part
        // that is missing or not a number makes int.Parse or the array index throw.
        if (mMail.Monsters.Length > 0)
        {
            string[] str = mMail.Monsters.Split("+".ToCharArray());
            for (int i = 0; i < str.Length; i++)
            {
                string[] strArm = str[i].Split("-".ToCharArray());
                var type = (ECombatUnitType)int.Parse(strArm[0]);                
                int tid = int.Parse(strArm[1]);
                int number  = int.Parse(strArm[2]);

                string faceSprite = string.Empty;
                int level = 0;
                // Magic units take their face and level from MagicTemplate; every other unit type
                // uses MonsterTemplate.
                if (type == ECombatUnitType.Magic)
                {
                    faceSprite = MagicTemplate.GetTemplate(tid).Face;
                    level = MagicTemplate.GetTemplate(tid).Level;
                }
                else
                {
                    faceSprite = MonsterTemplate.GetTemplate(tid).Face;
                    level = MonsterTemplate.GetTemplate(tid).Level;
                }
                // The clone is placed under IconModel's parent with the same scale so the table
                // lays it out, while IconModel itself stays hidden as the template.
                MailArmyIcon Icon = (MailArmyIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
                Icon.transform.parent = IconModel.transform.parent;
                Icon.transform.localScale = IconModel.transform.localScale;
                Icon.gameObject.SetActive(true);
                Icon.InitInfo(faceSprite, number, level);
                mIconList.Add(Icon);
            }
        }


        // Repositioning after all the clones are added lets the table arrange the new set of
        // entries.
        TableArmy.Reposition();


        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // Elapsed time is the current system time minus the battle time, formatted by
        // GameWorld.GetTimeString.
        TextTimeLeft.text = GameWorld.GetTimeString(GameApp.GameSystemTime - mMail.BattleTime);

        
        if (mMail.Type == EMailType.Defense && ButtonRevenge != null)
        {
            if (mMail.Revenge == 1)
            {                                        
                ButtonRevenge.gameObject.SetActive(true);
            }
            else
            {
                ButtonRevenge.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same rule as the level icons: a count of 2 lights Star1 and Star2 and leaves Star3 off.
    /// </summary>
    private void InitStar(int number)
    {
        if (number >= 3)
        {
            Star3.SetActive(true);
        }
        else
        {
            Star3.SetActive(false);
        }
        if (number >= 2)
        {
            Star2.SetActive(true);
        }
        else
        {
            Star2.SetActive(false);
        }
        if (number >= 1)
        {
            Star1.SetActive(true);
        }
        else
        {
            Star1.SetActive(false);
        }
    }
    private void ClearIconList()
    {
        foreach (MailArmyIcon item in mIconList)
        {
            Destroy(item.gameObject);
        }
        mIconList.Clear();
    }

    private void OnClickReplay()
    {
        GameApp.ReplaySystem.RequestReplay(mMail.ReplayId);               
    }

    private void OnClickRevenge()
    {
        // A nonzero ProtectStartTime opens the shield window and passes this method as its
        // callback. Otherwise, a town with no monster population and no battle heroes gets the
        // no-monster window, and any other town sends a revenge request for the enemy and replay.
        if (GameApp.GameWorld.PlayerTown.ProtectStartTime != 0)
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowShieldIsActive, null, OnClickRevenge);
        }
        else   if (GameApp.GameWorld.PlayerTown.MonsterPopula == 0 && GameApp.GameWorld.PlayerTown.GetBattleHero().Count==0)
        {
            GameApp.GameGui.OpenUI(EUiPanel.WindowNoMonster);
        }
        else
        {
            GameApp.GameWorld.RequestRevenge(mMail.EnemyId, mMail.ReplayId);
        }
        
    }

}
