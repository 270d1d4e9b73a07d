/// <summary>
/// Attack phases in order, each main phase preceded by a Before step, from None at 0 to End at 8.
/// </summary>
public enum AttackStage
{
	None,
	BeforeReady,
	Ready,
	BeforeFly,
	Fly,
	BeforeHit,
	Hit,
	BeforeEnd,
	End,
}
