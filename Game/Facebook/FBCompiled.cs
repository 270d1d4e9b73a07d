/*
 * Supplies platform-specific Facebook loaders: the Android loader returns an AndroidFacebook
 * component, the canvas loader names the CanvasFacebook class.
 */
namespace Facebook
{
    public class AndroidFacebookLoader : global::FB.CompiledFacebookLoader
    {
        protected override IFacebook fb
        {
            get { return FBComponentFactory.GetComponent<AndroidFacebook>(); }
        }
    }

    public class CanvasFacebookLoader : global::FB.RemoteFacebookLoader
    {
        protected override string className
        {
            get { return "CanvasFacebook"; }
        }
    }
}
