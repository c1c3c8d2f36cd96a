// Stand-ins for the phone's plug-ins that are not served here: Rg.Plugins.Popup (popups),
// ZXing.Net.Mobile (the camera's scanner), Xam.Plugins.Messaging (SMS) and Mono.Android's process.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Stubs;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : Xamarin.Forms.ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            Host.Record("popup " + page.GetType().Name);
            page.IsPlatformEnabled = true;
            stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            stack.RemoveAt(stack.Count - 1);
            return Task.CompletedTask;
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        // The code held in front of the camera; null when the user cancels the scan.
        public static string CodeInFront;

        public Task<Result> Scan() =>
            Task.FromResult(CodeInFront == null ? null : new Result(CodeInFront, null, null, BarcodeFormat.QR_CODE));
    }
}

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();
    }

    public class SmsMessenger
    {
        public bool CanSendSms { get; set; } = true;

        public void SendSms(string recipient, string message) => Host.Record("sms " + recipient);
    }
}

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid() => System.Diagnostics.Process.GetCurrentProcess().Id;

        // Records the request and leaves the process that runs the tests alive.
        public static void KillProcess(int pid) => Host.Record("kill process " + pid);
    }
}
