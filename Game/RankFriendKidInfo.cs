/*
 * Fills one row of the friends ranking from a RankFriendKid and wires its visit, get-heart and
 * give-heart buttons, any of which may be absent.
 */
using UnityEngine;

public class RankFriendKidInfo : MonoBehaviour {

	public UILabel Rank;
	public UILabel FBName;
	public UILabel PlayerName;
	public UILabel Medal;
	public UITexture Face;
	public UILabel Level;

	public UIButton ButtonVisit;
	public UIButton BottonGet;
	public UIButton ButtonGive;

	private RankFriendKid mKid;



	// Use this for initialization
	void Start () {
		if (ButtonVisit != null)
			ButtonVisit.onClick.Add (new EventDelegate (OnclickVisit));
		if (BottonGet != null)
			BottonGet.onClick.Add (new EventDelegate (OnclickGet));
		if (ButtonGive != null)
			ButtonGive.onClick.Add (new EventDelegate (OnclickGive));
	}

	public void InitKid (RankFriendKid kid)
	{
		Rank.text = kid.mRank + "";
		FBName.text = kid.mName;
		PlayerName.text = kid.mPlayerName;
		Medal.text = kid.mMedal + "";
		Face.mainTexture = kid.mFace;
		// The face is set now and again whenever the kid's picture-loaded action fires, which
		// covers pictures that arrive later.
		kid.mActionLoadPicture += () => {
				Face.mainTexture = kid.mFace;
		};


		Level.text = kid.mLevel + "";
	
		if (ButtonVisit != null) {
			// The visit button is hidden on the player's own row.
			ButtonVisit.gameObject.SetActive (kid.mPlayerId != GameApp.GameWorld.PlayerTown.PlayerId);
		}
	
		if (ButtonGive != null) {
			ButtonGive.gameObject.SetActive (kid.mIsGive);
		}

		mKid = kid;
	}

	/// <summary>
	/// The get button is shown only through this method, which reads mKid and so needs InitKid to
	/// run first.
	/// </summary>
	public void UpdateHeartButton ()
	{
		if (BottonGet != null) {
			BottonGet.gameObject.SetActive (mKid.mIsGet);	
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

	private void OnclickGet ()
	{
		// The flag is cleared before the request so the button hides at once and cannot be clicked
		// a second time.
		mKid.mIsGet = false;
		GameApp.FriendSystem.GetHeart (mKid.mFBId);
		BottonGet.gameObject.SetActive (mKid.mIsGet);
	}

	private void OnclickGive ()
	{
		mKid.mIsGive = false;
		GameApp.FriendSystem.GiveHeart (mKid.mFBId);
		ButtonGive.gameObject.SetActive (mKid.mIsGive);
	}

}
