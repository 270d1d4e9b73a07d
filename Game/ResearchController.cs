/*
 * Runs the laboratory research screen. On the first show it clones the hidden MonsterIconModel
 * once per monster type and once per magic type, with one type of each kind left out, and keeps
 * the clones across later shows. Each show refills them from the player town's laboratory and
 * hooks OnLevelUpFinish so they refill again when research completes. Each frame, PresentData
 * reads the current town's laboratory and shows either the running research (face, time left,
 * crystal price to finish) or the select prompt. Finish-now confirms through a crystal window
 * before asking the laboratory to finish at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ResearchController : GuiController
{
	public UIButton ButtonClose;

	public UIButton ButtonFinishNow;

	public UILabel FinishNowPrice;

	public UISprite ResearchIconFace;

	public UILabel TextFinishResearching;

	public UILabel TextSelect;

	public UILabel TextTotalTime;

	public UILabel TextUpgradeing;

	public UILabel TotalTime;

	/// <summary>
	/// Prefab-like template cloned for every icon; it is hidden in BeforeShow so only the clones
	/// are visible.
	/// </summary>
	public ResearchMonsterIcon MonsterIconModel;

	public ResearchMonsterInfo mResearchMonsterInfo;

	/// <summary>
	/// Stays null until the first BeforeShow, so its null state doubles as the "icons not built
	/// yet" flag checked there.
	/// </summary>
	private Dictionary<EMonsterType, ResearchMonsterIcon> ResearchMonsterIcons;

	/// <summary>
	/// Magic icons reuse the same icon component as monsters and share the same click handler.
	/// </summary>
	private Dictionary<EMagicType, ResearchMonsterIcon> ResearchMagicIcons;

	private void Start()
	{
		this.ButtonFinishNow.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnlickFinishNow)));
	}

	public override void BeforeShow()
	{
		GameApp.GameGui.OpenedUI(base.gameObject);
		this.MonsterIconModel.gameObject.SetActive(false);
		// Icons are built only once; later shows reuse the clones and only refresh their data, so
		// reopening the panel does not add duplicates.
		if (this.ResearchMonsterIcons == null)
		{
			this.InitResearchMonster();
		}
		this.InitResearchMonsterInfo();
		// Plain assignment, not +=, so each show replaces whatever handler that laboratory held
		// before.
		GameApp.GameWorld.CurrentTown.Laboratory.LevelUpFinish = new LevelUpFinish(this.OnLevelUpFinish);
	}

	public override void PresentData(float elapsed)
	{
		Laboratory laboratory = GameApp.GameWorld.CurrentTown.Laboratory;
		// Monster research is checked before magic research, so if both were set the monster's
		// face and timer would be shown.
		if (laboratory.CurrentLevelUpMonster != null)
		{
			// The time left is cast to int before formatting, so a value such as 90.7 is shown as
			// 90.
			this.TotalTime.text = GameWorld.GetTimeString((int)laboratory.LevelUpTimeLeft);
			// OnlickFinishNow parses this label back into an int, so it has to hold only the plain
			// number written here.
			this.FinishNowPrice.text = GameWorld.TimeCostCrystal(laboratory.LevelUpTimeLeft) + string.Empty;
			this.ResearchIconFace.spriteName = laboratory.CurrentLevelUpMonster.Face;
			this.TextSelect.gameObject.SetActive(false);
			this.TextFinishResearching.gameObject.SetActive(true);
			this.TextTotalTime.gameObject.SetActive(true);
			this.TextUpgradeing.gameObject.SetActive(true);
			this.ButtonFinishNow.gameObject.SetActive(true);
		}
		else if (laboratory.CurrentLevelUpMagic != null)
		{
			this.TotalTime.text = GameWorld.GetTimeString((int)laboratory.LevelUpTimeLeft);
			this.FinishNowPrice.text = GameWorld.TimeCostCrystal(laboratory.LevelUpTimeLeft) + string.Empty;
			this.ResearchIconFace.spriteName = laboratory.CurrentLevelUpMagic.Face;
			this.TextSelect.gameObject.SetActive(false);
			this.TextFinishResearching.gameObject.SetActive(true);
			this.TextTotalTime.gameObject.SetActive(true);
			this.TextUpgradeing.gameObject.SetActive(true);
			this.ButtonFinishNow.gameObject.SetActive(true);
		}
		else
		{
			// Idle state: labels are cleared and every research widget is hidden, leaving only the
			// select prompt.
			this.TotalTime.text = string.Empty;
			this.FinishNowPrice.text = string.Empty;
			this.ResearchIconFace.spriteName = string.Empty;
			this.TextFinishResearching.gameObject.SetActive(false);
			this.TextTotalTime.gameObject.SetActive(false);
			this.TextUpgradeing.gameObject.SetActive(false);
			this.ButtonFinishNow.gameObject.SetActive(false);
			this.TextSelect.gameObject.SetActive(true);
		}
	}

	public override void BeforeHidden()
	{
		GameApp.GameGui.ClosedUI(base.gameObject);
		GameApp.GameGui.CloseUI(EUiPanel.Research);
	}

	private void InitResearchMonster()
	{
		this.ResearchMonsterIcons = new Dictionary<EMonsterType, ResearchMonsterIcon>();
		// Enum values come back as boxed objects, hence the cast through int before use as a
		// dictionary key.
		foreach (object current in Enum.GetValues(typeof(EMonsterType)))
		{
			EMonsterType eMonsterType = (EMonsterType)((int)current);
			if (eMonsterType != EMonsterType.FlyBoom)
			{
				// Each clone starts at the model's position and is moved under the model's parent
				// with the model's scale, so it sits beside the template in the same layout.
				ResearchMonsterIcon researchMonsterIcon = (ResearchMonsterIcon)UnityEngine.Object.Instantiate(this.MonsterIconModel, this.MonsterIconModel.transform.position, Quaternion.identity);
				researchMonsterIcon.transform.parent = this.MonsterIconModel.transform.parent;
				researchMonsterIcon.transform.localScale = this.MonsterIconModel.transform.localScale;
				researchMonsterIcon.gameObject.SetActive(true);
				// Clicks on any icon go to OnclickResearchIcon, which forwards the templates to
				// the info panel.
				researchMonsterIcon.mOnlickIcon = new OnlickResearchIcon(this.OnclickResearchIcon);
				this.ResearchMonsterIcons.Add(eMonsterType, researchMonsterIcon);
			}
		}
		this.ResearchMagicIcons = new Dictionary<EMagicType, ResearchMonsterIcon>();
		foreach (object current2 in Enum.GetValues(typeof(EMagicType)))
		{
			EMagicType eMagicType = (EMagicType)((int)current2);
			// RemoveTrap gets no icon, the same way FlyBoom is left out of the monster list.
			if (eMagicType != EMagicType.RemoveTrap)
			{
				ResearchMonsterIcon researchMonsterIcon2 = (ResearchMonsterIcon)UnityEngine.Object.Instantiate(this.MonsterIconModel, this.MonsterIconModel.transform.position, Quaternion.identity);
				researchMonsterIcon2.transform.parent = this.MonsterIconModel.transform.parent;
				researchMonsterIcon2.transform.localScale = this.MonsterIconModel.transform.localScale;
				researchMonsterIcon2.gameObject.SetActive(true);
				researchMonsterIcon2.mOnlickIcon = new OnlickResearchIcon(this.OnclickResearchIcon);
				this.ResearchMagicIcons.Add(eMagicType, researchMonsterIcon2);
			}
		}
	}

	private void InitResearchMonsterInfo()
	{
		// Icon data comes from PlayerTown, whereas BeforeShow and PresentData use CurrentTown's
		// laboratory.
		Town playerTown = GameApp.GameWorld.PlayerTown;
		Laboratory laboratory = playerTown.Laboratory;
		foreach (EMonsterType current in this.ResearchMonsterIcons.Keys)
		{
			ResearchMonsterIcon researchMonsterIcon = this.ResearchMonsterIcons[current];
			MonsterTemplate monsterTemplateByType = GameWorld.GetMonsterTemplateByType(current);
			researchMonsterIcon.InitMonster(monsterTemplateByType, laboratory);
		}
		foreach (EMagicType current2 in this.ResearchMagicIcons.Keys)
		{
			ResearchMonsterIcon researchMonsterIcon2 = this.ResearchMagicIcons[current2];
			// Magic templates are looked up with the town as an argument, unlike monster
			// templates, which need only the type.
			MagicTemplate magicTemplateByType = GameWorld.GetMagicTemplateByType(current2, playerTown);
			researchMonsterIcon2.InitMagic(magicTemplateByType, laboratory);
		}
	}

	public void OnLevelUpFinish()
	{
		// Refreshes every icon's info from the laboratory after research completes.
		this.InitResearchMonsterInfo();
	}

	private void OnlickFinishNow()
	{
		XTable xTable = new XTable();
		xTable["Type"] = 3;
		// The button is visible only while a research runs, which is when PresentData writes a
		// number here; int.Parse throws FormatException on the empty text used when idle.
		xTable["Crystal"] = int.Parse(this.FinishNowPrice.text);
		// SureFinishNow runs only if the player confirms in the crystal window.
		GameApp.GameGui.OpenUI(EUiPanel.WindowUseCrystal, xTable, new OnClickYes(this.SureFinishNow));
	}

	private void SureFinishNow()
	{
		GameApp.GameWorld.CurrentTown.Laboratory.LevelUpNow();
	}

	private void OnclickResearchIcon(MonsterTemplate monsterTemplate, MagicTemplate magicTemplate, bool isLock)
	{
		// Forwards the clicked icon's monster or magic template and lock state to the shared info
		// panel.
		this.mResearchMonsterInfo.UpdateInfo(monsterTemplate, magicTemplate, isLock);
	}
}
