/*
 * The DnsConfigManager of macOS: reads and sets the DNS servers of the network services with the
 * system tool networksetup (found on the PATH). The menu app (RunMode.StatusMenu) may not change
 * the system itself: its changes are sent through SydaDorDaemonClient to the background service,
 * whose manager (RunMode.Daemon) applies them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace teldavik.dns.Config
{
    public class DnsConfigManagerMacOSX : DnsConfigManager
    {
        /// <summary>
        /// One manager per run mode, made by the first getInstance call for that mode.
        /// </summary>
        protected static Dictionary<RunMode, DnsConfigManagerMacOSX> s_instances = new Dictionary<RunMode, DnsConfigManagerMacOSX>();

        protected DnsConfigManagerMacOSX(RunMode runMode) : base(runMode)
        {
        }

        public static DnsConfigManagerMacOSX getInstance(RunMode runMode)
        {
            lock (s_instances)
            {
                if (!s_instances.ContainsKey(runMode))
                {
                    s_instances[runMode] = new DnsConfigManagerMacOSX(runMode);
                }
                return s_instances[runMode];
            }
        }

        /// <summary>
        /// Runs networksetup with the arguments and returns the lines it printed.
        /// </summary>
        protected List<string> networksetup(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("networksetup", string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
            }
        }

        /// <summary>
        /// The services of -listallnetworkservices, whose first line is a note.
        /// </summary>
        public override List<string> listServices()
        {
            return networksetup("-listallnetworkservices").Skip(1).ToList();
        }

        public override List<string> getDnsServers(string service)
        {
            List<string> lines = networksetup("-getdnsservers", service);
            if (lines.Count == 1 && lines[0].StartsWith("There aren't any DNS Servers set on"))
            {
                return new List<string>();
            }
            return lines;
        }

        /// <summary>
        /// In the menu app the change goes to the background service; there it is applied with
        /// -setdnsservers (Empty for no servers).
        /// </summary>
        public override void setDnsServers(string service, List<string> servers)
        {
            if (_runMode == RunMode.StatusMenu)
            {
                SydaDorDaemonClient.getInstance().setDnsServers(service, servers);
                return;
            }
            List<string> args = new List<string> { "-setdnsservers", service };
            args.AddRange(servers.Count > 0 ? servers : new List<string> { "Empty" });
            networksetup(args.ToArray());
        }
    }
}
