// Callback types that the game's systems, panels and icons hand to each other.

/// <summary>
/// Handles one server message, already expanded to long key names (GameApp.InsertMessageHandler).
/// </summary>
public delegate void MsgHandlerDelegate(XTable message);

/// <summary>
/// Answer of a WWWFileHandle request: err is null on success.
/// </summary>
public delegate void ResponseMessage(string err, XTable message);

/// <summary>
/// The confirm button of a panel opened with GameGui.OpenUI(panel, attr, click).
/// </summary>
public delegate void OnClickYes();

/// <summary>
/// The confirm button of a panel that hands its attributes back to the caller.
/// </summary>
public delegate void OnClickYesXT(XTable attr);

public delegate void OnPayed();

/// <summary>
/// isMove is true while the town camera or a lifted building is being dragged.
/// </summary>
public delegate void OnMoveCamera(bool isMove);

public delegate void OnClickAchievementGet(AchievementInfo info);

public delegate void OnClickInfo(MonsterTemplate template);

public delegate void OnClickLevelBigIcon(int bigLevelId);

public delegate void OnClickShieldIcon(ShopShieldIcon icon);

public delegate void OnStationHero();

public delegate void OnclickBuilder(Builder builder);

/// <summary>
/// A unit, hero or spell button of the combat panel; the template that does not apply is null.
/// </summary>
public delegate void OnclickButtonIcon(ECombatUnitType type, MonsterTemplate monsterT, MagicTemplate magicT);

public delegate void OnclickLevelSmallIcon(LevelSmallIcon icon);

public delegate void OnclickSkillIcon(HeroSkillIcon icon);

public delegate void OnlickButton(MonsterTemplate template, bool isMyMonster, bool isMonsterIcon);

public delegate void OnlickResearchIcon(MonsterTemplate monsterTemplate, MagicTemplate magicTemplate, bool isLock);

public delegate void OnlickIcon(TechnologyIcon icon);

/// <summary>
/// The laboratory has finished its current research.
/// </summary>
public delegate void LevelUpFinish();
