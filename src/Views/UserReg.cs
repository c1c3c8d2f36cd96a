using Xamarin.Forms;

namespace CustomRenderer.Views
{
    // The server's registration page, shown in PageWeb's web view.
    public class UserReg : PageWeb
    {
        public UserReg() : base(Application.Current.Properties["JxcURL"]?.ToString() + "/WapApp/UserReg.aspx", "免费注册")
        {
        }
    }
}
