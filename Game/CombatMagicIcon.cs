/*
 * A deployment button for a spell. Init sets the face, the level and the template's Capacity as a
 * first cost. Start caches the battle settlement. From then on, Update replaces the cost with
 * GetMagicCost each frame and grays the face, with the cost in red, while the magic room has too
 * few points. SetLock grays the face and turns off the collider, and an unlocked click passes the
 * spell template to mdButtonIcon.
 */
using UnityEngine;

public class CombatMagicIcon : MonoBehaviour
{
    public OnclickButtonIcon mdButtonIcon;
    public UIButton ButtonIcon;
    public GameObject ObjLock;
    public UIToggle ToggleIcon;
    public UISprite Face;
    public UILabel Cost;
    public UILabel Level;
    public MagicTemplate mMagicTemplate;
    private BattleSettlement battleSettlement;
	private bool mIsLock;
	
	void Start()
	{
		ButtonIcon.onClick.Add(new EventDelegate(OnclickIcon));
		battleSettlement = GameApp.BattleSystem.Context.Settlement;
	}
    void Update()
    {
        if (battleSettlement != null && mMagicTemplate != null)
        {
            int cost = battleSettlement.GetMagicCost(mMagicTemplate);
			Cost.text = cost + string.Empty;
            // Affordability check: 4 points against a cost of 5 grays the icon and reddens the
            // cost; 5 or more restores both.
            if (GameApp.GameWorld.PlayerTown.MagicRoom.PointNumber < cost)
            {
				Face.atlas = GameGui.AtlasToGray(Face.atlas);
				Cost.color = Color.red;
			}
			else
			{
				Face.atlas = GameGui.AtlasBack(Face.atlas);
				Cost.color = Color.white;
			}
        }
	}
	
    public void Init(MagicTemplate magicTemplate)
    {
        mMagicTemplate = magicTemplate;
		mIsLock = false;
		ObjLock.SetActive(false);
        Face.spriteName = mMagicTemplate.Face;
        Level.text = mMagicTemplate.Level + string.Empty;
        Cost.text = mMagicTemplate.Capacity + string.Empty;
    }
	
	public void SetLock(bool isLock)
	{
		mIsLock = isLock;
		ObjLock.SetActive(mIsLock);
		if (isLock)
		{
			Face.atlas = GameGui.AtlasToGray(Face.atlas);
			ButtonIcon.GetComponent<BoxCollider>().enabled = false;
			
		}
		else
		{
			Face.atlas = GameGui.AtlasBack(Face.atlas);
			ButtonIcon.GetComponent<BoxCollider>().enabled = true;
		}
	}
    void OnclickIcon()
    {
		if (mIsLock)
		{
			return;
		}
        //传参进行弹窗详情
        mdButtonIcon(ECombatUnitType.Magic, null, mMagicTemplate);
    }
}
