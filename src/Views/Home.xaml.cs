/*
 * Hosts a hybrid web view, loads a fixed web page into it, and registers a callback so that data
 * sent from the page's script opens a popup. The navigation handler sends one URL prefix to the
 * system. When a URL containing default.aspx loads, it clears the stored password flags and ends
 * the process. A button runs a barcode scan and shows the decoded text.
 */
using Rg.Plugins.Popup.Services;
using System;
using ZXing.Mobile;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace CustomRenderer.Views
{
    
    public partial class Home : ContentPage
    {
        public Home()
        {
            InitializeComponent();
            hybridWebView.Source = "https://www.shopweb.example/webjs.html";
            
             // Each message from the page runs Show, which receives the data string but does not
             // use it.
             hybridWebView.RegisterAction(data => Show(data));
            
        }

        public  void Show(string Str)
        {   

          PopupNavigation.Instance.PushAsync(new PagePopup());
    
}
       
        public interface ICloseAppService
        {
            void CloseApp();
        }

        private void hybridWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {

            var url = e.Url.ToLower();

            if (url.StartsWith("https://m.amap.com", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    Device.OpenUri(new Uri(e.Url));
                    // Going back after handing the URL to the system keeps the web view on its
                    // previous page.
                    hybridWebView.GoBack();
                }
                catch (Exception ex) when (ex.Message.StartsWith("No Activity found to handle Intent", StringComparison.InvariantCulture))
                {
                    // Only the exception whose message starts with this text is swallowed; any
                    // other exception leaves the handler.
                    Console.WriteLine(ex);
                }
            }
            // The match is on the lowercased URL, anywhere in it.
            if (url.IndexOf("default.aspx") > -1)
            {

                Preferences.Set("key_PassWrod", "");
                Preferences.Set("key_SavePass", "false");
                Environment.Exit(0);
            }

        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();

            // A null result skips both the alert and the log line.
            if (result != null)
            {
                await DisplayAlert("提示", result.Text, "ok");
                Console.WriteLine("Scanned Barcode: " + result.Text);
            }
        }
    }

}
