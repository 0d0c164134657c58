namespace Dalvonia.Forms.SocialLogin
{
    public class FacebookLogin : SocialLoginForm
    {
        public FacebookLogin() : base("Facebook", "IDS_FACEBOOK")
        {
        }
    }
}
