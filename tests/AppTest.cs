/*
 * Base class of the UI tests. A static initializer starts one local VendorServer holding one
 * unpaid account and calls Forms.Init, once for all derived test classes; xUnit then builds a new
 * instance per test, so the constructor restores the shared state before each one. Start creates
 * and loads a new App, replacing Application.Current, and Top, Find, Click, Tap and Url read and
 * drive the logical tree of what it shows, as a user would.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using CustomRenderer;
using Rg.Plugins.Popup.Services;
using Stubs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Mobile;

// Application.Current, the preferences and the stand-ins' records are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomRenderer.Tests
{
    // Each test starts on a fresh device: the privacy policy already agreed to, nothing saved,
    // the server reachable through the proxy and answering V2.0.
    public abstract class AppTest
    {
        /// <summary>
        /// Static, so every derived class shares one server; accounts added or marked paid by a
        /// test stay for the tests after it, and the constructor resets only the server's Version.
        /// </summary>
        protected static readonly VendorServer Server = StartServer();

        static VendorServer StartServer()
        {
            var server = new VendorServer();
            server.AddAccount("测试公司", "张三", "123456");
            server.Start();
            // Must come before any App or page is built: it installs the platform services and the
            // alert handler that records alerts in Host.Actions.
            Forms.Init();
            return server;
        }

        protected AppTest()
        {
            // Undoes a ServerUnreachable from an earlier test, since the default proxy is
            // process-wide.
            ServerReachable();
            Server.Version = "V2.0";
            foreach (string key in new[] { "key_Url", "key_UserName", "key_PassWrod" })
                Preferences.Set(key, "");
            Preferences.Set("key_SavePass", "false");
            Preferences.Set("key_Privacy", "true");
            // PopupNavigation.Instance is static, so popups an earlier test left open would still
            // be on the stack; each PopAsync removes the top one.
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            MobileBarcodeScanner.CodeInFront = null;
            Host.AcceptAlerts = false;
            Host.Actions.Clear();
        }

        /// <summary>
        /// Sets the default proxy, so HttpClients created after this send requests for the vendor's
        /// host name to VendorServer's loopback port.
        /// </summary>
        protected static void ServerReachable() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Server.Port);

        /// <summary>
        /// Nothing normally listens on loopback port 1, so requests through this proxy fail to
        /// connect.
        /// </summary>
        protected static void ServerUnreachable() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");

        /// <summary>
        /// A second call within one test acts as a restart: a new App and navigation stack, while
        /// preferences and server state are kept.
        /// </summary>
        protected static App Start()
        {
            var app = new App();
            new FormsAppCompatActivity().LoadApplication(app);
            return app;
        }

        /// <summary>
        /// Popups are not in the navigation stack; tests read them from PopupNavigation instead.
        /// </summary>
        protected static Page Top => Application.Current.MainPage.Navigation.NavigationStack.Last();

        /// <summary>
        /// Depth-first over logical children, parent before children: returns the first element of
        /// type T that match accepts, or null when none does; an element of type T that fails match
        /// is still searched below.
        /// </summary>
        protected static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            if (root is T found && match(found))
                return found;
            return ((IElementController)root).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// When no button has exactly that text, Find gives null and SendClicked throws, failing
        /// the test.
        /// </summary>
        protected static void Click(Element root, string text) =>
            ((IButtonController)Find<Button>(root, b => b.Text == text)).SendClicked();

        protected static void Tap(Element root, string text)
        {
            // Fires only the label's first gesture recognizer, which must be a
            // TapGestureRecognizer, else the cast throws.
            Label label = Find<Label>(root, l => l.Text == text);
            ((TapGestureRecognizer)label.GestureRecognizers[0]).SendTapped(label);
        }

        // The address in the first web view below root.
        protected static string Url(Element root) => ((UrlWebViewSource)Find<WebView>(root, w => true).Source).Url;
    }
}
