/*
 * Fills one row of the top-100 ranking from a RankKid and lets the player open a personal visit to
 * that player through the curtain panel.
 */
using UnityEngine;

public class RankTop100Kid : MonoBehaviour {

	public UILabel Rank;
	public UILabel Name;
	public UILabel Medal;
	public UILabel Level;
	public UIButton ButtonVisit;

	private RankKid mKid;

	public void InitKid (RankKid kid)
	{
		mKid = kid;

		Rank.text = mKid.mRank + "";
		Name.text = mKid.mName;
		Medal.text = mKid.mMedal + "";
		Level.text = mKid.mLevel + "";

		// The player's own row is found by comparing names, not ids. The click handler is attached
		// here, and only for other players' rows.
		if (mKid.mName.Equals (GameApp.GameWorld.PlayerTown.NickName)) {
			if (ButtonVisit != null) {
				ButtonVisit.gameObject.SetActive (false);
			}
		} else {
		
			if (ButtonVisit != null) {
				ButtonVisit.onClick.Add (new EventDelegate (OnclickVisit));
			}
		}

	}

	private void OnclickVisit ()
	{
		XTable x = new XTable ();
		x ["BattleType"] = (int)NextScene.Visit;
		x ["PlayerId"] = mKid.mPlayerId;
		x ["RegionName"] = mKid.mRegionName;
		x ["VisitType"] = EVisitType.Personal;
		GameApp.GameGui.OpenUI (EUiPanel.Curtain, x);
	}
}
