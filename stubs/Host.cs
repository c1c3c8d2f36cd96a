// Stand-in for the Android head (MainActivity: Forms.Init and LoadApplication), which needs a phone:
// the UI thread runs an action at once, opened URIs are recorded, every page the app shows is
// platform-enabled, and alerts are recorded and answered with the button that Host.AcceptAlerts names.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Xamarin.Forms.Internals;

namespace Stubs
{
    public static class Host
    {
        // What the stand-ins were asked to do, one line each, in order.
        public static readonly List<string> Actions = new List<string>();

        // The button that the user presses on the next alerts: accept when true, else cancel.
        public static bool AcceptAlerts;

        public static void Record(string line)
        {
            Console.WriteLine(line);
            Actions.Add(line);
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;
        public Xamarin.Forms.OSAppTheme RequestedTheme => Xamarin.Forms.OSAppTheme.Unspecified;
        public void BeginInvokeOnMainThread(Action action) => action();
        public void OpenUriAction(Uri uri) => Host.Record("open " + uri);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every named size gives 14 here, whereas Android's platform services return a different
        /// size for each NamedSize.
        /// </summary>
        public double GetNamedSize(Xamarin.Forms.NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Xamarin.Forms.Color GetNamedColor(string name) => Xamarin.Forms.Color.Default;
        /// <summary>
        /// Native measurement yields an empty size request here; on Android the native control is
        /// actually measured.
        /// </summary>
        public Xamarin.Forms.SizeRequest GetNativeSize(Xamarin.Forms.VisualElement view, double widthConstraint, double heightConstraint) => default(Xamarin.Forms.SizeRequest);
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new Xamarin.Forms.ResourceDictionary();
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alerts = new object();

        /// <summary>
        /// Takes no arguments here, unlike Android's Forms.Init, which takes the activity and its
        /// saved-state bundle.
        /// </summary>
        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, args) =>
            {
                Host.Record("alert " + args.Title + ": " + args.Message);
                args.SetResult(Host.AcceptAlerts);
            });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity
    {
        public void LoadApplication(Application application)
        {
            application.DescendantAdded += (sender, e) => Show(e.Element, false);
            Show(application.MainPage, true);
        }

        static void Show(Element element, bool below)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (below)
                foreach (Element child in ((IElementController)element).LogicalChildren)
                    Show(child, true);
        }
    }
}
