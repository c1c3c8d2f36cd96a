/*
 * Fills the XAML menu list with six fixed titles wrapped as menu items, then exposes that list
 * through the public ListView field, which would be null before InitializeComponent has run.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1Master : ContentPage
    {
        public ListView ListView;

        public MasterDetailPage1Master()
        {
            InitializeComponent();
            MenuItemsListView.ItemsSource = new[] { "切换用户", "关于我们", "联系客服", "隐私政策", "检查新版本", "退出程序" }
                .Select(title => new MasterDetailPage1MasterMenuItem { Title = title }).ToList();
            ListView = MenuItemsListView;
        }
    }
}
