/*
 * The dynamic-DNS client of the maker's web service under http://localhost/teldavik-dns/. While it
 * is enabled, a timer fetches the machine's external IP address every DynDnsInterval minutes and,
 * when the address changed, updates the dyn-DNS record of DynDnsDomain with the account
 * DynDnsLogin/DynDnsPassword (all read from the ProfileManager). A refused login or a network
 * error is written to the console; nothing is thrown to the caller.
 */
using System;
using System.Net;
using System.Text;
using System.Timers;
using teldavik.dns.Profile;

namespace teldavik.dns
{
    public class DynDnsTeldavik
    {
        /// <summary>
        /// The web service's base URL, the same as SyncConfiguration's.
        /// </summary>
        public const string BaseUrl = "http://localhost/teldavik-dns/";

        /// <summary>
        /// Minutes between two checks when the stored interval is 0 or less; the settings show
        /// such a value as 120.
        /// </summary>
        public const int DefaultInterval = 120;

        protected static DynDnsTeldavik s_dynDnsTeldavik = null;

        protected bool _enabled = false;
        protected Timer _timer = null;
        protected readonly object _lock = new object();

        /// <summary>
        /// The address and domain of the last update the service accepted (null before one).
        /// </summary>
        protected string _lastIp = null;
        protected string _lastDomain = null;

        /// <summary>
        /// The one client, made by the first call.
        /// </summary>
        public static DynDnsTeldavik getInstance()
        {
            if (DynDnsTeldavik.s_dynDnsTeldavik == null)
            {
                DynDnsTeldavik.s_dynDnsTeldavik = new DynDnsTeldavik();
            }
            return DynDnsTeldavik.s_dynDnsTeldavik;
        }

        protected DynDnsTeldavik()
        {
        }

        /// <summary>
        /// Setting true (re)starts the timer with the current interval, false stops it.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                lock (_lock)
                {
                    _enabled = value;
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Dispose();
                        _timer = null;
                    }
                    if (value)
                    {
                        int minutes = ProfileManager.getInstance().DynDnsInterval;
                        _timer = new Timer((minutes > 0 ? minutes : DefaultInterval) * 60000.0);
                        _timer.Elapsed += (sender, e) => RetrieveExternalIp(true, false);
                        _timer.AutoReset = true;
                        _timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Called once at program start with the stored UseDynDns value.
        /// </summary>
        public void start(bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// Does nothing unless enabled. Fetches the external address; with updateDynDns it is sent
        /// to the dyn-DNS service when it (or the domain) differs from the last accepted update,
        /// or always with forceUpdate.
        /// </summary>
        public void RetrieveExternalIp(bool updateDynDns, bool forceUpdate)
        {
            if (!_enabled)
            {
                return;
            }
            ProfileManager profileManager = ProfileManager.getInstance();
            string domain = profileManager.DynDnsDomain;
            try
            {
                using (WebClient client = new WebClient())
                {
                    string ip = client.DownloadString(BaseUrl + "ip").Trim();
                    lock (_lock)
                    {
                        if (!updateDynDns || (!forceUpdate && ip == _lastIp && domain == _lastDomain))
                        {
                            return;
                        }
                        string auth = profileManager.DynDnsLogin + ":" + profileManager.DynDnsPassword;
                        client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                        string answer = client.DownloadString(BaseUrl + "nic/update?hostname=" + Uri.EscapeDataString(domain)
                            + "&myip=" + Uri.EscapeDataString(ip)).Trim();
                        if (answer.StartsWith("good") || answer.StartsWith("nochg"))
                        {
                            _lastIp = ip;
                            _lastDomain = domain;
                        }
                        else
                        {
                            Console.WriteLine("DynDnsTeldavik: the update of " + domain + " was refused: " + answer);
                        }
                    }
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                Console.WriteLine("DynDnsTeldavik: the update of " + domain + " was refused: badauth");
            }
            catch (Exception e)
            {
                Console.WriteLine("DynDnsTeldavik: " + e.Message);
            }
        }
    }
}
