// The host's part on this machine: the vendor's server stand-in on a loopback port, the proxy pointed at
// it, then what MainActivity does: Forms.Init and LoadApplication(new App()).
using System;
using System.Net;
using System.Net.Http;
using CustomRenderer;
using Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

var server = new VendorServer();
server.Start();
HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);

Forms.Init();
new FormsAppCompatActivity().LoadApplication(new App());

Console.WriteLine("on screen, top last:");
foreach (Page page in Application.Current.MainPage.Navigation.NavigationStack)
    Console.WriteLine("  " + page.GetType().Name);
server.Stop();
