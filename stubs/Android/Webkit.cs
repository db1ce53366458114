// Stands in for Android's Android.Webkit: a WebView that fetches pages with HttpClient and prints what it shows.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using Android.Graphics;
using Android.Net.Http;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Normal = 0
    }

    public class WebSettings
    {
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool SaveFormData { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public CacheModes CacheMode { get; set; }
        public string UserAgentString { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }

        public void SetSupportMultipleWindows(bool support) { }
        public void SetSupportZoom(bool support) { }
    }

    public class WebView : View
    {
        private WebViewClient _client = new WebViewClient();
        private IDownloadListener _listener;
        private bool _stopped;

        /// <summary>
        /// This stub reads only UserAgentString; the other settings change nothing.
        /// </summary>
        public WebSettings Settings { get; } = new WebSettings();

        public void SetScrollContainer(bool isContainer) { }
        public void SetDownloadListener(IDownloadListener listener) => _listener = listener;
        public void SetWebViewClient(WebViewClient client) => _client = client;
        public void SetWebChromeClient(WebChromeClient client) { }
        /// <summary>
        /// Takes effect only when called from OnPageStarted, the one place LoadUrl checks the flag.
        /// </summary>
        public void StopLoading() => _stopped = true;

        /// <summary>Loads on the calling thread: OnPageStarted, then the GET, then the page, a download or an error.</summary>
        public void LoadUrl(string url)
        {
            // Android loads asynchronously and also calls OnPageFinished. Here the whole load runs
            // before LoadUrl returns.
            _stopped = false;
            _client.OnPageStarted(this, url, null);
            if (_stopped)
            {
                Console.WriteLine("page stopped: " + url);
                return;
            }
            var sslErrors = SslPolicyErrors.None;
            var handler = new HttpClientHandler
            {
                CookieContainer = CookieManager.Instance.Cookies,
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => (sslErrors = errors) == SslPolicyErrors.None
            };
            using var client = new HttpClient(handler);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
            HttpResponseMessage response;
            try
            {
                response = client.Send(request, HttpCompletionOption.ResponseHeadersRead);
            }
            catch (Exception) when (sslErrors != SslPolicyErrors.None)
            {
                var sslHandler = new SslErrorHandler();
                // The page stays unloaded whatever the client does. On Android, the handler's
                // Proceed loads it, and the default client cancels.
                _client.OnReceivedSslError(this, sslHandler, new SslError());
                Console.WriteLine("page not shown: " + url + ": certificate error (" + sslErrors + ")" + (sslHandler.Cancelled ? ", load cancelled" : ""));
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine("page failed: " + url + ": " + e.Message);
                return;
            }
            using (response)
            {
                var headers = response.Content.Headers;
                var type = headers.ContentType?.MediaType ?? "";
                if (headers.ContentDisposition?.DispositionType == "attachment" || !type.StartsWith("text/"))
                {
                    Console.WriteLine("page download: " + url + " (" + type + ")");
                    _listener?.OnDownloadStart(url, Settings.UserAgentString, headers.ContentDisposition?.ToString(), type, headers.ContentLength ?? -1);
                    return;
                }
                var body = response.Content.ReadAsStringAsync().Result;
                Console.WriteLine("page shown: " + url + " (" + (int)response.StatusCode + " " + response.ReasonPhrase + ", " + type + ", " + body.Length + " chars)");
            }
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) { }
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    public class SslErrorHandler
    {
        internal bool Cancelled;

        public void Cancel() => Cancelled = true;
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; } = new CookieContainer();

        /// <summary>The Cookie header for url, or null when there is none.</summary>
        public string GetCookie(string url)
        {
            var header = Cookies.GetCookieHeader(new Uri(url));
            return header == "" ? null : header;
        }
    }

    public static class URLUtil
    {
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            string name = null;
            if (ContentDispositionHeaderValue.TryParse(contentDisposition, out var disposition))
            {
                name = Path.GetFileName((disposition.FileNameStar ?? disposition.FileName)?.Trim('"'));
            }
            if (string.IsNullOrEmpty(name) && Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                name = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
            }
            if (string.IsNullOrEmpty(name))
            {
                name = "downloadfile";
            }
            if (!Path.HasExtension(name))
            {
                // Only PDF and text types get their own extension here. Android looks up the
                // extension for any MIME type it knows, so image/png gives .png there but .bin
                // here.
                name += mimeType == "application/pdf" ? ".pdf" : mimeType?.StartsWith("text/") == true ? ".txt" : ".bin";
            }
            return name;
        }
    }
}
