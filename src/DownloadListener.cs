/*
 * Queues a WebView download with the system DownloadManager, carrying over the page's cookie and
 * user agent so the server sees the same session. The returned download ID is the only link to the
 * job. Each poll queries by that ID, and on success the saved file's local URI becomes a path that
 * is opened as application/pdf from the application context. A timeout, a missing viewer or
 * another launch error ends in a toast.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// WebView download handler. It queues the file with DownloadManager, then polls for it without
/// blocking the calling thread and opens it in a viewer.
/// </summary>
public class DownloadListener : Java.Lang.Object, IDownloadListener
{
    private Activity _activity { get; set; }

    public DownloadListener(Activity activity)
    {
        _activity = activity;
    }

    public async void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
    {

        var request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
        request.SetMimeType(mimetype);

        var cookie = Android.Webkit.CookieManager.Instance.GetCookie(url);
        request.AddRequestHeader("cookie", cookie);

        // The name comes from Content-Disposition or the URL; application/pdf is only used to
        // choose an extension when neither supplies one.
        var fileName = Android.Webkit.URLUtil.GuessFileName(url, contentDisposition, "application/pdf");
        request.AddRequestHeader("User-Agent", userAgent);
        request.SetDescription("Downloading file...");
        request.SetTitle(fileName);
        request.AllowScanningByMediaScanner();
        request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
        request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
        var downloadManager = (DownloadManager)_activity.GetSystemService(Context.DownloadService);

        var downloadId = downloadManager.Enqueue(request);
        Toast.MakeText(_activity, "Downloading File", ToastLength.Long).Show();

        string mimeType = "application/pdf";

        Java.IO.File file = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);

        file.SetReadable(true);
        string documentPath = null;

        bool foundFile = false;

        // Polls once a second for up to 120 seconds, about two minutes, without blocking this
        // thread, until this download has finished, then takes the file where it was saved.
        for (var a = 0; a < 120; a++)
        {
            using var cursor = downloadManager.InvokeQuery(new DownloadManager.Query().SetFilterById(downloadId));
            // A failed or removed download does not end the loop early; only success does,
            // otherwise all 120 tries run.
            if (cursor.MoveToFirst() && cursor.GetInt(cursor.GetColumnIndex(DownloadManager.ColumnStatus)) == (int)DownloadStatus.Successful)
            {
                documentPath = new System.Uri(cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnLocalUri))).LocalPath;
                foundFile = true;
                break;
            }
            await Task.Delay(1000);
        }

        if (foundFile)
        {
            var pdfFile = new Java.IO.File(documentPath);

            var uri = Android.Net.Uri.FromFile(pdfFile);

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // NewTask is required because the activity is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);

            try
            {
                _activity.ApplicationContext.StartActivity(intent);
            }
            catch (System.Exception e)
            {
                Toast.MakeText(_activity.ApplicationContext, e is ActivityNotFoundException ? "No Application Available to View PDF" : e.Message, ToastLength.Long).Show();
            }
        }
        else
        {
            Toast.MakeText(_activity.ApplicationContext, "File download failed", ToastLength.Long).Show();
        }

    }
}
