// Stands in for Android's Android.Bluetooth: the printer's RFCOMM socket is a TCP connection to
// 127.0.0.1 on $BLUETOOTH_RFCOMM_PORT.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.OS;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
            {
                throw new ArgumentException((address ?? "null") + " is not a valid Bluetooth address");
            }
            return new BluetoothDevice();
        }
    }

    public class BluetoothDevice
    {
        /// <summary>The serial-port service, which a printer offers.</summary>
        public ParcelUuid[] GetUuids() => new[] { new ParcelUuid(new UUID("00001101-0000-1000-8000-00805F9B34FB")) };

        /// <summary>
        /// The UUID is ignored here. Android uses it to look up the RFCOMM channel through SDP.
        /// </summary>
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket();
    }

    public class BluetoothSocket
    {
        private readonly TcpClient _client = new TcpClient();

        public Stream OutputStream => _client.GetStream();
        public Stream InputStream => _client.GetStream();

        public void Connect()
        {
            var port = System.Environment.GetEnvironmentVariable("BLUETOOTH_RFCOMM_PORT");
            try
            {
                _client.Connect("127.0.0.1", int.Parse(port ?? throw new IOException("BLUETOOTH_RFCOMM_PORT is not set")));
            }
            catch (SocketException e)
            {
                throw new IOException("read failed, no printer answers: " + e.Message, e);
            }
        }

        public void Close() => _client.Close();
    }
}
