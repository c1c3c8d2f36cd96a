// Stand-in for Xamarin.Essentials, whose .NET Standard build throws off a device: the device's
// preferences, kept in memory, and its phone dialer.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, string> store = new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => store.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value) => store[key] = value;
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Stubs.Host.Record("dial " + number);
    }
}
