/*
 * A chrome client that only stores the WebView and activity given to it; it overrides no callbacks
 * and keeps WebChromeClient's default handling.
 */
using Android.Webkit;

namespace VELLANIA.Android
{
    public class VELLANIAWebChromeClient : WebChromeClient
    {
        private WebView _web;
        private global::Android.App.Activity _activity;

        public VELLANIAWebChromeClient(WebView web, global::Android.App.Activity activity)
        {
            _web = web;
            _activity = activity;
        }
    }

}
