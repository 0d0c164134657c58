namespace Dalvonia.Forms.SocialLogin
{
    public class GoogleLogin : SocialLoginForm
    {
        public GoogleLogin() : base("Google", "IDS_GPLUS")
        {
        }
    }
}
