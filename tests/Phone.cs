using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>
/// A phone of its own for each test: the start (example) run as a user runs it, with the stand-in's
/// data and storage folders under a new temporary folder.
/// </summary>
public sealed class Phone
{
    public string Data { get; } = Directory.CreateTempSubdirectory("phone").FullName;

    public string Prefs => Path.Combine(Data, "data", "shared_prefs", "VELLANIA_PREF.xml");

    public string Downloads => Directory.CreateDirectory(Path.Combine(Data, "sdcard", "Download")).FullName;

    public void Save(string key, string value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Prefs));
        File.WriteAllText(Prefs, $"<map><string name=\"{key}\">{value}</string></map>");
    }

    /// <summary>Launches the app, types the actions, and returns what the screen showed.</summary>
    public string Run(string actions, int? printerPort = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["ANDROID_DATA"] = Path.Combine(Data, "data");
        start.Environment["EXTERNAL_STORAGE"] = Path.Combine(Data, "sdcard");
        start.Environment["BLUETOOTH_RFCOMM_PORT"] = printerPort?.ToString();
        using var process = Process.Start(start);
        process.StandardInput.Write(actions);
        process.StandardInput.Close();
        var screen = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return screen;
    }
}

/// <summary>A portal on 127.0.0.1 that answers each request with the given handler.</summary>
public sealed class Portal : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();

    public Portal(Action<HttpListenerRequest, HttpListenerResponse> answer)
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                answer(context.Request, context.Response);
                context.Response.Close();
            }
        });
    }

    public string Url { get; }

    public static void Send(HttpListenerResponse response, string type, byte[] body)
    {
        response.ContentType = type;
        response.OutputStream.Write(body);
    }

    public void Dispose() => _listener.Close();
}
