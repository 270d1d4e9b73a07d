/*
 * A result-screen icon for one hero after a battle. For NGAttack and NpcDefense battles it builds
 * a new Hero from the template ID; for other battles it takes the player town's hero of that
 * HeroType. It then fills in the experience bar, the experience gained from the town's battle
 * settlement, the level, face, health and stars. If the hero's level now exceeds the level of the
 * template the unit fought with, it plays the HeroLevelUP animation at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatEndHeroIcon : MonoBehaviour
{
	public UISlider ExpBar;
	
	public UILabel ExpAddValue;
	
	public UILabel LevelValue;
	
	public UISprite Face;
	
	public UISlider HealthBar;
	
	public UITable TableStar;
	
	public GameObject StarModel;
	
	private CombatUnit mCombatUnit;
	
	/// <summary>
	/// Star copies keyed by star number, starting at 1.
	/// </summary>
	private Dictionary<int , GameObject> mStars; 
	
	public CombatEndHeroIcon()
	{
		mStars = new Dictionary<int, GameObject> ();
	}
	
	/// <summary>
	/// Inits the hero icon.
	/// </summary>
	public void InitHeroIcon(CombatUnit unit)
	{
        MonsterTemplate template = unit.MonsterTemplate;
        Hero hero = null;
        if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NGAttack
            || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense)
        {
            hero = new Hero(template.TemplateID);
        }
        else
        {
            hero=GameApp.GameWorld.PlayerTown.Heroes[template.HeroType];
        }
		// Divides by the UpgradeEXP of the template the unit fought with; for example, 300
		// experience toward 1200 fills a quarter of the bar.
		this.ExpBar.value = (float)hero.mExperience / template.UpgradeEXP;
        // A hero without an entry in AttackHeroExpDic shows an empty gain label rather than "+0".
        if (GameApp.GameWorld.PlayerTown.BattleSettlement.AttackHeroExpDic.ContainsKey(template.HeroType))
        {
            this.ExpAddValue.text = "+" + GameApp.GameWorld.PlayerTown.BattleSettlement.AttackHeroExpDic[template.HeroType];
        }
        else
        {
            this.ExpAddValue.text = string.Empty;
        }
        LevelValue.text = hero.mMonsterTemplate.Level + string.Empty;
		Face.spriteName = hero.mMonsterTemplate.Face;
		this.HealthBar.value = unit.HeroHealthPoint;
		InitStar(hero.mStar);
        if (hero.mMonsterTemplate.Level > template.Level)
        {
            GetComponent<Animation>().PlayQueued("HeroLevelUP",QueueMode.PlayNow);
        }
	}
	
	/// <summary>
	/// Init the star
	/// </summary>
	/// <param name="number">Number.</param>
	private void InitStar(int number)
	{
		StarModel.SetActive(false);
		// Clones StarModel once per star under the same parent and scale, then has the table lay
		// the clones out. The model itself stays hidden.
		for (int i = 0; i < number; ++i)
		{
			GameObject temp = (GameObject)GameObject.Instantiate(StarModel,StarModel.transform.position,Quaternion.identity);
			temp.transform.parent = StarModel.transform.parent;
			temp.transform.localScale = StarModel.transform.localScale;
			temp.SetActive(true);
			mStars.Add(i+1,temp);
		}
		TableStar.Reposition();
	}
}
