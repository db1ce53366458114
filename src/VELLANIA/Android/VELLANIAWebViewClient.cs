using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VELLANIA.Android
{
    public class VELLANIAWebViewClient : WebViewClient
    {
        global::Android.App.Activity activity;

        public VELLANIAWebViewClient(global::Android.App.Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// Every TLS certificate error cancels the load, so the page is never shown over an invalid
        /// certificate.
        /// </summary>
        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, global::Android.Net.Http.SslError error)
        {
            handler.Cancel();
        }

        public override async void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // Only URLs containing "responsecontainer" go down the print path. All other pages
            // load normally.
            if (url.Contains("responsecontainer"))
            {
                //here application is not returning the response to the protected printer web page directly, hence making another call
                //to check if the response what we got is pdf or not, if it is the pdf then we have to download it
                //then have to send it to the local protected to the printer
                using var apiCall = new HttpClient();
                // Blocks the UI thread until a second request to the same URL completes, so that the
                // page can still be stopped below. A failure is shown and the page loads as usual.
                HttpResponseMessage result;
                try
                {
                    var response = apiCall.GetAsync(url);
                    response.Wait();
                    result = response.Result;
                    result.EnsureSuccessStatusCode();
                }
                catch (System.Exception e)
                {
                    Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                    return;
                }
                // A response with no Content-Type header counts as not PDF.
                result.Content.Headers.TryGetValues("Content-Type", out var headers);
                bool isItPdf = false;
                foreach (var eachHeader in headers ?? new string[0])
                {
                    // Any type that names PDF, such as "application/pdf", in any case, counts as PDF.
                    // Anything else counts as not PDF and goes to the printer.
                    if (eachHeader.Contains("PDF", System.StringComparison.OrdinalIgnoreCase))
                    {

                        isItPdf = true;
                    }
                }
                //here checking by binary response as content type is not coming in the response of web request
                //using the fact that binary conent will be in pdf instead of text which we need to print by passing it to the local printer.
                //for this reason we downloaded it and have to pass to the local protected printer
                if (isItPdf == false)
                {
                    var request = new DownloadManager.Request(global::Android.Net.Uri.Parse(url));
                    // The name uses the last 8 characters of the URL, so the URL must be at least
                    // 8 characters long or Substring throws. URLs with the same ending reuse a
                    // name; DownloadManager then saves the new file under another one.
                    string fileName = "AOTGP_" + url.Substring(url.Length - 8) + ".txt";

                    request.SetMimeType("Text");
                    request.SetDescription("Downloading file...");
                    request.SetTitle("VELLANIA Printing");
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(Environment.DirectoryDownloads, fileName);
                    DownloadManager downloadManager = (DownloadManager)activity.GetSystemService(global::Android.Content.Context.DownloadService);
                    var downloadId = downloadManager.Enqueue(request);
                    
                    Toast.MakeText(activity, "Downloading File", ToastLength.Long).Show();
                    // Stops the WebView from showing the response page, which is sent to the
                    // printer instead.
                    view.StopLoading();
                    //[To get the stored mac address from the shared preference]
                    string macAddress = VellaniaAppSetting.GetSetting(VellaniaAppSetting.PRINTER_MAC_ADDRESS_KEY);
                    // Everything from reading the file through printing is caught here, and the
                    // error message is shown as a toast.
                    global::Android.Bluetooth.BluetoothSocket sock = null;
                    try
                    {
                        //Getting downloaded content as string
                        string downloadedContent;
                        string documentPath = null;
                        bool foundFile = false;

                        // Waits up to 120 seconds, without blocking the UI thread, until this download
                        // has finished, and reads the file where DownloadManager saved it.
                        for (var a = 0; a < 120; a++)
                        {
                            using var cursor = downloadManager.InvokeQuery(new DownloadManager.Query().SetFilterById(downloadId));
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
                            using (var reader = new System.IO.StreamReader(documentPath))
                            {
                                downloadedContent = reader.ReadToEnd();
                            }

                            //Sending the code to the printer
                            var adapter = global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
                            // Throws if no MAC address was saved or its format is invalid. The
                            // catch below shows that error.
                            var remoteDevice = adapter.GetRemoteDevice(macAddress);
                            // Uses the device's first advertised service UUID. It fails if
                            // GetUuids returns null or an empty list.
                            var uuid = remoteDevice.GetUuids().ElementAt(0);
                            sock = remoteDevice.CreateInsecureRfcommSocketToServiceRecord(uuid.Uuid);
                            sock.Connect();
                            var bw = new Java.IO.BufferedWriter(new Java.IO.OutputStreamWriter(sock.OutputStream));
                            var br = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(sock.InputStream));
                            bw.Write(downloadedContent);
                            bw.Flush();
                            // Waits 5 seconds after flushing before closing, giving the printer
                            // time to take the data. The reader calls do not consume any input.
                            await Task.Delay(5000);
                            br.Ready();
                            br.Skip(0);
                            br.Close();
                            bw.Close();
                            sock.Close();
                            string printSuccessMessage = "File Printed.";
                            //Show toast message

                            Toast.MakeText(activity, printSuccessMessage, ToastLength.Long).Show();
                        }
                        else
                        {
                            Toast.MakeText(activity.ApplicationContext, "File download failed", ToastLength.Long).Show();
                        }


                    }
                    catch(System.Exception e)
                    {
                        sock?.Close();
                        Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                    }
                }
            }

        }

    }
}
