// Stands in for Android's Android.OS and Android.Net: bundles, public storage folders and URIs.
using System.IO;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var storage = System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? Path.Combine(Path.GetTempPath(), "android", "sdcard");
            return new Java.IO.File(Path.Combine(storage, type));
        }
    }

    public class ParcelUuid
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string _uri;

        private Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => _uri;
    }
}

namespace Android.Net.Http
{
    public class SslError
    {
    }
}
