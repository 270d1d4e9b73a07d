/*
 * Shows the visited town's owner level, name and medal count, and offers a button back to the
 * player's own town. On a Personal visit, facilities whose template is not CanBeSeen have their
 * GameObjects deactivated.
 */
using System;
using UnityEngine;

public class VisitController : GuiController
{
    #region editor
    public UILabel Level;
    public UILabel Name;
    public UILabel Medal;
    public UIButton ButtonGoHome;
    #endregion

    #region event
    private void Start()
    {
        ButtonGoHome.onClick.Add(new EventDelegate(OnclickHome));
    }
    #endregion

    #region override
    public override void BeforeShow()
    {
       
        GameApp.GameGui.OpenedUI(gameObject);
        Town town = GameApp.GameWorld.CurrentTown;
        // Adding string.Empty turns the number into its text.
        Level.text = town.PlayerLevel + string.Empty;
        Name.text = town.NickName;
        Medal.text = town.Medal + string.Empty;
        // The visit type comes from the panel's Attribute table.
        int visitType = Attribute.Int("VisitType");
        if (visitType == (int)EVisitType.Personal)
        {
            foreach (Facility facility in town.Facilities.Values)
            {
                if (!facility.FacilityTemplate.CanBeSeen)
                {
                    facility.GameObject.SetActive(false);
                }
            }
        }
    }

    public override void PresentData(float elapsed)
    {

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }
    #endregion

    private void OnclickHome()
    {
        XTable table = new XTable();
        // Going home is routed through the curtain panel.
        table["BattleType"] = (int)NextScene.VisitToMain;

        GameApp.GameGui.OpenUI(EUiPanel.Curtain, table);
    }
}
