/*
 * Tells the player a PVE level is locked, showing the "UnlockPVE" text filled with the level's
 * Data value. Pressing OK unlocks the level through the NPC manager and closes this panel. Showing
 * and hiding register the panel with the GUI and close and reopen ray hits on the level map.
 */
using UnityEngine;

public class PveLockController : GuiController
{
    public UILocalize LabelLevel;
    public UIButton ButtonOk;

    public UIButton ButtonShare;
    public UILabel LabelShareReward;

    private LevelTemplate mLevelTemplate;

    void Start()
    {
        ButtonOk.onClick.Add(new EventDelegate(OnclickOk));
        ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
    }

    /// <summary>
    /// 何时被创建时被调用
    /// （除了ReLoad）
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        PveLevelManager.Instances.CloseRayHit();
        int templateId = Attribute.Int("templateId");
        mLevelTemplate = LevelTemplate.GetTemplate(templateId);
        LabelLevel.SetKey("UnlockPVE", new object[] { mLevelTemplate.Data });
    }
    /// <summary>
    /// 每帧都会被调用
    /// （此Gui活动时）
    /// </summary>
    /// <param name="elapsed"></param>
    public override void PresentData(float elapsed)
    {

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        PveLevelManager.Instances.StartRayHit();
    }

    private void OnclickOk()
    {
        // Unlocks the level by template id, then closes this panel by its panel id.
        GameApp.GameWorld.PlayerTown.mNpcManager.UnlockUnBattleLevel(mLevelTemplate.TemplateID);
        GameApp.GameGui.CloseUI(EUiPanel.PveLock);
    }

    private void OnclickShare()
    {
    }
}
