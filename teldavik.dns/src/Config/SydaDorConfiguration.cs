/*
 * Holds one shared set of filtering name servers per age group, read from JSON whose "data" array
 * gives an age and pri4/sec4/pri6/sec6 addresses. The constructor first detects which address
 * families the host has, then loads the file, keeping only the servers that suit that mode.
 * Changing DnsConfigMode reloads the file so the lists follow the new mode. Every address read
 * also goes into a flat list used to recognise filter servers left behind in a setting, whatever
 * the mode.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using teldavik.dns.Profile;

namespace teldavik.dns.Config
{
    public class SydaDorConfiguration
    {
        public enum TDnsConfigMode { ipv4_only = 0, ipv6_only = 1, ipv4_6_combi = 2 };
        /// <summary>
        /// Created by the first getInstance call and reused by every later one.
        /// </summary>
        protected static SydaDorConfiguration s_sydaDorConfiguration;
        /// <summary>
        /// Rebuilt on every loadFromFile, so it always reflects the current mode.
        /// </summary>
        protected Dictionary<Profile.Profile.AgeDefinition, List<String>> _configs;
        protected String _defaultFolder;
        /// <summary>
        /// Holds all families regardless of mode and is never cleared, so reloads append
        /// duplicates, which don't change lookup results.
        /// </summary>
        protected List<String> _fullNsList; // for detection

        protected TDnsConfigMode _dnsConfigMode;

        /// <summary>
        /// The mode must be set before loading because AddDnsConfig filters by it, and _configs
        /// must exist because loadFromFile clears it.
        /// </summary>
        protected SydaDorConfiguration(String defaultFolder = "")
        {
            _fullNsList = new List<string>();
            _defaultFolder = defaultFolder;
            _dnsConfigMode = AutoDetectIPs();
            _configs = new Dictionary<teldavik.dns.Profile.Profile.AgeDefinition, List<string>>();
            loadFromFile("__default__");
        }

        /// <summary>
        /// defaultFolder only matters on the first call; later arguments are ignored.
        /// </summary>
        public static SydaDorConfiguration getInstance(String defaultFolder)
        {
            if (s_sydaDorConfiguration == null)
            {
                s_sydaDorConfiguration = new SydaDorConfiguration(defaultFolder);
            }

            return s_sydaDorConfiguration;
        }

        /// <summary>
        /// A lookup failure or a host with no addresses falls back to ipv4_only. For example, a
        /// host with one IPv4 and one link-local IPv6 address yields ipv4_6_combi.
        /// </summary>
        public TDnsConfigMode AutoDetectIPs()
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());

                bool hasIPv4 = false;
                bool hasIPv6 = false;

                foreach (IPAddress address in addresses)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        if (!hasIPv4) hasIPv4 = true;
                    }

                    if (address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        if (!hasIPv6) hasIPv6 = true;
                    }
                }

                if (hasIPv4 && hasIPv6)
                {
                    return TDnsConfigMode.ipv4_6_combi;
                }
                else if (hasIPv4)
                {
                    return TDnsConfigMode.ipv4_only;
                }
                else if(hasIPv6)
                {
                    return TDnsConfigMode.ipv6_only;
                }
                else
                {
                    return TDnsConfigMode.ipv4_only;
                }
            }
            catch (Exception)
            {
                return TDnsConfigMode.ipv4_only;
            }
        }

        public TDnsConfigMode DnsConfigMode
        {
            get { return _dnsConfigMode; }
            // Reloads the default file so the per-age lists match the new mode.
            set { _dnsConfigMode = value; loadFromFile("__default__"); }
        }

        /// <summary>
        /// Returns the raw JSON text. On Mac or Unix the default path is _defaultFolder plus
        /// "dnsconfig.json", so the folder must end with a separator. Elsewhere the embedded
        /// resource is read and the filename argument is ignored.
        /// </summary>
        public String loadFromFile(String filename = "__default__")
        {
            _configs.Clear(); // we have to clear it, cause we could re-run

            String content = "";
            if (Environment.OSVersion.Platform == PlatformID.MacOSX || Environment.OSVersion.Platform == PlatformID.Unix)
            {
                if (filename == "__default__")
                {
                    filename = _defaultFolder + "dnsconfig.json";
                }
                content = File.ReadAllText(filename);
            }
            else
            {
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_defaultFolder + ".dnsconfig.json"))
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        content = sr.ReadToEnd(); //returns file contents as a string
                    }
                }
            }

            // A missing "data", "dns" or address key throws. ToString on a JSON string keeps its
            // quotes, hence the Trim('"').
            foreach (System.Json.JsonObject entry in (System.Json.JsonArray)System.Json.JsonValue.Parse(content)["data"])
            {
                var ageVal = ((string)(entry["age"]));

                System.Json.JsonObject dnsElement = ((System.Json.JsonObject)entry["dns"]);
                this.AddDnsConfig(entry["age"].ToString().Trim('"'), this._dnsConfigMode, dnsElement["pri4"].ToString().Trim('"'), dnsElement["sec4"].ToString().Trim('"'), dnsElement["pri6"].ToString().Trim('"'), dnsElement["sec6"].ToString().Trim('"'));
            }

            return content;
        }

        /// <summary>
        /// Blank entries are skipped, so a blank server setting never counts as a leftover.
        /// </summary>
        private void AddNsToFullList(String ip)
        {
            if (ip.Trim() != "")
            {
                _fullNsList.Add(ip);
            }
        }

        /// <summary>
        /// In ipv4_6_combi mode the list is [pri4, sec4, pri6], and in ipv6_only it is [pri6,
        /// sec6]. An unrecognised age maps to FromYear0. A repeated age makes Dictionary.Add throw,
        /// ending the load partway through.
        /// </summary>
        protected void AddDnsConfig(String age, TDnsConfigMode dnsConfigMode, String ipv4_p, String ipv4_s, String ipv6_p, String ipv6_s)
        {
            AddNsToFullList(ipv4_p);
            AddNsToFullList(ipv4_s);
            AddNsToFullList(ipv6_p);
            AddNsToFullList(ipv6_s);

            Profile.Profile.AgeDefinition ageDef = Profile.Profile.AgeDefinition.FromYear0;

            if (age == "0") ageDef = Profile.Profile.AgeDefinition.FromYear0;
            else if (age == "6") ageDef = Profile.Profile.AgeDefinition.FromYear6;
            else if (age == "12") ageDef = Profile.Profile.AgeDefinition.FromYear12;
            else if (age == "16") ageDef = Profile.Profile.AgeDefinition.FromYear16;

            List<String> list = new List<string>();

            if (dnsConfigMode == TDnsConfigMode.ipv4_only || dnsConfigMode == TDnsConfigMode.ipv4_6_combi)
            {
                list.Add(ipv4_p);
                list.Add(ipv4_s);
            }

            if (dnsConfigMode == TDnsConfigMode.ipv6_only)
            {
                list.Add(ipv6_p);
                list.Add(ipv6_s);
            }

            if (dnsConfigMode == TDnsConfigMode.ipv4_6_combi)
            {
                list.Add(ipv6_p);
            }

            _configs.Add(ageDef, list);
        }

        /// <summary>
        /// Matches enum names such as "FromYear12", and any other string falls back to FromYear6.
        /// </summary>
        public List<String> getDnsNameservers(String ageString)
        {
            if (ageString == Profile.Profile.AgeDefinition.FromYear0.ToString()) return this.getDnsNameservers(Profile.Profile.AgeDefinition.FromYear0);
            if (ageString == Profile.Profile.AgeDefinition.FromYear6.ToString()) return this.getDnsNameservers(Profile.Profile.AgeDefinition.FromYear6);
            if (ageString == Profile.Profile.AgeDefinition.FromYear12.ToString()) return this.getDnsNameservers(Profile.Profile.AgeDefinition.FromYear12);
            if (ageString == Profile.Profile.AgeDefinition.FromYear16.ToString()) return this.getDnsNameservers(Profile.Profile.AgeDefinition.FromYear16);

            return this.getDnsNameservers(Profile.Profile.AgeDefinition.FromYear6);
        }

        /// <summary>
        /// Throws when the loaded file had no entry for this age.
        /// </summary>
        public List<String> getDnsNameservers(teldavik.dns.Profile.Profile.AgeDefinition age)
        {
            if (_configs.ContainsKey(age))
            {
                return _configs[age];
            }

            throw new Exception("Definition not found");
        }

        /// <summary>
        /// Returns true as soon as any entry matches a known filter server.
        /// </summary>
        public Boolean testIpIsSydaDorLeftover(String[] currentList)
        {

            foreach (String test in currentList)
            {
                if (testIpIsSydaDorLeftover(test)) return true;
            }

            return false;
        }

        /// <summary>
        /// Only the candidate is trimmed, and stored entries are compared by exact, case-sensitive
        /// string equality.
        /// </summary>
        public Boolean testIpIsSydaDorLeftover(String current)
        {
            current = current.Trim();

            foreach (String test in _fullNsList)
            {
                if (test.Equals(current))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
