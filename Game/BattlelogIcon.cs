using UnityEngine;

public class BattlelogIcon : MonoBehaviour
{
	public UILabel Level;
	public UILabel Name;
	public UILabel TimeLeft;

	
	/// <summary>
	/// Inits the info.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="name">Name.</param>
	/// <param name="timeLeft">Time left.</param>
	public void InitInfo(int level,string name,string timeLeft)
	{
		// timeLeft is shown exactly as the caller formats it.
		Level.text = level + string.Empty;
		Name.text = name;
		TimeLeft.text = timeLeft;
	}
}
