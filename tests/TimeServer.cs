/*
 * Serves one fixed HTTP reply per connection on a loopback port the system picks. Each reply
 * carries a Date header read from the public date field when that reply is built, so a test sets
 * the clock a client sees. The constructor starts the accept loop as a background task, and
 * Dispose stops the listener, which ends it. DeadUrl gives a loopback address whose port was just
 * freed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>A small HTTP server on 127.0.0.1 whose answers carry the Date header the test sets.</summary>
    public sealed class TimeServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; url reads it back.
        /// </summary>
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        public DateTime date = DateTime.UtcNow;

        public TimeServer()
        {
            m_listener.Start();
            Task.Run(Serve);
        }

        public string url { get { return "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + "/"; } }

        /// <summary>An address on this machine where nothing listens.</summary>
        public static string DeadUrl()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        async Task Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = await m_listener.AcceptTcpClientAsync())
                    using (NetworkStream stream = client.GetStream())
                    {
                        byte[] buffer = new byte[4096];
                        // The request is read once and ignored; every request gets the same
                        // answer.
                        await stream.ReadAsync(buffer, 0, buffer.Length);
                        // The "r" format is the RFC 1123 date form that HTTP uses.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + date.ToString("r") + "\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                        await stream.WriteAsync(reply, 0, reply.Length);
                    }
                }
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
        }

        public void Dispose() { m_listener.Stop(); }
    }
}
