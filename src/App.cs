using Xamarin.Forms;

namespace CustomRenderer
{
    public class App : Application
    {
        public App()
        {
            // The vendor's server, read by every page through Application.Current.Properties["JxcURL"].
            Properties["JxcURL"] = "http://www.cloudstock.example";
            MainPage = new NavigationPage(new Login());
        }
    }
}
