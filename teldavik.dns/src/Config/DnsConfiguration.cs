/*
 * The machine's own DNS configuration, saved before SydaDor sets filtering servers: each network
 * service with its DNS servers (an empty list where none were set). It travels inside config.dat's
 * data object under "dns_backup".
 */
using System.Collections.Generic;
using System.Json;

namespace teldavik.dns.Config
{
    public class DnsConfiguration
    {
        /// <summary>
        /// Network service name -> its DNS servers.
        /// </summary>
        public Dictionary<string, List<string>> config = new Dictionary<string, List<string>>();

        /// <summary>
        /// Reads the backup from config.dat's data object; none there leaves it empty.
        /// </summary>
        public void loadFromJson(JsonObject data)
        {
            config = new Dictionary<string, List<string>>();
            if (data.ContainsKey("dns_backup"))
            {
                foreach (KeyValuePair<string, JsonValue> service in (JsonObject)data["dns_backup"])
                {
                    List<string> servers = new List<string>();
                    foreach (JsonValue server in (JsonArray)service.Value)
                    {
                        servers.Add(server.ToString().Trim('"'));
                    }
                    config[service.Key] = servers;
                }
            }
        }

        /// <summary>
        /// Adds the backup to config.dat's data object.
        /// </summary>
        public void saveToJson(JsonObject data)
        {
            JsonObject backup = new JsonObject();
            foreach (KeyValuePair<string, List<string>> service in config)
            {
                JsonArray servers = new JsonArray();
                foreach (string server in service.Value)
                {
                    servers.Add(server);
                }
                backup.Add(service.Key, servers);
            }
            data.Add("dns_backup", backup);
        }
    }
}
