/*
 * Hosts the single WebView that shows the service site, configures it, and attaches the download
 * listener and the two clients. Startup ends in LoadURL, which uses the saved environment domain
 * when one exists and otherwise keeps the production address in webURL. The options menu opens
 * SetupDialog, and saving there recreates this activity, so OnCreate and LoadURL run again with
 * the new domain. The WebView is also exposed through a static field that each OnCreate replaces.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Bluetooth;
using Java.Lang;

namespace VELLANIA.Android
{
    /// <summary>
    /// Because the activity handles orientation and screen size changes itself, rotation does not
    /// recreate it or reload the page in the WebView.
    /// </summary>
    [Activity(Label = "VELLANIA DROID", MainLauncher = true, Icon = "@drawable/ic_vellania", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// The field is static, so once LoadURL replaces it, the value persists across recreated
        /// activities in the same process, even if a later read finds nothing.
        /// </summary>
        public static string webURL = "https://www.service.example";
        public static WebView web;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Main);

            web = FindViewById<WebView>(Resource.Id.mainWebView);

            web.Settings.AllowContentAccess = true;
            web.Settings.AllowFileAccess = true;
            web.Settings.DatabaseEnabled = true;
            web.Settings.SetSupportMultipleWindows(true);
            web.Settings.SaveFormData = true;
            web.Settings.JavaScriptEnabled = true;
            web.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            web.Settings.DomStorageEnabled = false;
            web.Settings.AllowFileAccessFromFileURLs = false;
            web.Settings.AllowUniversalAccessFromFileURLs = false;
            web.Settings.CacheMode = CacheModes.Normal;

            web.Settings.UserAgentString = "Mozilla/5.0 (Linux; Android 4.1.2; C1905 Build/15.1.C.2.8) AppleWebKit/537.36 (KHTML, like Gecko)" +
                " Chrome/34.0.1847.114 Mobile Safari/537.36 VELLANIAClientApp/1.0";
            web.SetScrollContainer(true);
            web.Settings.SetSupportZoom(true);
            web.Settings.BuiltInZoomControls = true;
            web.Settings.DisplayZoomControls = true;

            //When download operation is initiated by WebView client then following method will get fired
            web.SetDownloadListener(new DownloadListener(this));

            //Whenever  any operation like page cloe, page move forward or page back, and when we get the data 
            //then following handler will start working
            web.SetWebViewClient(new VELLANIAWebViewClient(this));
            web.SetWebChromeClient(new VELLANIAWebChromeClient(web, this));

            // This runs last so the page loads only after the listener and both clients are
            // attached.
            LoadURL();
        }

        //Menu items for the page to open the setup of the printer and the environment
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MainMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.setup:
                    FragmentTransaction fragmentTx = FragmentManager.BeginTransaction();

                    SetupDialog dialogFrag = new SetupDialog(this);

                    dialogFrag.Show(fragmentTx, "SetupDialog");
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);

            }
        }

        //To get the environment if user had changed it
        private void LoadURL()
        {
            string savedEnv = null;
            // A failing settings read leaves webURL unchanged, so the current address still loads.
            try
            {
                savedEnv = VellaniaAppSetting.GetSetting(VellaniaAppSetting.ENVIRONMENT_DOMAIN_KEY);
                if (string.IsNullOrEmpty(savedEnv) == false)
                {
                    webURL = savedEnv;
                }
            }
            catch
            {
            }

            web.LoadUrl(webURL);

        }

    }
}
