/*
 * Manages a two-list screen for a sentry room: one list shows the monsters the current town owns
 * and the other shows those stationed in the room taken from GameGui.ChoisedFacility. BeforeShow
 * builds both icon sets by cloning hidden template icons, and PresentData refreshes their counts,
 * rebuilding a list whenever its number of monster types changes. Each icon calls back into
 * OnlickButton, which either sends one monster to the room, shows its info, or removes one from
 * the room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;





public class MonsterStationController : GuiController 
{																			
	public UITable						TableMyMonster;					//my monster
	public MonsterStationIcon			MyMonsterIconModel;
	
	public UIGrid						GuidStayMonster;				//stay monster
	public MonsterStationIcon			StayMonsterIconModel;
	
	public UILabel						TroopCapacity;					//capacity number
	public MonsterStationInfo			MonsterStaionInfo;				

	/// <summary>
	/// One icon per monster type; the key sets must match the source dictionaries for the update
	/// path to find every icon.
	/// </summary>
	private Dictionary<EMonsterType, MonsterStationIcon>		mMyMonsterIcons = new Dictionary<EMonsterType, MonsterStationIcon>();
	private Dictionary<EMonsterType, MonsterStationIcon>		mStayMonsterIcons = new Dictionary<EMonsterType, MonsterStationIcon>();
	public SentryRoom mSentryRoom;

    private int populaCount;
	void Start()
	{
	}

	public override void BeforeShow()
	{
        GameApp.GameGui.OpenedUI(this.gameObject);

		// The selected facility is cast to SentryRoom on every show, and both lists read their
		// data from it.
		mSentryRoom = (SentryRoom)GameApp.GameGui.ChoisedFacility;
		InitMyMonsterIcons();
        InitStayMonsterIcons();
	}

	public override void PresentData(float elapsed)
	{
		if (mSentryRoom != null)
		{
			UpdateMyMonsterIcons();
			UpdateStayMonsterIcons();
		}
	}

	public override void BeforeHidden()
	{
        GameApp.GameGui.ClosedUI(this.gameObject);
		GameApp.GameGui.CloseUI(EUiPanel.MonsterStation);
		TableMyMonster.enabled = true;
	}

	
	private void InitMyMonsterIcons()
	{
        foreach (MonsterStationIcon icon in mMyMonsterIcons.Values)
        {
            // Icons are detached before Destroy because Unity destroys objects only at the end of
            // the frame, and the Reposition call below would still lay out children left under the
            // table.
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
		mMyMonsterIcons.Clear();
        Dictionary<EMonsterType, int> monsters = GameApp.GameWorld.CurrentTown.Monsters;
		// The template stays hidden and acts only as the source for clones, which copy its parent
		// and scale and are then activated.
		MyMonsterIconModel.gameObject.SetActive(false);
        foreach (EMonsterType type in monsters.Keys)
        {
			MonsterStationIcon icon = (MonsterStationIcon)Instantiate(MyMonsterIconModel, MyMonsterIconModel.transform.position, Quaternion.identity);
            icon.transform.parent = MyMonsterIconModel.transform.parent;
            icon.transform.localScale = MyMonsterIconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            icon.InitIcon(type, monsters[type], true, mSentryRoom);
			icon.mOnlickButton = OnlickButton;
            mMyMonsterIcons.Add(type, icon);
        }
		TableMyMonster.Reposition();
	}

	private void InitStayMonsterIcons()
    {
        foreach (MonsterStationIcon icon in mStayMonsterIcons.Values)
        {
            icon.transform.parent = null;
            Destroy(icon.gameObject);
        }
		mStayMonsterIcons.Clear();
		Dictionary<EMonsterType, int> monsters = mSentryRoom.mMonsters;
		StayMonsterIconModel.gameObject.SetActive(false);
        foreach (EMonsterType type in monsters.Keys)
        {
			MonsterStationIcon icon = (MonsterStationIcon)Instantiate(StayMonsterIconModel, StayMonsterIconModel.transform.position, Quaternion.identity);
            icon.transform.parent = StayMonsterIconModel.transform.parent;
            icon.transform.localScale = StayMonsterIconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            icon.InitIcon(type, monsters[type], false, mSentryRoom);
			icon.mOnlickButton = OnlickButton;
			mStayMonsterIcons.Add(type, icon);
        }
		GuidStayMonster.Reposition();
    }

	private void UpdateMyMonsterIcons()
	{
		Dictionary<EMonsterType, int> monsters = GameApp.GameWorld.CurrentTown.Monsters;
		// Only the number of types is compared; when it matches, each existing icon just gets its
		// new count.
		if (monsters.Count != mMyMonsterIcons.Count)
		{
			InitMyMonsterIcons();
		}
		else
		{
            foreach (EMonsterType type in monsters.Keys)
            {
				mMyMonsterIcons[type].UpdateIcon(monsters[type]);
            }
		}
	}

	private void UpdateStayMonsterIcons()
	{
		Dictionary<EMonsterType, int> monsters = mSentryRoom.mMonsters;
		if (monsters.Count != mStayMonsterIcons.Count)
		{
			InitStayMonsterIcons();
		}
		else
		{
            // Stationed population is the sum of each type's template population times its count,
            // e.g. 3 monsters of population 2 plus 1 of population 5 gives 11, shown as
            // "11/capacity".
            populaCount = 0;
            foreach (EMonsterType type in monsters.Keys)
            {
                mStayMonsterIcons[type].UpdateIcon(monsters[type]);
                populaCount += mStayMonsterIcons[type].mMonsterTemplate.Population*monsters[type];
            }
		}
        TroopCapacity.text = populaCount + "/" + mSentryRoom.FacilityTemplate.CapacityPopulation;

	}

	private void UpdateMonsterInfo(MonsterTemplate template)
	{
		MonsterStaionInfo.UpdateInfo(template);
	}

	private void OnlickButton(MonsterTemplate template, bool isMyMonster, bool isMonsterIcon)
	{
		// Clicking an own monster's icon sends one to the room, clicking another part of an own
		// entry shows that monster's info, and any click on a stationed entry removes one.
		if (isMyMonster && isMonsterIcon)
		{
			mSentryRoom.SendOneMonster(template.MonsterType);
		}
		else if (isMyMonster && !isMonsterIcon)
		{
			UpdateMonsterInfo(template);
		}
		else
		{
			mSentryRoom.ReduceOneMonster(template.MonsterType);
		}
	}
}
