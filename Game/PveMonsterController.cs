/*
 * Shows the enemy of one PVE level. BeforeShow reads the level template named by the templateId
 * attribute and spawns that monster or hero model at the stand point. It also sets the name and
 * description keys, decides whether sharing is offered and unlocks the level. BeforeHidden
 * destroys the spawned model and restores PVE ray hits, which BeforeShow turned off.
 */
using System.Collections.Generic;
using UnityEngine;

public class PveMonsterController : GuiController
{

    // Main
    public UILocalize LabelName;                // 敌人名字
    public GameObject ObjStandPoint;            // 站立交接
    public UILocalize LabelDescript;            // 描述
    public UIButton ButtonShare;                // Share
    public UILabel LabelShareReward;            // Share Reward

    private EShareType ShareType;
	private GameObject mCurrent3DIcon = null;   // 每次Open产生新的怪兽
    private int monsterType;

    private void Start()
    {
        ButtonShare.onClick.Add(new EventDelegate(OnclickShare));
    }
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        PveLevelManager.Instances.CloseRayHit();

        int templateId = Attribute.Int("templateId");
        LevelTemplate levelTemplate = LevelTemplate.GetTemplate(templateId);

		// Data holds comma-separated fields: the kind (1 for a monster, anything else for a hero),
		// the type id, then the description key. For example, "1,4,key" uses the monster entry for
		// type 4 at index 1.
		string[] monsters = levelTemplate.Data.Split(',');
		int mosterOrHero = int.Parse(monsters[0]);
		int monsterId = int.Parse(monsters[1]);
		string descrpit = monsters[2];
		if (mosterOrHero == 1) 
		{
			MonsterTemplate monsterTemplate = MonsterTemplate.MonsterDic[(EMonsterType)monsterId][1];
			mCurrent3DIcon = GameApp.InstantiatePrefab(monsterTemplate.Model);
			LabelName.SetKey(monsterTemplate.Names[1]);
            monsterType = monsterTemplate.Type;
		}else{
            MonsterTemplate monsterTemplate = MonsterTemplate.HeroDic[(EHeroType)monsterId][1];
			mCurrent3DIcon = GameApp.InstantiatePrefab(monsterTemplate.Model);
			LabelName.SetKey(monsterTemplate.Names[1]);
            monsterType = monsterTemplate.Type;
		}

        // The model and all its children go on the UI layer. The model is then parented to the
        // stand point and given its scale. Finally it is shifted by the gap between its own
        // StandPoint child and ObjStandPoint, so that child lands exactly on the stand point.
        int sceneLayer = LayerMask.NameToLayer("UI");
		mCurrent3DIcon.layer = sceneLayer;
		mCurrent3DIcon.transform.position = ObjStandPoint.transform.position;
		List<Transform> children = XUtility.FindAllChildren(mCurrent3DIcon.transform);
		foreach (Transform trans in children) trans.gameObject.layer = sceneLayer;
        mCurrent3DIcon.transform.parent = ObjStandPoint.transform;
		mCurrent3DIcon.transform.localScale = ObjStandPoint.transform.localScale;
		mCurrent3DIcon.transform.position = mCurrent3DIcon.transform.position
		- mCurrent3DIcon.transform.FindChild("StandPoint").position + ObjStandPoint.transform.position;
		Destroy(mCurrent3DIcon.GetComponent<AnimationController>());
		mCurrent3DIcon.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		mCurrent3DIcon.animation.wrapMode = WrapMode.Loop;
        mCurrent3DIcon.animation.PlayQueued("Stand", QueueMode.PlayNow);

		LabelDescript.SetKey(descrpit);

        // Share
        if (templateId >= GameApp.ActivitiesSystem.SharePVEMaxId) 
        {
            ButtonShare.gameObject.SetActive(true);
            ShareType = ((mosterOrHero == 1) ? EShareType.ShareMonsterPVE : EShareType.ShareHeroBattle);
            LabelShareReward.text = SocialShareTemplate.GetTemplate((int)ShareType).Crystal + "";
            GameApp.ActivitiesSystem.SharePVEMaxId = templateId;
        }else{
            ButtonShare.gameObject.SetActive(false);
        }
        GameApp.GameWorld.PlayerTown.mNpcManager.UnlockUnBattleLevel(templateId);
    }
	
    public override void PresentData(float elapsed)
    {
    	
    }
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        PveLevelManager.Instances.StartRayHit();

        // Destroy
        if (mCurrent3DIcon != null)
        {
            Destroy(mCurrent3DIcon);
            mCurrent3DIcon = null;
        }
    }
    private void OnclickShare()
     {
        // The button is hidden only when the share callback reports success. The last argument is
        // the text currently shown by the name label.
        GameApp.ActivitiesSystem.Share(ShareType,  monsterType + "", 
            (result) => {
                if (result) 
                {
                    ButtonShare.gameObject.SetActive(false);
                }
            },
            ((LabelName.transform).GetComponent<UILabel>().text)
        );
    }
}
