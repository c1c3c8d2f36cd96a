/*
 * Hosts a web app in a WebView on the detail page and connects it to native features. Strings
 * given to the WebView's registered action reach Show. Show opens the dialer, the SMS composer, a
 * map URI or a server map-marker page, or it starts the barcode scanner, whose result goes back to
 * the page through its SetQRCode function. Navigating also intercepts tel and sms links, ends the
 * process on default.aspx, and shows the navigation bar only on home.aspx. The back button walks
 * the web history before offering to exit.
 */
using Newtonsoft.Json;
using Plugin.Messaging;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace CustomRenderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1Detail : ContentPage
    {
       
        public MasterDetailPage1Detail()
        {
            InitializeComponent();
            // Both keys must already exist in the application properties when this page is
            // constructed.
            Title = App.Current.Properties["AppCoName"].ToString();
            myWeb.Source = App.Current.Properties["AppHomeUrl"].ToString();

            myWeb.RegisterAction((data) =>
            {
                Show(data);
            });
       
        }

        public void Show(string Str)
        {
            // These checks are separate ifs, so one string can match more than one branch.
            if (Str.StartsWith("tel:", StringComparison.InvariantCultureIgnoreCase))
            {
                // Substring(4) drops the scheme, so "tel:123" becomes "123".
                string phone = Str.Substring(4);
                PhoneDialer.Open(phone);
            }
            if (Str.StartsWith("sms:", StringComparison.InvariantCultureIgnoreCase))
            {
                string phone = Str.Substring(4);
                var messenger = CrossMessaging.Current.SmsMessenger;
                if (messenger.CanSendSms)
                {
                    messenger.SendSms(phone, "");
                }
            }
            if (Str.StartsWith("androidamap://", StringComparison.InvariantCultureIgnoreCase))
            {
                Device.OpenUri(new Uri(Str));
            }
            // The match is case-sensitive. The whole string becomes the query string, so "CoID=5"
            // opens JxcURL + "/WapApp/Client/MapMarker.aspx?CoID=5".
            if (Str.IndexOf("CoID") > -1)
            {
                string AppUrl = App.Current.Properties["JxcURL"]?.ToString() + "/WapApp/Client/MapMarker.aspx?" + Str;
                Device.OpenUri(new Uri(AppUrl));

            }
            else switch (Str.ToLower())
                {
                 
                    // Matches "qrcode" in any letter case, because the string was lowercased for
                    // the switch.
                    case "qrcode":
                        Device.BeginInvokeOnMainThread(GetQRCode);
                        break;

                }

          
        }

        async void GetQRCode()
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();

            if (result != null)
            {
                // SerializeObject turns the trimmed text into a quoted and escaped JavaScript
                // string literal, so quotes in the scanned text stay inside the argument.
                myWeb.Eval("SetQRCode(" + JsonConvert.SerializeObject(result.Text.Trim()) + ")");
                Console.WriteLine("Scanned Barcode: " + result.Text);
            }
        }

        private void OnGoPage(object sender, EventArgs e)
        {
            // Sends a fixed value through the same SetQRCode call, without scanning.
            myWeb.Eval("SetQRCode('111111112222222')");
        }

        private void myWeb_Navigated(object sender, WebNavigatedEventArgs e)
        {
            //Hide loader when the WebView displays the HTML.
            if (myWeb.IsVisible == false)
            {
                // hide loader and show web view
                myActivity.IsRunning = false;

                // This only happens while the web view is still hidden, which means on the first
                // completed navigation.
                myActivity.IsVisible = false;
                myWeb.IsVisible = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Go to the webview's previous content
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (myWeb.CanGoBack)
                {
                    myWeb.GoBack();
                }
                else
                {
                    if (await DisplayAlert("提示", "确定退出程序吗?", "确定", "取消"))
                    {
                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    }
                }
            });
            // Returning true consumes the back press. The work runs in the queued delegate because
            // this override cannot await the dialog.
            return true;
        }

        private void myWeb_Navigating(object sender, WebNavigatingEventArgs e)
        {

            if (e.Url.ToLower().StartsWith("tel:", StringComparison.InvariantCultureIgnoreCase))
            {
                string phone = e.Url.Substring(4).ToLower();
                PhoneDialer.Open(phone);
                // After the dialer opens, a GoBack is queued on the main thread to step the web
                // view's history back.
                Device.BeginInvokeOnMainThread(SetGoBack);
            }

            if (e.Url.ToLower().StartsWith("sms:", StringComparison.InvariantCultureIgnoreCase))
            {
                string phone = e.Url.Substring(4).ToLower();
                var messenger = CrossMessaging.Current.SmsMessenger;
                if (messenger.CanSendSms)
                {
                    messenger.SendSms(phone, "");
                }
                Device.BeginInvokeOnMainThread(SetGoBack);
            }

            if (e.Url.ToLower().IndexOf("default.aspx") > -1)
            {
                // Any URL containing default.aspx, in any letter case, ends the process.
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }

            if (e.Url.ToLower().IndexOf("home.aspx") > -1)
            {
                // The navigation bar is shown only for home.aspx and hidden for every other URL.
                NavigationPage.SetHasNavigationBar(this, true);
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }


        }

        /// <summary>
        /// A parameterless method, so it can be passed directly to BeginInvokeOnMainThread.
        /// </summary>
        void SetGoBack()
        {
            myWeb.GoBack();
        }

    }
}
