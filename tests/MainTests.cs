/*
 * Tests of the screen behind the login: the master-detail page, its menu, the web view's
 * JavaScript bridge and navigation, the back key, and the Home page. Main reaches that screen
 * without the server by setting the two properties a successful login leaves and pushing the page
 * itself. Web subscribes to a web view's controller events, so back requests and evaluated scripts
 * land in webRequests, a list new to each test; everything else is read from Host.Actions and the
 * popup stack.
 */
using System.Collections.Generic;
using System.Linq;
using CustomRenderer.Views;
using Rg.Plugins.Popup.Services;
using Stubs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZXing.Mobile;

namespace CustomRenderer.Tests
{
    public class MainTests : AppTest
    {
        /// <summary>
        /// Unencoded, unlike the URL LoginAsksTheServer expects; the detail page is expected to
        /// load it as given.
        /// </summary>
        const string HomeUrl = "http://www.cloudstock.example/WapApp/Home.aspx?CoName=测试公司&UserName=张三&UserPass=e10adc3949ba59abbe56e057f20f883e";

        /// <summary>
        /// xUnit builds a new instance per test, so this starts empty in each.
        /// </summary>
        readonly List<string> webRequests = new List<string>();

        // Behind the login, as Login leaves it.
        MasterDetailPage1 Main()
        {
            App app = Start();
            app.Properties["AppCoName"] = "测试公司";
            app.Properties["AppHomeUrl"] = HomeUrl;
            // LoadApplication's DescendantAdded hook enables the pushed page, which Top then
            // returns.
            app.MainPage.Navigation.PushAsync(new MasterDetailPage1());
            return (MasterDetailPage1)Top;
        }

        HybridWebView Web(Page page, string name)
        {
            var web = page.FindByName<HybridWebView>(name);
            var controller = (IWebViewController)web;
            // The handlers are added on each call, so calling Web twice on one view would record
            // every request twice.
            controller.GoBackRequested += (s, e) => webRequests.Add("back");
            controller.EvalRequested += (s, e) => webRequests.Add(e.Script);
            return web;
        }

        /// <summary>
        /// The detail is a NavigationPage whose current page holds the web view.
        /// </summary>
        static Page Detail(MasterDetailPage1 main) => ((NavigationPage)main.Detail).CurrentPage;

        [Fact]
        public void MainScreenShowsTheHomePage()
        {
            Page detail = Detail(Main());
            HybridWebView web = detail.FindByName<HybridWebView>("myWeb");
            var activity = detail.FindByName<ActivityIndicator>("myActivity");
            Assert.Equal(("测试公司", HomeUrl), (detail.Title, Url(detail)));
            // Until the first navigation finishes, the spinner runs and the web view is hidden.
            Assert.True(activity.IsRunning && !web.IsVisible);
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, HomeUrl, WebNavigationResult.Success));
            // A successful Navigated event stops and hides the spinner and shows the web view.
            Assert.True(!activity.IsRunning && !activity.IsVisible && web.IsVisible);
        }

        [Fact]
        public void MenuRowsDoTheirJobs()
        {
            MasterDetailPage1 main = Main();
            ListView menu = ((MasterDetailPage1Master)main.Master).ListView;
            // Each selection must close the drawer and clear SelectedItem; without the clearing,
            // choosing the same row again would not count as a new selection.
            void Select(string title)
            {
                main.IsPresented = true;
                menu.SelectedItem = ((IEnumerable<MasterDetailPage1MasterMenuItem>)menu.ItemsSource).Single(i => i.Title == title);
                Assert.False(main.IsPresented);
                Assert.Null(menu.SelectedItem);
            }

            Assert.Equal(new[] { "切换用户", "关于我们", "联系客服", "隐私政策", "检查新版本", "退出程序" }, ((IEnumerable<MasterDetailPage1MasterMenuItem>)menu.ItemsSource).Select(i => i.Title));
            Select("关于我们");
            Select("联系客服");
            // Nothing closes these popups, so both stay, the contact popup above the about popup.
            Assert.Equal(new[] { typeof(PageAbout), typeof(PageContact) }, PopupNavigation.Instance.PopupStack.Select(p => p.GetType()));
            // At V2.0 the check only reports the latest version, and the exit confirmation is
            // cancelled, so the app runs on.
            Select("检查新版本");
            Select("退出程序");
            Server.Version = "V2.1";
            Host.AcceptAlerts = true;
            // With V2.1 and alerts accepted, the download link opens on the JxcURL host, unlike
            // the start-up check in LoginTests, and the accepted exit confirmation then kills the
            // process.
            Select("检查新版本");
            Select("退出程序");
            // Take(7) leaves out the final kill record, which holds the process id and is checked
            // by prefix.
            Assert.Equal(new[] { "popup PageAbout", "popup PageContact", "alert 升级更新: 已是最新版本", "alert 云进销存: 确定退出程序吗?",
                "alert 提示: 软件有升级更新，是否下载新版本", "open https://www.cloudstock.example/yunjxc.apk", "alert 云进销存: 确定退出程序吗?" }, Host.Actions.Take(7));
            Assert.StartsWith("kill process", Host.Actions.Last());

            Select("隐私政策");
            // This menu row opens the privacy page on the JxcURL host, whereas the login screen's
            // privacy link uses the vendor host.
            Assert.Equal("http://www.cloudstock.example/Privacy.html", Url(Top));
            // Switching user resets key_SavePass to "false" and returns to Login, whatever the key
            // held before.
            Preferences.Set("key_SavePass", "True");
            Select("切换用户");
            Assert.IsType<Login>(Top);
            Assert.Equal("false", Preferences.Get("key_SavePass", null));
        }

        [Fact]
        public void WebPageBridgeActions()
        {
            HybridWebView web = Web(Detail(Main()), "myWeb");
            // Null is dropped by InvokeAction itself; then tel: dials, sms: texts, a map-app link
            // opens as a URI, a CoID query opens the map-marker page on JxcURL, and "qrcode" in
            // either letter case starts a scan.
            web.InvokeAction(null);
            web.InvokeAction("tel:10086");
            web.InvokeAction("sms:10010");
            web.InvokeAction("androidamap://route/plan/?dlat=39.9");
            web.InvokeAction("CoID=8&ID=3");
            // With nothing in front of the camera, this scan is cancelled and sends nothing to the
            // page.
            web.InvokeAction("qrcode");
            MobileBarcodeScanner.CodeInFront = " 69\"01 ";
            // The code is trimmed and its quote escaped: a scanned space, 69"01, space reaches the
            // page as SetQRCode("69\"01"), the single script recorded.
            web.InvokeAction("QRCode");
            Assert.Equal(new[] { "dial 10086", "sms 10010", "open androidamap://route/plan/?dlat=39.9",
                "open http://www.cloudstock.example/WapApp/Client/MapMarker.aspx?CoID=8&ID=3" }, Host.Actions);
            Assert.Equal(new[] { "SetQRCode(\"69\\\"01\")" }, webRequests);
        }

        [Fact]
        public void WebNavigationAndBackKey()
        {
            Page detail = Detail(Main());
            HybridWebView web = Web(detail, "myWeb");
            void Navigate(string url) =>
                ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url));

            // tel: and sms: navigations go to the dialer and the messenger.
            Navigate("tel:10086");
            Navigate("sms:10010");
            Assert.Equal(new[] { "dial 10086", "sms 10010" }, Host.Actions);
            Navigate("http://www.cloudstock.example/WapApp/Home.aspx");
            // Home keeps the navigation bar and another WapApp page hides it; Default.aspx then
            // ends the process.
            Assert.True(NavigationPage.GetHasNavigationBar(detail));
            Navigate("http://www.cloudstock.example/WapApp/Sale.aspx");
            Assert.False(NavigationPage.GetHasNavigationBar(detail));
            Navigate("http://www.cloudstock.example/Default.aspx");
            Assert.StartsWith("kill process", Host.Actions.Last());

            Host.Actions.Clear();
            ((IWebViewController)web).CanGoBack = true;
            Application.Current.MainPage.SendBackButtonPressed();
            ((IWebViewController)web).CanGoBack = false;
            Application.Current.MainPage.SendBackButtonPressed();
            Host.AcceptAlerts = true;
            Application.Current.MainPage.SendBackButtonPressed();
            Assert.Equal(new[] { "back", "back", "back" }, webRequests);
            Assert.Equal(new[] { "alert 提示: 确定退出程序吗?", "alert 提示: 确定退出程序吗?" }, Host.Actions.Take(2));
            Assert.StartsWith("kill process", Host.Actions.Last());
            Assert.Equal(3, Host.Actions.Count);
        }

        [Fact]
        public void HomePageScansPopsUpAndHandsMapsOut()
        {
            App app = Start();
            // Home is pushed straight over Login, without the master-detail page.
            var home = new Home();
            app.MainPage.Navigation.PushAsync(home);
            HybridWebView web = Web(home, "hybridWebView");
            Assert.Equal("https://www.shopweb.example/webjs.html", Url(home));

            // Nothing is in front of the camera yet, so the first scan is cancelled and records
            // nothing; the second alerts the scanned code.
            Click(home, "扫码");
            MobileBarcodeScanner.CodeInFront = "6901234567890";
            Click(home, "扫码");
            // The bridge's "popup" action opens PagePopup.
            web.InvokeAction("popup");
            Assert.IsType<PagePopup>(PopupNavigation.Instance.PopupStack.Single());
            Click(PopupNavigation.Instance.PopupStack[0], "关闭");
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, "https://m.amap.com/navi/?dest=116.4", WebNavigationResult.Success));
            // Navigating to a map link opens it outside the app and sends the web view back once.
            Assert.Equal(new[] { "alert 提示: 6901234567890", "popup PagePopup", "open https://m.amap.com/navi/?dest=116.4" }, Host.Actions);
            Assert.Equal(new[] { "back" }, webRequests);
        }
    }
}
