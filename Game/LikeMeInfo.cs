/*
 * A like button. When the Facebook SDK reports a logged-in user, a click opens the like page,
 * grants crystals tagged "facebook_like", records the action, marks the town as liked and hides
 * the button. Otherwise the click only starts login, so another click is needed afterwards to get
 * the reward.
 */
using UnityEngine;

public class LikeMeInfo : MonoBehaviour
{

    public UILabel CrystalNumber;
    public UIButton ButtonLike;

	// Use this for initialization
	void Start ()
    {
        ButtonLike.onClick.Add(new EventDelegate(OnclicLike));
	}

    private void OnclicLike()
    {
        if (FB.IsLoggedIn)
        {
            FBController.OpenLikeUrl();
            GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, GameWorld.GetFBLikeCrystal(), "facebook_like");
            GameApp.GameWorld.AddRecordAction(ERecordAction.LikeFB);
            GameApp.GameWorld.PlayerTown.mIsLike = true;
            gameObject.SetActive(false);
        }
        else
        {
            FBController.Login();
        }
        
    }
}
