/*
 * End-to-end tests that start the app as its own process through Phone, type actions into it and
 * check the screen text it prints, its preferences file and its downloads folder. Pages come from
 * a local Portal whose handler each test writes. The printer is a TCP listener whose port the app
 * gets in place of a Bluetooth channel. The certificate test runs its own TLS listener. Each test
 * builds a fresh Phone, so tests share no saved settings or downloads.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class JobTests
{
    /// <summary>
    /// Requests must carry a user agent ending in this text; without it the download test answers
    /// 403.
    /// </summary>
    private const string UserAgentMarker = "VELLANIAClientApp/1.0";

    [Fact]
    public void Launch_loads_the_saved_environment_with_the_app_user_agent_else_production()
    {
        string agent = null;
        using var portal = new Portal((request, response) =>
        {
            agent = request.UserAgent;
            Portal.Send(response, "text/html", Encoding.UTF8.GetBytes("<html>portal</html>"));
        });
        var phone = new Phone();
        // An empty action list only launches the app; with no preferences file it loads the
        // production address, which fails here.
        Assert.Contains("page failed: https://www.service.example", phone.Run(""));

        phone.Save("AccessEnvironment", portal.Url);
        Assert.Contains($"page shown: {portal.Url} (200 OK, text/html", phone.Run(""));
        Assert.EndsWith(UserAgentMarker, agent);
    }

    [Fact]
    public void Setup_saves_mac_and_test_domain_and_reloads_and_cancel_stores_nothing()
    {
        var phone = new Phone();
        // One action per line: open setup, type a MAC into the macaddress box, pick Test, then
        // save.
        var screen = phone.Run("menu setup\ntype macaddress 00:11:22:AA:BB:CC\nclick testRadioButton\nclick savebutton\n");
        // The dialog is printed before the typed changes apply, so it shows the default Production
        // choice.
        Assert.Contains("prodRadioButton (x) Production | testRadioButton ( ) Test", screen);
        Assert.Contains("page failed: https://test.service.example", screen);
        var saved = File.ReadAllText(phone.Prefs);
        Assert.Contains("<string name=\"PrinterMacAddress\">00:11:22:AA:BB:CC</string>", saved);
        Assert.Contains("<string name=\"AccessEnvironment\">https://test.service.example</string>", saved);

        // Choices in this run are cancelled, so the dialog must reopen with the saved values and
        // the file must stay byte for byte the same.
        screen = phone.Run("menu setup\ntype macaddress FF:FF:FF:FF:FF:FF\nclick prodRadioButton\nclick cancelbutton\n");
        // The launch loads the saved Test environment before any action runs.
        Assert.StartsWith("page failed: https://test.service.example", screen);
        Assert.Contains("macaddress [00:11:22:AA:BB:CC] | prodRadioButton ( ) Production | testRadioButton (x) Test", screen);
        Assert.Contains("dialog closed", screen);
        Assert.Equal(saved, File.ReadAllText(phone.Prefs));
    }

    [Fact]
    public void Download_of_a_portal_file_carries_the_session_and_opens_the_saved_file_while_the_app_responds()
    {
        var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 report");
        using var portal = new Portal((request, response) =>
        {
            if (request.Url.AbsolutePath == "/")
            {
                // Only the root page sets the cookie; the app loads it at launch, and the file
                // request must send it back.
                response.AppendHeader("Set-Cookie", "session=42; Path=/");
                Portal.Send(response, "text/html", Encoding.UTF8.GetBytes("<a href=\"/files/7\">report</a>"));
            }
            else if (request.Cookies["session"]?.Value == "42" && request.UserAgent.EndsWith(UserAgentMarker))
            {
                // The delay keeps the download running while the app handles the next action, the
                // setup menu.
                System.Threading.Thread.Sleep(500); // a slow download
                response.AppendHeader("Content-Disposition", "attachment; filename=\"report.pdf\"");
                Portal.Send(response, "application/pdf", pdf);
            }
            else
            {
                response.StatusCode = 403;
            }
        });
        var phone = new Phone();
        phone.Save("AccessEnvironment", portal.Url);
        // A taken name, so the app must save as report-1.pdf instead of overwriting.
        File.WriteAllText(Path.Combine(phone.Downloads, "report.pdf"), "an earlier report");

        var screen = phone.Run($"open {portal.Url}files/7\nmenu setup\n");
        var file = Path.Combine(phone.Downloads, "report-1.pdf");
        Assert.Contains("toast: Downloading File", screen);
        Assert.Contains($"intent: android.intent.action.VIEW {new Uri(file).AbsoluteUri} application/pdf", screen);
        // The dialog printed before the intent shows the menu was answered while the file was
        // still arriving.
        Assert.True(screen.IndexOf("dialog: ") < screen.IndexOf("intent: "));
        Assert.Equal(pdf, File.ReadAllBytes(file));
    }

    [Fact]
    public async Task Responsecontainer_page_is_printed_while_the_app_responds_but_a_pdf_is_downloaded_and_errors_are_toasted()
    {
        const string ticket = "TICKET 7\r\nTotal: 12,50 EUR\r\n";
        string type = "text/plain";
        using var portal = new Portal((request, response) =>
        {
            // Paths ending in GONE0001 answer 404 and in PDF00001 answer as a PDF, so one handler
            // covers printing, downloading and the error toast.
            response.StatusCode = request.Url.AbsolutePath.EndsWith("GONE0001") ? 404 : 200;
            Portal.Send(response, request.Url.AbsolutePath.EndsWith("PDF00001") ? "application/pdf" : type, Encoding.UTF8.GetBytes(ticket));
        });
        // Port 0 lets the system choose a free port; the app receives it as BLUETOOTH_RFCOMM_PORT.
        var printer = new TcpListener(IPAddress.Loopback, 0);
        printer.Start();
        var port = ((IPEndPoint)printer.LocalEndpoint).Port;
        // Accepts one connection and reads until the app closes it.
        var printed = Task.Run(() =>
        {
            using var connection = printer.AcceptTcpClient();
            return new StreamReader(connection.GetStream()).ReadToEnd();
        });
        var phone = new Phone();
        phone.Save("PrinterMacAddress", "00:11:22:AA:BB:CC");
        // A taken name, so the ticket copy must land in AOTGP_ABCD1234-1.txt.
        File.WriteAllText(Path.Combine(phone.Downloads, "AOTGP_ABCD1234.txt"), "an earlier ticket");

        var screen = phone.Run($"open {portal.Url}responsecontainer/ABCD1234\nmenu setup\n", port);
        Assert.Contains("toast: File Printed.", screen);
        Assert.Contains($"page stopped: {portal.Url}responsecontainer/ABCD1234", screen);
        // The dialog before the printed toast shows the app stayed responsive while printing.
        Assert.True(screen.IndexOf("dialog: ") < screen.IndexOf("toast: File Printed."));
        Assert.Equal(ticket, await printed);
        Assert.Equal(ticket, File.ReadAllText(Path.Combine(phone.Downloads, "AOTGP_ABCD1234-1.txt")));

        // A PDF goes to a view intent instead of the printer, and a 404 ends in a toast carrying
        // the error message.
        screen = phone.Run($"open {portal.Url}responsecontainer/PDF00001\nopen {portal.Url}responsecontainer/GONE0001\n", port);
        Assert.Contains("intent: android.intent.action.VIEW", screen);
        Assert.Contains("toast: Response status code does not indicate success: 404 (Not Found).", screen);

        // The next answers have no content type, and with the lowercase MAC saved the app reports
        // the address as invalid.
        type = null;
        phone.Save("PrinterMacAddress", "00:11:22:aa:bb:cc");
        screen = phone.Run($"open {portal.Url}responsecontainer/EFGH5678\n", port);
        Assert.Contains("toast: 00:11:22:aa:bb:cc is not a valid Bluetooth address", screen);
        // No pending connection means the app never tried to print after the first ticket.
        Assert.False(printer.Pending());
        printer.Stop();
    }

    [Fact]
    public void Page_with_an_invalid_certificate_is_cancelled_and_not_shown()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Valid from yesterday to tomorrow, so the dates pass and the untrusted self-signed chain
        // is what fails.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Serves one TLS connection with a fixed page whose body must never be shown.
        Task.Run(() =>
        {
            using var connection = server.AcceptTcpClient();
            using var tls = new SslStream(connection.GetStream());
            tls.AuthenticateAsServer(certificate);
            tls.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: 6\r\n\r\nsecret"));
        });
        var url = $"https://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/";

        var screen = new Phone().Run($"open {url}\n");
        Assert.Contains($"page not shown: {url}: certificate error (RemoteCertificateChainErrors), load cancelled", screen);
        Assert.DoesNotContain("page shown: " + url, screen);
        server.Stop();
    }
}
