/*
 * Holds the widgets of one builder row and forwards a click on its button to the OnclickBuilder
 * delegate, passing itself. The click is ignored while no delegate is assigned. WorkerHut is set
 * from outside and is not read here.
 */
using UnityEngine;

public class Builder: MonoBehaviour
{
    public UISlider TimeBar;

    public UILabel TimeValue;

    public UILabel ButtonValue;

    public UIButton Button;

    public UILabel Doing;

    public UILocalize DoingName;

    public UILabel TextIdle;

    public UILabel TextHire;

    public UILabel TextFinishNow;

    public UISprite Photo;

    public OnclickBuilder OnclickBuilder;

    public WorkerHut WorkerHut{ get; set;}

    public void Start ()
    {
        Button.onClick.Add(new EventDelegate(this.OnlickButton));
    }

    public void OnlickButton ()
    {
        if (OnclickBuilder != null) {
            OnclickBuilder (this);
        }
    }
}
