// Stands in for Android's Android.App: activities, dialogs and the download manager, run on .NET.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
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
            // Starts a fresh instance whose OnCreate gets a null bundle. Android's Recreate first
            // saves the old instance's state and hands that bundle to the new instance's OnCreate.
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
            // The dialog is built and shown at once, the tag is dropped, and OnCreate is never
            // called. Android shows the dialog once the transaction commits, after OnCreate.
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

    public enum DownloadStatus
    {
        /// <summary>
        /// Android also reports Running (2) and Paused (4). This stub has neither, so a download in
        /// progress reads as Pending.
        /// </summary>
        Pending = 1,
        Successful = 8,
        Failed = 16
    }

    public class DownloadManager
    {
        public const string ColumnStatus = "status";
        public const string ColumnLocalUri = "local_uri";

        private readonly ConcurrentDictionary<long, Request> _downloads = new ConcurrentDictionary<long, Request>();

        public class Query
        {
            internal long[] Ids;

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }

        public class Request
        {
            internal readonly HttpRequestMessage Message;
            internal string Destination;
            internal volatile DownloadStatus Status = DownloadStatus.Pending;

            public Request(Net.Uri uri)
            {
                Message = new HttpRequestMessage(HttpMethod.Get, uri.ToString());
            }

            /// <summary>
            /// These five calls are ignored here. Android records the MIME type, description, title
            /// and visibility with the download and lets the media scanner index the file.
            /// </summary>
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

        /// <summary>Fetches on a background thread; the file appears whole, or not at all, as report-1.pdf if report.pdf is there.</summary>
        public long Enqueue(Request request)
        {
            var name = request.Destination;
            for (var n = 1; File.Exists(request.Destination); n++)
            {
                request.Destination = Path.Combine(Path.GetDirectoryName(name), Path.GetFileNameWithoutExtension(name) + "-" + n + Path.GetExtension(name));
            }
            var id = _downloads.Count + 1L;
            _downloads[id] = request;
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
                    request.Status = DownloadStatus.Successful;
                    Console.WriteLine("download finished: " + request.Destination);
                }
                catch (Exception e)
                {
                    request.Status = DownloadStatus.Failed;
                    Console.WriteLine("download failed: " + request.Message.RequestUri + ": " + e.Message);
                }
            }) { IsBackground = true }.Start();
            return id;
        }

        /// <summary>A row of status and local URI for each download asked for.</summary>
        public Database.ICursor InvokeQuery(Query query) => new Cursor { Rows = query.Ids.Where(_downloads.ContainsKey).Select(id => new[] { ((int)_downloads[id].Status).ToString(), new Uri(_downloads[id].Destination).AbsoluteUri }).ToArray() };

        private class Cursor : Database.ICursor
        {
            internal string[][] Rows;

            public bool MoveToFirst() => Rows.Length > 0;
            public int GetColumnIndex(string columnName) => Array.IndexOf(new[] { ColumnStatus, ColumnLocalUri }, columnName);
            /// <summary>
            /// Every read comes from the first row, and there is no MoveToNext. An Android cursor
            /// reads the row at its current position.
            /// </summary>
            public int GetInt(int columnIndex) => int.Parse(Rows[0][columnIndex]);
            public string GetString(int columnIndex) => Rows[0][columnIndex];
            public void Dispose() { }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        string GetString(int columnIndex);
    }
}
