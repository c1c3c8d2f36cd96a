/*
 * Tests of what a start and the login screen do: privacy consent, the version check, the checks of
 * the entries, each server reply, auto-login and the links. They drive the app through AppTest's
 * helpers and assert on two things: the ordered lines in Host.Actions, which record alerts, opened
 * URIs, popups and kill requests, and the page left on top of the navigation stack. Server
 * accounts persist across tests, so a test that needs a paid user either marks one paid or adds
 * its own.
 */
using System.Linq;
using CustomRenderer.Views;
using Rg.Plugins.Popup.Services;
using Stubs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CustomRenderer.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// Each control is found by its x:Name; renaming one in the XAML makes FindByName return
        /// null and the assignment throw.
        /// </summary>
        static void LogIn(Page login, string coName, string user, string pass, bool autoLogin = false)
        {
            login.FindByName<MyEntry>("entryCoName").Text = coName;
            login.FindByName<MyEntry>("entryUser").Text = user;
            login.FindByName<MyEntry>("entryPass").Text = pass;
            login.FindByName<Switch>("mySwitch").IsToggled = autoLogin;
            Click(login, "登 录");
        }

        [Fact]
        public void FirstStartAsksForPrivacyConsent()
        {
            // A blank consent makes the start behave as a first start; the constructor had set
            // "true".
            Preferences.Set("key_Privacy", "");
            Start();
            Assert.IsType<PagePrivacy>(Top);
            Assert.Equal("http://www.vendor.example/Privacy.html", Url(Top));
            Click(Top, "同意");
            Assert.IsType<Login>(Top);
            // Any non-empty value passes; the agree handler stores "true".
            Assert.NotEqual("", Preferences.Get("key_Privacy", ""));
            // With consent saved, a new start lands on Login directly.
            Start();
            Assert.IsType<Login>(Top);

            Preferences.Set("key_Privacy", "");
            Start();
            Click(Top, "不同意");
            // KillProcess only records here, so the test process survives; the record ends with
            // the process id, so only the prefix is compared.
            Assert.StartsWith("kill process", Host.Actions.Last());
        }

        [Fact]
        public void StartChecksTheVersion()
        {
            Start();
            // With the server at V2.0 a start records nothing: no update alert, no opened link.
            Assert.Empty(Host.Actions);

            Server.Version = "V2.1";
            Host.AcceptAlerts = true;
            Start();
            // A differing version raises the update alert; accepting opens the download link on
            // the vendor host, cancelling records the alert alone.
            Assert.Equal(new[] { "alert 提示: 软件有升级更新，是否下载新版本", "open https://www.vendor.example/yunjxc.apk" }, Host.Actions);

            Host.Actions.Clear();
            Host.AcceptAlerts = false;
            Start();
            Assert.Equal(new[] { "alert 提示: 软件有升级更新，是否下载新版本" }, Host.Actions);

            Host.Actions.Clear();
            // With the server unreachable, the start raises no alert at all.
            ServerUnreachable();
            Start();
            Assert.Empty(Host.Actions);
        }

        /// <summary>
        /// Empty, blank-only and null entries each raise their own alert; the blank user name shows
        /// that whitespace counts as empty.
        /// </summary>
        [Theory]
        [InlineData("", "张三", "123456", "单位名不能为空")]
        [InlineData("测试公司", " ", "123456", "用户名不能为空")]
        [InlineData("测试公司", "张三", null, "密码不能为空")]
        public void LoginChecksItsEntriesFirst(string coName, string user, string pass, string alert)
        {
            Start();
            // Made unreachable only after the start, so the version check is unaffected; any
            // request from the login would add a network alert and break the single-alert
            // assertion.
            ServerUnreachable();
            LogIn(Top, coName, user, pass);
            Assert.Equal(new[] { "alert 提示: " + alert }, Host.Actions);
        }

        [Fact]
        public void LoginAsksTheServer()
        {
            Start();
            Page login = Top;
            LogIn(login, "无此公司", "张三", "123456");
            LogIn(login, "测试公司", "王五", "123456");
            LogIn(login, "测试公司", "张三", "654321");
            // This account is still unpaid, so correct credentials give the expired-system alert
            // rather than a login.
            LogIn(login, "测试公司", "张三", "123456");
            ServerUnreachable();
            LogIn(login, "测试公司", "张三", "123456");
            // Each server reply maps to its own alert, whose wording can differ from the reply's;
            // the unreachable case gives the network-error alert.
            Assert.Equal(new[] { "单位名不存在", "用户名错误", "密码错误", "你的系统已到期，请续费使用", "网络异常，请稍后登录" }.Select(m => "alert 提示: " + m), Host.Actions);
            // After every failure the busy indicator must be stopped and the same login page stay
            // on top.
            Assert.False(login.FindByName<ActivityIndicator>("myActivity").IsRunning);
            Assert.Same(login, Top);

            ServerReachable();
            Server.MarkPaid("测试公司", "张三");
            // Spaces around the company name are trimmed, as AppCoName and the home URL show.
            LogIn(login, " 测试公司 ", "张三", "123456");
            Assert.IsType<MasterDetailPage1>(Top);
            Assert.Equal("测试公司", Application.Current.Properties["AppCoName"]);
            // Built from JxcURL with company and user percent-encoded as UTF-8 and the password as
            // a lowercase hex MD5 digest, the form VendorServer compares against.
            Assert.Equal("http://www.cloudstock.example/WapApp/Home.aspx?CoName=%E6%B5%8B%E8%AF%95%E5%85%AC%E5%8F%B8&UserName=%E5%BC%A0%E4%B8%89&UserPass=e10adc3949ba59abbe56e057f20f883e", Application.Current.Properties["AppHomeUrl"]);
            // Without auto-login, company and user are kept for next time, the password is not,
            // and key_SavePass is stored as "False", capitalized unlike the constructor's "false".
            Assert.Equal(new[] { "测试公司", "张三", "", "False" }, new[] { "key_Url", "key_UserName", "key_PassWrod", "key_SavePass" }.Select(k => Preferences.Get(k, null)));
        }

        [Fact]
        public void LoginWithAutoLoginLogsInAtTheNextStart()
        {
            // This account stays on the shared server after the test.
            Server.AddAccount("测试公司", "李四", "654321");
            Server.MarkPaid("测试公司", "李四");
            Start();
            LogIn(Top, "测试公司", "李四", "654321", autoLogin: true);
            Start();
            // The second start logs in from the saved values by itself, pushing the main page over
            // a new Login at the bottom of the stack.
            Assert.IsType<MasterDetailPage1>(Top);
            Assert.IsType<Login>(Application.Current.MainPage.Navigation.NavigationStack[0]);
        }

        [Fact]
        public void LinksOpenTheirPages()
        {
            Start();
            Page login = Top;
            Tap(login, "未注册？立即注册");
            // The registration link pushes a web page on the JxcURL host, titled like the register
            // button.
            Assert.Equal("http://www.cloudstock.example/WapApp/UserReg.aspx", Url(Top));
            Assert.Equal("免费注册", Top.Title);
            // Click searches the login page passed in, not Top, so its button is reachable while
            // the web page is on top.
            Click(login, "免费注册");
            Assert.IsType<UserReg>(Top);

            Tap(login, "忘记密码？");
            // Index 0 works because the taps before this one record nothing.
            Assert.Equal("alert 提示: 请联系客服人工找回密码", Host.Actions[0]);
            Assert.IsType<PageContact>(PopupNavigation.Instance.PopupStack.Single());
            Click(PopupNavigation.Instance.PopupStack[0], "关闭");
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Tap(login, "用户协议");
            // The agreement and privacy links open pages on the vendor host, not on JxcURL's.
            Assert.Equal(("用户协议", "http://www.vendor.example/ServiceAgreement.html"), (Top.Title, Url(Top)));
            Tap(login, "隐私政策");
            Assert.Equal(("隐私政策", "http://www.vendor.example/Privacy.html"), (Top.Title, Url(Top)));
        }
    }
}
