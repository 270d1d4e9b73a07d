 /// <summary>
 /// Holds one entry of a battle's army: its kind, its counts before and now, its monster, magic and
 /// level templates, and its hero state.
 /// </summary>
 public class CombatUnit
 {
     public ECombatUnitType CombatUnitType { get; set; }
     public SecureInt BeforeCount;
     public SecureInt Count;
     public MonsterTemplate MonsterTemplate;
     public MagicTemplate MagicTemplate;
     public LevelTemplate LevelTemplate;//兵种升级的等级模板
     public float HeroHealthPoint;
     public int HeroStar;
     public float HeroManaPoint;
     public bool IsSpiriteUsed;
 }

