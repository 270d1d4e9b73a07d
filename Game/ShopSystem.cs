 /*
  * A shop system whose Init always succeeds and whose Update and Quit do nothing.
  */
 #region 商城系统
 public class ShopSystem : KernelSystem
 {
     private ShopSystem()
     {

     }
     public bool Init()
     {
         return true;
     }

     public void Update(float elapsed)
     {
     }

     public void Quit()
     {
         
     }
 }
 #endregion
