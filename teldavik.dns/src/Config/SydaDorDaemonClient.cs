/*
 * The menu app's side of the background service: sends a DNS change to SydaDorDaemonServer on the
 * loopback address, one line "<service>\t<servers separated by blanks>", and reads its answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace teldavik.dns.Config
{
    public class SydaDorDaemonClient
    {
        protected static SydaDorDaemonClient s_daemonClient = null;

        public static SydaDorDaemonClient getInstance()
        {
            if (s_daemonClient == null)
            {
                s_daemonClient = new SydaDorDaemonClient();
            }
            return s_daemonClient;
        }

        /// <summary>
        /// Asks the service to set the servers; false, with the reason on the console, when it
        /// can't be reached or refuses.
        /// </summary>
        public bool setDnsServers(string service, List<string> servers)
        {
            try
            {
                using (TcpClient client = new TcpClient(SydaDorDaemonServer.Address, SydaDorDaemonServer.Port))
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    writer.WriteLine(service + "\t" + string.Join(" ", servers));
                    writer.Flush();
                    string answer = reader.ReadLine();
                    if (answer == "ok")
                    {
                        return true;
                    }
                    Console.WriteLine("SydaDor service refused the DNS change of " + service + ": " + answer);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SydaDor service not reached, DNS of " + service + " unchanged: " + e.Message);
            }
            return false;
        }
    }
}
