/*
 * Reacts to selections in the master menu of a master-detail page. The selected item's title picks
 * an action: pushing the login page, showing a popup page, opening a web page, checking the server
 * for a newer app version, or ending the process. After any handled selection, the menu pane
 * closes and the selection is cleared.
 */
using CustomRenderer.Models;
using CustomRenderer.Views;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1 : MasterDetailPage
    {
        public MasterDetailPage1()
        {
            InitializeComponent();
            // MasterPage is only available after InitializeComponent, so the handler is attached
            // here.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterDetailPage1MasterMenuItem;
            // Clearing SelectedItem at the end raises this event again with a null item, and this
            // check returns early in that case.
            if (item == null)
                return;

            switch (item.Title)
            {
                case "切换用户":
                    // The saved-password preference is stored as the string "false" before the
                    // login page is pushed.
                    Preferences.Set("key_SavePass", "false");
                    await Navigation.PushAsync(new Login());
                    break;
                case "关于我们":
                    await PopupNavigation.Instance.PushAsync(new PageAbout(), true);
                    break;
                case "联系客服":
                    await PopupNavigation.Instance.PushAsync(new PageContact(), true);
                    break;
                case "隐私政策":
                    await Navigation.PushAsync(new PageWeb("http://www.cloudstock.example/Privacy.html", "隐私政策"));
                    break;
                case "检查新版本":
                    var func = new FunClass();

                    string JxcUrl = App.Current.Properties["JxcURL"]?.ToString();
                    string url = JxcUrl + "/api.asmx/AppVersion";
                    string ver = func.Get(url);
                    // A newer version is offered when the server reply lacks "V2.0" and is at most
                    // 100 characters long. For example, the reply "V2.1" (4 characters) offers a
                    // download, while any reply containing "V2.0", or any reply longer than 100
                    // characters, reports that the app is already up to date.
                    if (ver.IndexOf("V2.0") == -1 && ver.Length <= 100)
                    {
                        if (await DisplayAlert("提示", "软件有升级更新，是否下载新版本", "立即下载", "暂不升级"))
                            Device.OpenUri(new Uri("https://www.cloudstock.example/yunjxc.apk"));
                    }
                    else
                        await DisplayAlert("升级更新", "已是最新版本", "确定");
                    break;
                case "退出程序":
                    if (await DisplayAlert("云进销存", "确定退出程序吗?", "确定", "取消"))
                    {
                        // This is an Android-specific call that ends the whole process at once.
                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    }
                    break;
            }

            // Closes the master pane, so the detail page is visible again.
            IsPresented = false;

            MasterPage.ListView.SelectedItem = null;
        }
    }
}
