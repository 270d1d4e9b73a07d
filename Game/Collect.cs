/*
 * A collect button over a Mine. A click calls Mine.Collect and then asks CollectController to
 * delete this mine's panel, so both properties must be set first. Every frame, for Gold or Meat
 * only, it tints both backgrounds red and sets mIsFull while the player town's store of that
 * currency is full, and white otherwise.
 */
using UnityEngine;

public class Collect : MonoBehaviour
{
    public UIButton Button;
    public UISprite BackGround;
    public UISprite BackGround1;
    public UISprite Icon;
    public ECurrencyType mType = ECurrencyType.USD;
    /// <summary>
    /// 金币或者肉满的时候，显示
    /// </summary>
    public bool mIsFull = false;
    public Mine Mine { get; set;}
    public CollectController CollectController { get; set;}
    void Start ()
    {
        // Clearing first leaves exactly one click handler, even if handlers were added in the
        // prefab.
        Button.onClick.Clear();
        Button.onClick.Add(new EventDelegate(OnClickCollect));
    }

    void Update ()
    {
        if (GameApp.GameWorld.PlayerTown == null)
        {
            return;
        }
        if (mType == ECurrencyType.Gold || mType == ECurrencyType.Meat)
        {
            if (GameApp.GameWorld.PlayerTown.IsFullCurrency(mType))
            {
                this.BackGround.color = Color.red;
                this.BackGround1.color = Color.red;
                mIsFull = true;
            }
            else
            {
                this.BackGround.color = Color.white;
                this.BackGround1.color = Color.white;
                mIsFull = false;
            }
        }
    }
   
    void OnClickCollect ()
    {
        Mine.Collect();
        CollectController.DeleteCollectPanel(Mine);
    }
	
	
}
