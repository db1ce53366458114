// Stands in for Android's Java.Lang, Java.Util and Java.IO: files, UUIDs and writers and readers over streams.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Util
{
    public class UUID
    {
        private readonly System.Guid _uuid;

        public UUID(string uuid)
        {
            _uuid = System.Guid.Parse(uuid);
        }
    }
}

namespace Java.IO
{
    public class File
    {
        private readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public string AbsolutePath => Path.GetFullPath(_path);

        /// <summary>
        /// Changes nothing on disk and reports true, unlike Java.
        /// </summary>
        public bool SetReadable(bool readable) => true;
    }

    public class Writer
    {
        internal TextWriter Inner;

        public void Write(string text) => Inner.Write(text);
        public void Flush() => Inner.Flush();
        public void Close() => Inner.Dispose();
    }

    public class OutputStreamWriter : Writer
    {
        public OutputStreamWriter(Stream stream)
        {
            Inner = new StreamWriter(stream, new UTF8Encoding(false));
        }
    }

    public class BufferedWriter : Writer
    {
        public BufferedWriter(Writer writer)
        {
            Inner = writer.Inner;
        }
    }

    public class Reader
    {
        internal Stream Inner;

        public bool Ready() => Inner is NetworkStream network && network.DataAvailable;

        public long Skip(long count)
        {
            long skipped = 0;
            // Stops as soon as no bytes are waiting, and counts bytes. Java's Reader.skip counts
            // characters and blocks until some arrive.
            while (skipped < count && Ready())
            {
                Inner.ReadByte();
                skipped++;
            }
            return skipped;
        }

        public void Close() => Inner.Dispose();
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream)
        {
            Inner = stream;
        }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader reader)
        {
            Inner = reader.Inner;
        }
    }
}
