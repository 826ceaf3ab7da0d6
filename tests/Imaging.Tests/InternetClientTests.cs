using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using App.Rendering;
using TorreZo;
using Xunit;

namespace Imaging.Tests
{
    // An HTTP server (Python's http.server) and an FTP server (pyftpdlib) on 127.0.0.1, serving a picture made here.
    public sealed class LocalServers : IDisposable
    {
        /// <summary>
        /// Each fixture gets its own folder under the temp path, so runs in parallel or left over
        /// from earlier never share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "inet-" + Guid.NewGuid().ToString("N"));
        public string WebDir => Path.Combine(Root, "www");
        public string FtpDir => Path.Combine(Root, "ftp");
        public readonly byte[] Picture;
        /// <summary>
        /// Both ports are taken from the OS before any server starts, and each server binds its
        /// port itself in Start.
        /// </summary>
        public readonly int HttpPort = FreePort(), FtpPort = FreePort();
        private readonly List<Process> servers = new List<Process>();

        public LocalServers()
        {
            Directory.CreateDirectory(WebDir);
            Directory.CreateDirectory(FtpDir);
            using (var bitmap = new Bitmap(160, 120))
            using (var stream = new MemoryStream())
            {
                // The fixed seed gives the same bytes every run. The random red channel barely
                // compresses, so the PNG is well over 4096 bytes and the HTTP download spans
                // several packets.
                var random = new Random(5);
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), x * 255 / 160, y * 2));
                bitmap.Save(stream, ImageFormat.Png);
                Picture = stream.ToArray();
            }
            File.WriteAllBytes(Path.Combine(WebDir, "pic.png"), Picture);
            File.WriteAllBytes(Path.Combine(FtpDir, "pic.png"), Picture);

            Start($"-m http.server {HttpPort} --bind 127.0.0.1 --directory \"{WebDir}\"", HttpPort);
            // With -c, sys.argv[1] is the port and sys.argv[2] the folder. The 'w' in the
            // permissions lets the upload test store a file.
            Start("-c \"import sys; from pyftpdlib import authorizers, handlers, servers; a = authorizers.DummyAuthorizer(); " +
                  "a.add_user('user', 'secret', sys.argv[2], perm='elradfmw'); handlers.FTPHandler.authorizer = a; " +
                  $"servers.FTPServer(('127.0.0.1', int(sys.argv[1])), handlers.FTPHandler).serve_forever()\" {FtpPort} \"{FtpDir}\"", FtpPort);
        }

        public static int FreePort()
        {
            // Port 0 asks the OS for any free loopback port, which is read back and released at
            // once.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Start(string arguments, int port)
        {
            // Debian's python3 carries pyftpdlib; a python3 earlier on PATH may not.
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            servers.Add(Process.Start(new ProcessStartInfo(python, arguments)
            {
                UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true
            }));
            // Polls up to 100 times at 100 ms, about ten seconds, until the server accepts a
            // connection.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("server on port " + port + " did not start: " + servers[servers.Count - 1].StandardError.ReadToEnd());
        }

        public void Dispose()
        {
            foreach (var server in servers)
            {
                // Kill throws InvalidOperationException when the process has already exited;
                // cleanup goes on for the rest.
                try { server.Kill(); server.WaitForExit(5000); } catch (InvalidOperationException) { }
            }
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    // InternetClient and WinInetApi called as GdViewer.DisplayFromHTTP/DisplayFromFTP and
    // TorreZoImaging.CreateTorreZoImageFromHTTP/FromFTP call them.
    public class InternetClientTests : IClassFixture<LocalServers>
    {
        private readonly LocalServers servers;

        public InternetClientTests(LocalServers servers)
        {
            this.servers = servers;
        }

        /// <summary>
        /// Returns -1 when the request can't be opened and SendRequest's result otherwise, so a
        /// failed send (0) is told apart from a failed open.
        /// </summary>
        private static int OpenAndSend(InternetClient client, string path, int port)
        {
            string verb = "GET", host = "127.0.0.1", accept = "*/*", headers = null, body = null;
            Assert.NotEqual(0, client.SessionHandle);
            if (client.OpenRequest(ref verb, ref host, ref path, (WinInetApi.INETPORT)port, WinInetApi.INETSERVICE.INTERNET_SERVICE_HTTP, ref accept) == 0)
                return -1;
            return client.SendRequest(ref headers, ref body);
        }

        private static int ContentLength(InternetClient client)
        {
            string text = null;
            int length = 0;
            // HTTP_QUERY_FLAG_NUMBER makes the header come back as an integer in length rather
            // than as text.
            Assert.NotEqual(0, client.QueryInfo(WinInetApi.HTTPQUERY.HTTP_QUERY_CONTENT_LENGTH | WinInetApi.HTTPQUERY.HTTP_QUERY_FLAG_NUMBER, ref text, ref length));
            return length;
        }

        [Fact]
        public void HttpDownloadGivesTheFileWithProgress()
        {
            // ConnectionFlags sets the packet size here. A 20000-byte file gives (20000 + 4095) /
            // 4096 = 5 packets, the first reporting 4096 * 100 / 20000 = 20 percent with 15904
            // left.
            var client = new InternetClient { ConnectionFlags = 4096 };
            var progress = new List<int[]>();
            client.PacketReceived += (ref int percent, ref int left, ref int total) => progress.Add(new[] { percent, left, total });

            Assert.NotEqual(0, OpenAndSend(client, "/pic.png", servers.HttpPort));
            int length = ContentLength(client);
            Assert.Equal(servers.Picture.Length, length);
            // A one-byte buffer is enough to start: ReadData hands back, through ref, a buffer
            // holding the whole file.
            var bytes = new byte[1];
            Assert.True(client.ReadData(ref bytes, length));

            Assert.Equal(servers.Picture, bytes);
            Assert.Equal((length + 4095) / 4096, progress.Count);
            Assert.Equal(new[] { 4096 * 100 / length, length - 4096, length }, progress[0]);
            Assert.Equal(new[] { 100, 0, length }, progress[progress.Count - 1]);
        }

        [Fact]
        public void HttpFailuresAreReportedAtTheirStep()
        {
            // A missing file: the send step fails (InternetHttpSendRequestError), not the image decoding.
            Assert.Equal(0, OpenAndSend(new InternetClient(), "/missing.png", servers.HttpPort));

            // Nothing listening: the connect handle exists (HTTP connects on send), the send fails.
            var refused = new InternetClient();
            Assert.Equal(0, OpenAndSend(refused, "/pic.png", LocalServers.FreePort()));
            // Read right after the failing call, before any other native call can overwrite the
            // last error.
            Assert.Equal(WinInetApi.InternetError12029, Marshal.GetLastWin32Error());
            Assert.NotEqual(0, refused.ConnectHandle);

            // DisplayFromHTTPStop during the transfer: the read stops (InternetHttpTransferError).
            var stopped = new InternetClient { ConnectionFlags = 1024 };
            int packets = 0;
            stopped.PacketReceived += (ref int percent, ref int left, ref int total) => { packets++; stopped.AbortTransfer = true; };
            Assert.NotEqual(0, OpenAndSend(stopped, "/pic.png", servers.HttpPort));
            var bytes = new byte[1];
            Assert.False(stopped.ReadData(ref bytes, ContentLength(stopped)));
            Assert.Equal(1, packets);
        }

        [Fact]
        public void FtpDownloadGivesTheFile()
        {
            var client = new InternetClient { PassiveMode = true };
            int connection = client.FtpConnect("127.0.0.1", (WinInetApi.INETPORT)servers.FtpPort, "user", "secret");
            Assert.NotEqual(0, connection);
            string remote = "pic.png", local = Path.Combine(servers.Root, "got.png");
            // false lets an existing local file be overwritten.
            Assert.True(WinInetApi.FtpGetFileA(connection, ref remote, ref local, false, 0, 0, 0));
            WinInetApi.InternetCloseHandle(connection);
            Assert.Equal(servers.Picture, File.ReadAllBytes(local));
        }

        [Fact]
        public void FtpUploadLandsOnTheServer()
        {
            var client = new InternetClient { PassiveMode = true };
            int connection = client.FtpConnect("127.0.0.1", (WinInetApi.INETPORT)servers.FtpPort, "user", "secret");
            string local = Path.Combine(servers.Root, "up.png"), remote = "uploaded.png";
            File.WriteAllBytes(local, servers.Picture);
            Assert.True(WinInetApi.FtpPutFileA(connection, ref local, ref remote, 0, 0));
            WinInetApi.InternetCloseHandle(connection);
            Assert.Equal(servers.Picture, File.ReadAllBytes(Path.Combine(servers.FtpDir, "uploaded.png")));
        }

        [Fact]
        public void FtpFailuresAreReportedAtTheirStep()
        {
            // Nothing listening: no connection (InternetConnectError).
            Assert.Equal(0, new InternetClient().FtpConnect("127.0.0.1", (WinInetApi.INETPORT)LocalServers.FreePort(), "user", "secret"));
            Assert.Equal(WinInetApi.InternetError12029, Marshal.GetLastWin32Error());

            // A missing remote file: the get fails (InternetFtpGetFileError) and leaves no local file.
            int connection = new InternetClient().FtpConnect("127.0.0.1", (WinInetApi.INETPORT)servers.FtpPort, "user", "secret");
            string remote = "missing.png", local = Path.Combine(servers.Root, "missing.png");
            Assert.False(WinInetApi.FtpGetFileA(connection, ref remote, ref local, false, 0, 0, 0));
            Assert.False(File.Exists(local));
            WinInetApi.InternetCloseHandle(connection);
        }
    }
}
