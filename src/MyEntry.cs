using Xamarin.Forms;

namespace CustomRenderer
{
    // Drawn by its renderer in the Android head.
    public class MyEntry : Entry
    {
    }
}
