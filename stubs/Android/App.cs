// Stands in for Android's Android.App: activities, dialogs and the download manager, run on .NET.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        /// <summary>The activity on the screen: the one last started or recreated.</summary>
        public static Activity Current { get; private set; }

        public View ContentView { get; private set; }
        public MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public FragmentManager FragmentManager => new FragmentManager { Activity = this };

        /// <summary>Starts an activity of the given class as Android does: OnCreate with no saved state.</summary>
        public static Activity Start(Type type)
        {
            Current = (Activity)Activator.CreateInstance(type);
            Current.OnCreate(null);
            return Current;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(int layoutResId)
        {
            ContentView = LayoutInflater.Inflate(layoutResId, null);
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public void Recreate()
        {
            Start(GetType());
        }
    }

    public class FragmentManager
    {
        internal Activity Activity;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction { Activity = Activity };
    }

    public class FragmentTransaction
    {
        internal Activity Activity;
    }

    public class DialogFragment
    {
        private Dialog _dialog;

        public Activity Activity { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog();

        public void Show(FragmentTransaction transaction, string tag)
        {
            Activity = transaction.Activity;
            _dialog = OnCreateDialog(null);
            _dialog.Show();
        }

        public void Dismiss()
        {
            _dialog?.Dismiss();
        }
    }

    public class Dialog
    {
        /// <summary>The dialog on the screen, if any.</summary>
        public static Dialog Current { get; private set; }

        public View ContentView { get; set; }

        public void Show()
        {
            Current = this;
            Console.WriteLine("dialog: " + ContentView);
        }

        public void Dismiss()
        {
            if (Current == this)
            {
                Current = null;
                Console.WriteLine("dialog closed");
            }
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetView(View view)
            {
                _dialog.ContentView = view;
                return this;
            }

            public AlertDialog Create() => _dialog;
        }
    }

    public enum DownloadVisibility
    {
        VisibleNotifyCompleted = 1
    }

    public class DownloadManager
    {
        public class Request
        {
            internal readonly HttpRequestMessage Message;
            internal string Destination;

            public Request(Net.Uri uri)
            {
                Message = new HttpRequestMessage(HttpMethod.Get, uri.ToString());
            }

            public Request SetMimeType(string mimeType) => this;
            public Request SetDescription(string description) => this;
            public Request SetTitle(string title) => this;
            public void AllowScanningByMediaScanner() { }
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;

            public Request AddRequestHeader(string header, string value)
            {
                if (value != null)
                {
                    Message.Headers.TryAddWithoutValidation(header, value);
                }
                return this;
            }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Destination = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).AbsolutePath, subPath);
                return this;
            }
        }

        /// <summary>Fetches the request on a background thread; the file appears whole, or not at all.</summary>
        public void Enqueue(Request request)
        {
            new Thread(() =>
            {
                try
                {
                    using var client = new HttpClient();
                    using var response = client.Send(request.Message);
                    response.EnsureSuccessStatusCode();
                    Directory.CreateDirectory(Path.GetDirectoryName(request.Destination));
                    var part = request.Destination + ".part";
                    using (var file = File.Create(part))
                    {
                        response.Content.ReadAsStream().CopyTo(file);
                    }
                    File.Move(part, request.Destination, true);
                    Console.WriteLine("download finished: " + request.Destination);
                }
                catch (Exception e)
                {
                    Console.WriteLine("download failed: " + request.Message.RequestUri + ": " + e.Message);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
