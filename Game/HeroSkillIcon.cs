/*
 * Shows one skill slot. InitInfo stores the slot's kind, lock state, skill id and position, then
 * toggles the lock, empty and icon objects. It loads the icon and the "ps_frame_" level frame from
 * the active or the passive skill template. A button click passes this slot to the
 * OnclickSkillIcon delegate.
 */
using UnityEngine;

public class HeroSkillIcon : MonoBehaviour
{
	public UIButton ButtonIcon;
	public UISprite SpriteIcon;
	public UISprite SpriteSkillLevel;
	
	public GameObject ObjNone;
	public GameObject ObjLock;
	
	public OnclickSkillIcon OnclickSkillIcon;
	
	public bool mIsActiveSkill;
	public int mSkillId;
	public int mLocation;
	public bool mIsUnlock;
	
	void Start()
	{
		ButtonIcon.onClick.Add(new EventDelegate(OnclickIcon));
	}
	
	void Update()
	{
	
	}
	
	public void InitInfo(bool isActiveSkill, bool isUnLock, int skillId, int location)
	{
		mIsActiveSkill = isActiveSkill;
		mSkillId = skillId;
		mLocation = location;
		mIsUnlock = isUnLock;
		
		if (mIsActiveSkill) {
			ObjLock.SetActive(false);
			ObjNone.SetActive(true);
			
			SpriteIcon.gameObject.SetActive(true);
			SpriteIcon.spriteName = SkillTemplate.GetTemplate(mSkillId).Icon;
			SpriteSkillLevel.spriteName = "ps_frame_" + SkillTemplate.GetTemplate(mSkillId).Level;
		} else {
			if (!mIsUnlock) {
				ObjLock.SetActive(true);
				ObjNone.SetActive(false);
				SpriteIcon.gameObject.SetActive(false);
			} else {
				ObjLock.SetActive(false);
				// An unlocked passive slot with skill id 0 holds no skill, so it shows the empty
				// marker and no icon.
				if (mSkillId == 0) {
					ObjNone.SetActive(true);
					SpriteIcon.gameObject.SetActive(false);
				} else {
					ObjNone.SetActive(false);
					SpriteIcon.gameObject.SetActive(true);
					SpriteIcon.spriteName = PassiveSkillTemplate.GetTemplate(mSkillId).Icon;
					SpriteSkillLevel.spriteName = "ps_frame_" + PassiveSkillTemplate.GetTemplate(mSkillId).Level;
				}
			}
		}
	}
	
	private void OnclickIcon()
	{
		// Locked slots never raise the delegate, so listeners only ever receive unlocked slots.
		if (OnclickSkillIcon != null && mIsUnlock) {
			OnclickSkillIcon(this);
		}
	}
}
