using System;
using Xamarin.Forms;

namespace CustomRenderer
{
    public class HybridWebView : WebView
    {
        Action<string> action;

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        // Called by the Android renderer's JavaScript bridge when the page calls invokeCSharpAction(data).
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
                return;
            action.Invoke(data);
        }
    }
}
