/*
 * The background service (SydaDor -s): listens on the loopback address for the DNS changes the
 * menu app sends through SydaDorDaemonClient and applies each with the manager of RunMode.Daemon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace teldavik.dns.Config
{
    public class SydaDorDaemonServer
    {
        public const string Address = "127.0.0.1";
        public const int Port = 50153;

        protected static SydaDorDaemonServer s_daemonServer = null;
        protected TcpListener _listener = null;

        public static SydaDorDaemonServer getInstance()
        {
            if (s_daemonServer == null)
            {
                s_daemonServer = new SydaDorDaemonServer();
            }
            return s_daemonServer;
        }

        /// <summary>
        /// Starts listening and serves the requests on a background thread; returns at once.
        /// </summary>
        public void run()
        {
            if (_listener != null)
            {
                return;
            }
            _listener = new TcpListener(IPAddress.Parse(Address), Port);
            // a service started again right after a stop may bind while old connections wait
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            Thread thread = new Thread(serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void stop()
        {
            _listener?.Stop();
            _listener = null;
        }

        protected void serve()
        {
            TcpListener listener = _listener;
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()))
                    {
                        writer.WriteLine(apply(reader.ReadLine()));
                        writer.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SydaDor service stopped: " + e.Message);
            }
        }

        /// <summary>
        /// Applies one request line and returns the answer, "ok" or the error.
        /// </summary>
        protected string apply(string request)
        {
            try
            {
                string[] parts = request.Split('\t');
                List<string> servers = parts[1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.Daemon).setDnsServers(parts[0], servers);
                return "ok";
            }
            catch (Exception e)
            {
                return "error " + e.Message;
            }
        }
    }
}
