/*
 * A XAML popup page whose close handler pops the top of the shared popup stack, which is this page
 * unless another was pushed over it.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace CustomRenderer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageAbout : PopupPage
    {
        public PageAbout()
        {
            InitializeComponent();
        }

        void OnClick_Close(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
