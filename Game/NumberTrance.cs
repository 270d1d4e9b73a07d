using UnityEngine;

/// <summary>
/// A resource counter that counts up or down to a new value instead of jumping to it. It sits on
/// the parent of the value label; the panels hand it the value each frame and leave it alone
/// while it is counting (mLabelIsTrance).
/// </summary>
public class NumberTrance : MonoBehaviour
{
    public UILabel Label;
    public UISlider Slider;
    /// <summary>
    /// Seconds a count takes, whatever its size.
    /// </summary>
    public float TranceTime = 0.5f;

    /// <summary>
    /// True while the label is counting towards the last value set.
    /// </summary>
    public bool mLabelIsTrance;

    private bool mHasValue;
    private int mFrom;
    private int mTo;
    private float mElapsed;

    /// <summary>
    /// The first value is shown at once; a later, different value is counted to.
    /// </summary>
    public void SetLabel(int value)
    {
        if (!mHasValue)
        {
            mHasValue = true;
            mTo = value;
            Label.text = value + string.Empty;
            return;
        }
        if (value == mTo)
        {
            return;
        }
        mFrom = mTo;
        mTo = value;
        mElapsed = 0f;
        mLabelIsTrance = true;
    }

    public void SetSlider(float value)
    {
        Slider.value = value;
    }

    void Update()
    {
        if (!mLabelIsTrance)
        {
            return;
        }
        mElapsed += Time.deltaTime;
        float t = Mathf.Min(mElapsed / TranceTime, 1f);
        Label.text = (int)(mFrom + (mTo - mFrom) * t) + string.Empty;
        if (t >= 1f)
        {
            mLabelIsTrance = false;
        }
    }
}
