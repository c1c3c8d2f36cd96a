/*
 * Runs the login screen. On construction it restores the saved company, user, remember switch and
 * password from Preferences, and first pushes the privacy page if no privacy flag is stored. With
 * the switch saved on, it logs in at once; otherwise it asks the server's AppVersion endpoint and
 * offers a download when the reply lacks the expected marker. Login checks the fields, saves them,
 * calls GetLogin with the hashed password and sorts the reply by substring. The base address is
 * read from the "JxcURL" application property, so that key must exist before this page is built.
 */
using CustomRenderer.Models;
using CustomRenderer.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
            UpdateApp();
        }
        async void UpdateApp()
        {
            // An empty value, the default when the key was never written, means privacy has not
            // been accepted, so the privacy page is pushed over this one.
            if (Preferences.Get("key_Privacy", "") == "")
            {
                await Navigation.PushAsync(new PagePrivacy());
            }
            entryCoName.Text = Preferences.Get("key_Url", "");
            entryUser.Text = Preferences.Get("key_UserName", "");
            // The switch is stored as bool.ToString text ("True"/"False"), which Convert.ToBoolean
            // parses; the "false" default keeps a first run off.
            mySwitch.IsToggled = Convert.ToBoolean(Preferences.Get("key_SavePass","false"));
            entryPass.Text = Preferences.Get("key_PassWrod", "");
            if(mySwitch.IsToggled)
            {
                OnClick_Login(this,null);
            }
            else
            {
                FunClass fc = new FunClass();
                string url = Application.Current.Properties["JxcURL"]?.ToString() + "/api.asmx/AppVersion";
                string str = fc.Get(url);
                // An update is offered only when the reply lacks "V2.0" and has at most 100
                // characters; a 500-character error page is ignored, while a short "V1.9" reply
                // prompts.
                if (str.IndexOf("V2.0")==-1 && str.Length <= 100)
                {
                    if (await DisplayAlert("提示", "软件有升级更新，是否下载新版本", "立即下载" ,"暂不升级"))
                    {
                        Device.OpenUri(new System.Uri("https://www.vendor.example/yunjxc.apk"));
                    }
                }
            }
        }
        void OnClick_Login(object sender, EventArgs e)
        {
            // Fields are checked in the order company, user, password, and the first blank one
            // shows its alert and stops the login.
            if (string.IsNullOrWhiteSpace(entryCoName.Text))
            {
                DisplayAlert("提示", "单位名不能为空", "确定");
                return;
            }
            if (string.IsNullOrWhiteSpace(entryUser.Text))
            {
                DisplayAlert("提示", "用户名不能为空", "确定");
                return;
            }
            if (string.IsNullOrWhiteSpace(entryPass.Text))
            {
                DisplayAlert("提示", "密码不能为空", "确定");
                return;
            }
            // Values are saved before the request, so they persist even when login fails; the
            // password is kept only while the switch is on.
            Preferences.Set("key_Url",entryCoName.Text.Trim());
            Preferences.Set("key_UserName", entryUser.Text.Trim());
            Preferences.Set("key_PassWrod", mySwitch.IsToggled ? entryPass.Text.Trim() : "");
            myActivity.IsRunning = true;
            FunClass fc = new FunClass();
            // Company and user are trimmed and URL-escaped; the password travels as the lowercase
            // MD5 hex of its trimmed text.
            string urlStr = Application.Current.Properties["JxcURL"]?.ToString() + "/api.asmx/GetLogin?CoName=" + Uri.EscapeDataString(entryCoName.Text.Trim()) + "&UserName=" + Uri.EscapeDataString(entryUser.Text.Trim()) + "&UserPass=" + fc.GetMD5(entryPass.Text.Trim()).ToLower();
            string str = fc.Get(urlStr);
            if (str.IndexOf("登录成功") > -1)
            {                
                // The switch state is saved only here, so auto-login on the next launch follows a
                // successful login.
                Preferences.Set("key_SavePass", mySwitch.IsToggled.ToString());
                // Built with the same query as the login call, and stored in application
                // properties for the main page to read.
                string homeUrl =Application.Current.Properties["JxcURL"]?.ToString() + "/WapApp/Home.aspx?CoName=" + Uri.EscapeDataString(entryCoName.Text.Trim()) + "&UserName=" + Uri.EscapeDataString(entryUser.Text.Trim()) + "&UserPass=" + fc.GetMD5(entryPass.Text.Trim()).ToLower();
                Application.Current.Properties["AppHomeUrl"] = homeUrl;
                Application.Current.Properties["AppCoName"] = entryCoName.Text.Trim();
                Navigation.PushAsync(new MasterDetailPage1());
            }
            else
            {
                myActivity.IsRunning = false;
                // Markers are tested in order and the first match picks the message; a reply over
                // 100 characters with none of them counts as a network failure.
                if (str.IndexOf("单位名称不存在") > -1)
                {
                    DisplayAlert("提示", "单位名不存在", "确定");
                }
                else if (str.IndexOf("用户名错误") > -1)
                {
                    DisplayAlert("提示", "用户名错误", "确定");
                }
                else if (str.IndexOf("密码错误") > -1)
                {
                    DisplayAlert("提示", "密码错误", "确定");
                }
                else if (str.IndexOf("已到期") > -1)
                {
                    DisplayAlert("提示", "你的系统已到期，请续费使用", "确定");
                }
                else if (str.Length > 100)
                {
                    DisplayAlert("提示", "网络异常，请稍后登录","确定");
                }
                else
                {
                    DisplayAlert("提示", "用户名或密码错误", "确定");
                }
            }
        }
        void OnClick_Reg(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UserReg());
        }

        protected override void OnAppearing()
        {            
        }

        void OnTapped_UserReg(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UserReg());
        }
        async void OnTapped_ZhPass(object sender, EventArgs e)
        {
            // The alert is awaited, so the contact popup appears only after it is dismissed.
            await DisplayAlert("提示", "请联系客服人工找回密码", "确定");
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PageContact(), true);
        }

        void OnTapped_ServiceAgreement(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PageWeb("http://www.vendor.example/ServiceAgreement.html", "用户协议"));
        }
        void OnTapped_Privacy(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PageWeb("http://www.vendor.example/Privacy.html", "隐私政策"));
        }
    }
}
