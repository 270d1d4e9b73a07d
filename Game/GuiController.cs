using UnityEngine;

/// <summary>
/// Base of every UI panel. GameGui finds the panel object by name, sets Attribute and the click
/// callbacks, then calls Open; the panel shows its object and runs BeforeShow. While it is shown
/// its Update runs PresentData every frame. Close runs BeforeHidden and hides the object.
/// BeforeShow, PresentData and BeforeHidden do nothing here: each panel overrides them, and most
/// register with GameGui (OpenedUI/ClosedUI) from there.
/// </summary>
public class GuiController : MonoBehaviour
{
    /// <summary>
    /// The arguments the panel was opened with.
    /// </summary>
    public XTable Attribute;

    /// <summary>
    /// An object handed over by GameGui.OpenUI(panel, attr, obj), such as the hero to show.
    /// </summary>
    public object ParamS;

    /// <summary>
    /// A message sent to the panel while it is open (GameGui.SendPanelMessage); the panel clears it
    /// once read.
    /// </summary>
    public XTable PanelMsg;

    public OnClickYes OnClickYes;
    public OnClickYesXT OnClickYesXT;

    /// <summary>
    /// Run by GameGui.ExcuteEvent.
    /// </summary>
    public System.Action mEvent;

    /// <summary>
    /// The time of the last frame, as handed to PresentData.
    /// </summary>
    public float mUpdateTime;

    /// <summary>
    /// Set between the start of Close and the hiding of the object, so a BeforeHidden that closes
    /// its own panel again through GameGui.CloseUI does not run twice.
    /// </summary>
    private bool mIsClosing;

    /// <summary>
    /// Shows the panel (activating its object first, so BeforeShow may start coroutines) and runs
    /// BeforeShow, also when it is already shown, so opening again refreshes it.
    /// </summary>
    public virtual void Open()
    {
        gameObject.SetActive(true);
        BeforeShow();
    }

    /// <summary>
    /// Closes and opens the panel again with the same attributes, so it rebuilds its contents.
    /// </summary>
    public virtual void ReOpen()
    {
        Close();
        Open();
    }

    /// <summary>
    /// Runs BeforeHidden and hides the panel; a panel that is not shown is left alone.
    /// </summary>
    public virtual void Close()
    {
        if (mIsClosing || !gameObject.activeSelf)
        {
            return;
        }
        mIsClosing = true;
        BeforeHidden();
        gameObject.SetActive(false);
        mIsClosing = false;
    }

    public virtual void BeforeShow()
    {
    }

    public virtual void BeforeHidden()
    {
    }

    public virtual void PresentData(float elapsed)
    {
    }

    /// <summary>
    /// The engine runs this only while the panel's object is active.
    /// </summary>
    void Update()
    {
        mUpdateTime = Time.deltaTime;
        PresentData(mUpdateTime);
    }
}
