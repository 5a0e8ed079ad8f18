/*
 * What SydaDor does with the machine's DNS configuration, whatever the system: list the network
 * services with their servers, set the filtering servers of an age group, and put back the
 * configuration saved before. The system-specific reads and writes are left to a subclass.
 */
using System.Collections.Generic;
using System.Linq;
using teldavik.dns.Profile;

namespace teldavik.dns.Config
{
    public abstract class DnsConfigManager
    {
        /// <summary>
        /// StatusMenu: the menu app, which has its changes applied by the background service;
        /// Daemon: the background service, which applies them itself.
        /// </summary>
        public enum RunMode
        {
            StatusMenu,
            Daemon
        }

        protected RunMode _runMode;

        protected DnsConfigManager(RunMode runMode)
        {
            _runMode = runMode;
        }

        public RunMode runMode
        {
            get { return _runMode; }
        }

        /// <summary>
        /// The names of the network services.
        /// </summary>
        public abstract List<string> listServices();

        /// <summary>
        /// The DNS servers set on a service, empty when none are.
        /// </summary>
        public abstract List<string> getDnsServers(string service);

        /// <summary>
        /// Sets the DNS servers of a service; an empty list clears them.
        /// </summary>
        public abstract void setDnsServers(string service, List<string> servers);

        /// <summary>
        /// Each network service, with its current DNS servers when withDnsServers is true and an
        /// empty list otherwise.
        /// </summary>
        public Dictionary<string, List<string>> listAllInterfaces(bool withDnsServers)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            foreach (string service in listServices())
            {
                result[service] = withDnsServers ? getDnsServers(service) : new List<string>();
            }
            return result;
        }

        /// <summary>
        /// Sets the filtering servers of the age group (from dnsconfig.json in folder) on the given
        /// services, or on all of them; a service that already has them is left alone.
        /// </summary>
        public void setDnsForAge(Profile.Profile.AgeDefinition age, string folder, List<string> services = null)
        {
            List<string> servers = SydaDorConfiguration.getInstance(folder).getDnsNameservers(age.ToString());
            foreach (string service in services ?? listServices())
            {
                if (!getDnsServers(service).SequenceEqual(servers))
                {
                    setDnsServers(service, servers);
                }
            }
        }

        /// <summary>
        /// Puts each service back to the servers ProfileManager saved before filtering, none where
        /// nothing was saved. A service that already has them is set again only when force is true.
        /// </summary>
        public void restoreDefaultConfiguration(bool force)
        {
            Dictionary<string, List<string>> backup = ProfileManager.getInstance().BackupConfiguration.config;
            foreach (string service in listServices())
            {
                List<string> saved = backup.ContainsKey(service) ? backup[service] : new List<string>();
                if (force || !getDnsServers(service).SequenceEqual(saved))
                {
                    setDnsServers(service, saved);
                }
            }
        }
    }
}
