using System;
using System.Runtime.InteropServices;
using App.Rendering;

namespace TorreZo
{
    /// <summary>
    /// The stateful client over the WinInet calls of WinInetApi, used by GdViewer and TorreZoImaging
    /// for HTTP and FTP: one internet session per instance, then one connection and one HTTP request.
    /// The body is read in parts of ConnectionFlags bytes, and PacketReceived reports the percentage
    /// read, the bytes left and the total after each part (GdViewer's DataReceived). The handles are closed when the client is collected; the caller of
    /// FtpConnect closes the FTP connection itself.
    /// </summary>
    internal sealed class InternetClient
    {
        private const int OpenTypeDirect = 1;
        private const int FlagPassive = WinInetApi.FlagBit27;
        private const int FlagReload = WinInetApi.SignBitFlag;
        private const int AddRequestHeaderFlag = WinInetApi.FlagBit29;

        public delegate void PacketReceievedEventHandler(ref int percent, ref int sizeLeft, ref int totalLength);

        public event PacketReceievedEventHandler PacketReceived;

        public int SessionHandle { get; private set; }
        public int ConnectHandle { get; private set; }
        public int RequestHandle { get; private set; }

        /// <summary>
        /// The size of each part read by ReadData (GdViewer's HTTP transfer buffer size).
        /// </summary>
        public int ConnectionFlags { get; set; } = 4096;

        /// <summary>
        /// FTP connections made by FtpConnect use passive mode when set.
        /// </summary>
        public bool PassiveMode { get; set; }

        /// <summary>
        /// Set while a transfer runs to make ReadData stop and fail before its next part.
        /// </summary>
        public bool AbortTransfer { get; set; }

        public InternetClient()
        {
            string agent = "TorreZo", proxy = "", bypass = "";
            SessionHandle = WinInetApi.InternetOpenA(ref agent, OpenTypeDirect, ref proxy, ref bypass, 0);
        }

        ~InternetClient()
        {
            foreach (int handle in new[] { RequestHandle, ConnectHandle, SessionHandle })
            {
                if (handle != 0)
                {
                    WinInetApi.InternetCloseHandle(handle);
                }
            }
        }

        /// <summary>
        /// Connects to the host and opens the request; returns the request handle, 0 on failure
        /// (ConnectHandle tells whether the connection was made).
        /// </summary>
        public int OpenRequest(ref string verb, ref string host, ref string path, WinInetApi.INETPORT port, WinInetApi.INETSERVICE service, ref string accept)
        {
            string user = "", password = "", version = "HTTP/1.1", referrer = "";
            int acceptTypes = 0;
            ConnectHandle = WinInetApi.InternetConnectA(SessionHandle, ref host, (short)port, ref user, ref password, (int)service, 0, 0);
            if (ConnectHandle == 0)
            {
                return 0;
            }
            RequestHandle = WinInetApi.HttpOpenRequestA(ConnectHandle, ref verb, ref path, ref version, ref referrer, ref acceptTypes, FlagReload, 0);
            if (RequestHandle != 0 && !string.IsNullOrEmpty(accept))
            {
                string header = "Accept: " + accept;
                WinInetApi.HttpAddRequestHeadersA(RequestHandle, ref header, -1, AddRequestHeaderFlag);
            }
            return RequestHandle;
        }

        /// <summary>
        /// Sends the request with the extra headers and body given (null for none). Returns 0 when
        /// it could not be sent or the server answered with other than a 2xx status.
        /// </summary>
        public int SendRequest(ref string headers, ref string optional)
        {
            string headerText = headers ?? "", body = optional ?? "";
            if (WinInetApi.HttpSendRequestA(RequestHandle, ref headerText, headerText.Length, ref body, body.Length) == 0)
            {
                return 0;
            }
            string text = null;
            int status = 0;
            if (QueryInfo(WinInetApi.HTTPQUERY.HTTP_QUERY_STATUS_CODE, ref text, ref status) == 0)
            {
                return 0;
            }
            return status >= 200 && status < 300 ? 1 : 0;
        }

        /// <summary>
        /// Queries a numeric answer (the declaration's buffer is one int) into value, and its text
        /// into buffer. Returns 0 when the server did not send it.
        /// </summary>
        public int QueryInfo(WinInetApi.HTTPQUERY query, ref string buffer, ref int value)
        {
            int number = 0, length = 4, index = 0;
            if (WinInetApi.HttpQueryInfoA(RequestHandle, (int)(query | WinInetApi.HTTPQUERY.HTTP_QUERY_FLAG_NUMBER), ref number, ref length, ref index) == 0)
            {
                return 0;
            }
            value = number;
            buffer = number.ToString();
            return 1;
        }

        /// <summary>
        /// Reads exactly length bytes of the response body into data, raising PacketReceived after
        /// each part. False when the body ends early, a read fails or AbortTransfer is set.
        /// </summary>
        public bool ReadData(ref byte[] data, int length)
        {
            data = new byte[length];
            int partSize = ConnectionFlags > 0 ? ConnectionFlags : 4096;
            IntPtr part = Marshal.AllocHGlobal(partSize);
            try
            {
                int total = 0;
                while (total < length && !AbortTransfer)
                {
                    int read = 0;
                    if (WinInetApi.InternetReadFile(RequestHandle, part, Math.Min(partSize, length - total), ref read) == 0 || read == 0)
                    {
                        break;
                    }
                    Marshal.Copy(part, data, total, read);
                    total += read;
                    int percent = (int)(total * 100L / length), sizeLeft = length - total, totalLength = length;
                    PacketReceived?.Invoke(ref percent, ref sizeLeft, ref totalLength);
                }
                return total == length;
            }
            finally
            {
                Marshal.FreeHGlobal(part);
            }
        }

        /// <summary>
        /// Connects and logs in to an FTP server, in passive mode if PassiveMode is set. Returns the
        /// connection handle for the WinInetApi.Ftp* calls, 0 on failure.
        /// </summary>
        public int FtpConnect(string host, WinInetApi.INETPORT port, string login, string password)
        {
            host = host ?? "";
            login = login ?? "";
            password = password ?? "";
            ConnectHandle = WinInetApi.InternetConnectA(SessionHandle, ref host, (short)port, ref login, ref password, (int)WinInetApi.INETSERVICE.INTERNET_SERVICE_FTP, PassiveMode ? FlagPassive : 0, 0);
            return ConnectHandle;
        }
    }
}
