/// <summary>
/// 兵种对应攻击偏好的一个项
/// </summary>

public class AttackFavorItem
{
    public BattleUnitType Type;
    public int SpeciesId;

	public AttackFavorItem()
	{;
	}
}
