using UnityEngine;

/// <summary>
/// One monster type in a barracks' training queue: its face, how many are queued and, for the
/// head of the queue, the time until the next one is done. A click takes one of them off the
/// queue again.
/// </summary>
public class TrainingIcon : MonoBehaviour
{
    public UIButton ButtonIcon;
    public UISprite Face;
    public UILabel NumberValue;
    public UILabel TimeValue;

    private MonsterTemplate mTemplate;
    private Barracks mBarrack;

    void Start()
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnClickIcon));
    }

    public void InitInfo(MonsterTemplate mt, Barracks barrack)
    {
        mTemplate = mt;
        Face.spriteName = mt.Face;
        TimeValue.text = string.Empty;
        UpdateInfo(barrack);
    }

    public void UpdateInfo(Barracks barrack)
    {
        mBarrack = barrack;
        int number = 0;
        barrack.MonstersProducting.TryGetValue(mTemplate.MonsterType, out number);
        NumberValue.text = number + string.Empty;
    }

    public void UpdateTiming(float timeLeft)
    {
        TimeValue.text = GameWorld.GetTimeString((int)timeLeft);
    }

    private void OnClickIcon()
    {
        mBarrack.DeleteOneProducting(mTemplate);
    }
}
