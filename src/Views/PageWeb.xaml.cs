/*
 * Shows a web page under the caller's title; the URL string converts implicitly to a
 * UrlWebViewSource for the XAML web view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageWeb : ContentPage
    {
        public PageWeb(string url, string title)
        {
            InitializeComponent();
            Title = title;
            myWeb.Source = url;
        }
    }
}
