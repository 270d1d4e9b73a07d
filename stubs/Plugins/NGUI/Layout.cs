// Stand-in for NGUI's UITable and UIGrid: Reposition lays the active children out in order,
// one fixed cell apart (widgets have no measured size here).
using UnityEngine;

public class UITable : UIWidgetContainer
{
	private const float CellHeight = 100f;

	/// <summary>
	/// Places the active children one under the other.
	/// </summary>
	public void Reposition()
	{
		int row = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			child.localPosition = new Vector3(0f, -row * CellHeight, 0f);
			row++;
		}
	}
}

public class UIGrid : UIWidgetContainer
{
	private const float CellWidth = 200f;

	/// <summary>
	/// Places the active children side by side.
	/// </summary>
	public void Reposition()
	{
		int column = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			child.localPosition = new Vector3(column * CellWidth, 0f, 0f);
			column++;
		}
	}
}
