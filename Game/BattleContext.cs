/// <summary>
/// 战斗上下文
/// 提供战斗过程中使用的计数，以及跟战斗相关的一些参数
/// 战斗上下文在战斗开始时实例化，直到战斗结束，Context对象一直存活
///
/// 当开始新的战斗时，不希望新战斗的数据和上一场战斗的数据混合在一起，希望上一场战斗的残留不会对下一场战斗的状态产生影响
/// 以上要求下的Bug，都可以通过这个类来解决。让他们复位就可以了。
/// </summary>
public class BattleContext
{
    public Town MyTown;				// 我方城池
    public Town TargetTown;			// 敌方城池
    public BattleSettlement Settlement;

	public BattleStage CurrentStage;
    public float Timer;
	public bool IsStarted;			// 是否战斗中
	
    public bool BattleStart;
    public bool IsMonsterColorChange;
	
    /// <summary>
    /// Set by the ready stage to the number of active attack targets not on sideB, counted once on
    /// entry and again when the battle starts.
    /// </summary>
    public int EnemyTargetCount;
    public int EnemyTargetKilled;

    public int EnemyBuildingCount;
    public int EnemyBuildingKilled;

    public bool IsEnemyPalaceDamaged;
    public bool IsEnemyPalaceDestroyed;
	public bool VoluntarilyQuit;	// 点击退出战斗按钮主动退出
	
    /// <summary>
    /// Polled by the finish stage each frame; once true, that stage clears attack objects and
    /// advances.
    /// </summary>
    public bool ConfirmBattleResult;		// 确认战斗结算
    public float DestoryPercent;
    public int AliveWightNum;
    public int AllWightNum;
}
