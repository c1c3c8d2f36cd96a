/*
 * Asks for consent: agreeing stores "true" under key_Privacy in the preferences and pops this page
 * off the navigation stack, while disagreeing kills the app's own process through
 * Android.OS.Process.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagePrivacy : ContentPage
    {
        public PagePrivacy()
        {
            InitializeComponent();
        }

        void OnClick_Agree(object sender, EventArgs e)
        {
            Preferences.Set("key_Privacy", "true");
            Navigation.PopAsync();
        }

        void OnClick_Disagree(object sender, EventArgs e)
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
