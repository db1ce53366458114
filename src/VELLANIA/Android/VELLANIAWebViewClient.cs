using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using System.Linq;
using System.Net.Http;
using System.Threading;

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

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            var checkUrl = url.ToString();

            // Only URLs containing "responsecontainer" go down the print path. All other pages
            // load normally.
            if (checkUrl.Contains("responsecontainer"))
            {
                //here application is not returning the response to the protected printer web page directly, hence making another call
                //to check if the response what we got is pdf or not, if it is the pdf then we have to download it
                //then have to send it to the local protected to the printer
                var apiCall = new HttpClient();
                // Blocks the UI thread until a second request to the same URL completes. Failures
                // throw out of this method uncaught.
                var response = apiCall.GetAsync(checkUrl);
                response.Wait();
                var result = response.Result;
                result.EnsureSuccessStatusCode();
                // GetValues throws if the response has no Content-Type header.
                var headers = result.Content.Headers.GetValues("Content-Type");
                bool isItPdf = false;
                foreach (var eachHeader in headers)
                {
                    // The match is exact and case-sensitive on "PDF". Anything else, including
                    // "application/pdf", counts as not PDF and goes to the printer.
                    if (eachHeader.Equals("PDF"))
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
                    // name, and an existing file can pass the check below early.
                    string fileName = "AOTGP_" + url.Substring(url.Length - 8) + ".txt"; ;

                    request.SetMimeType("Text");
                    request.SetDescription("Downloading file...");
                    request.SetTitle("VELLANIA Printing");
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(Environment.DirectoryDownloads, fileName);
                    DownloadManager downloadManager = (DownloadManager)activity.GetSystemService(global::Android.Content.Context.DownloadService);
                    downloadManager.Enqueue(request);
                    
                    Toast.MakeText(activity, "Downloading File", ToastLength.Long).Show();
                    //[To get the stored mac address from the shared preference]
                    string macAddress = VellaniaAppSetting.GetSetting("PrinterMacAddress");
                    // Everything from reading the file through printing is caught here, and the
                    // error message is shown as a toast.
                    try
                    {
                        //Getting downloaded content as string
                        string downloadedContent;
                        Java.IO.File filePath = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);
                        var path = Environment.DirectoryDownloads;
                        var documentPath = System.IO.Path.Combine(filePath.AbsolutePath, fileName);
                        bool foundFile = false;

                        // Waits up to 120 seconds on the UI thread for the downloaded file. The
                        // file can appear before its download has finished.
                        for (var a = 0; a < 120; a++)
                        {
                            if (System.IO.File.Exists(documentPath))
                            {
                                foundFile = true;
                                break;
                            }
                            Thread.Sleep(1000);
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
                            var sock = remoteDevice.CreateInsecureRfcommSocketToServiceRecord(uuid.Uuid);
                            sock.Connect();
                            var bw = new Java.IO.BufferedWriter(new Java.IO.OutputStreamWriter(sock.OutputStream));
                            var br = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(sock.InputStream));
                            bw.Write(downloadedContent);
                            bw.Flush();
                            // Waits 5 seconds after flushing before closing, giving the printer
                            // time to take the data. The reader calls do not consume any input.
                            System.Threading.Thread.Sleep(5000);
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
                        Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                    }
                    // Stops the WebView from showing the response page once it has been sent to
                    // the printer.
                    view.StopLoading();
                }
            }

        }

    }
}
