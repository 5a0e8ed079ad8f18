/*
 * Keeps the program's family profiles and global settings in one shared instance, obtained through
 * getInstance, whose constructor loads them at once from a config file under the application data
 * folder. load_serialized and save_serialized convert between the fields and a JSON document whose
 * "data" part is checked against a salted SHA-256 digest, and the bytes are read and written
 * through the stream helpers of Crypto. start and the three login methods choose the current
 * profile and report each change through OnProfileChangedEvent, which is held back while silent
 * mode is on. The admin password is kept only as a salted hash, and a four-digit security token
 * feeds a date-dependent PIN check. Setters change fields in memory only, so a caller must call
 * save_serialized for a change to reach the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Json;

using teldavik.dns.Utils;

namespace teldavik.dns.Profile
{

    public class ProfileManager
    {
        /// <summary>
        /// Callback that decides whether the configured domain and IP network need deactivation;
        /// needDomainDeactivation calls it only when the feature flag is set and a delegate is
        /// assigned.
        /// </summary>
        public delegate bool needDomainDeactivationDelegate(string domain, string ipNetwork, teldavik.dns.Config.DnsConfigManager dnsConfigManager);
        public needDomainDeactivationDelegate ddDelegate = null;

        public i18nStrings RessourceStrings { get; set; }

        public event EventHandler<ProfileChangedEventArgs> OnProfileChangedEvent;
        public event EventHandler<SilentModeChangedEventArgs> OnSilentModeChangedEvent;

        /// <summary>
        /// Filled lazily by setupSecurityQuestions on the first read of SecurityQuestions, so it
        /// stays null until then.
        /// </summary>
        protected List<string> _listSecurityQuestions = null; 
        protected Profile _currentProfile = null;
        protected List<Profile> _profiles = null;
        /// <summary>
        /// Four-digit numeric string; load_serialized replaces any missing or malformed value with
        /// a random one and saves the file again.
        /// </summary>
        protected string _securityToken = "";
        protected string _securityTokenSalted = "";
        protected string _profile_storage_file;
        protected static ProfileManager s_profileManager = null;

        /// <summary>
        /// Index into _profiles of the child profile start() selects; -1 means none, and any value
        /// outside the list also falls back to StandardProfile.
        /// </summary>
        protected short _startAsChildIndex = -1;
        protected teldavik.dns.Config.DnsConfiguration _dnsConfiguration;

        protected int _questionIndex;
        protected string _ownQuestion, _answer;

        protected bool _hasDomainDeactivationFeature;
        protected string _domainToDeactivate;
        protected string _ipNetworkToDeactivate;

        protected bool _isAdminInstall;
        protected string _uninstallHash;

        protected bool _silentMode;

        public bool silentMode {
            get
            {
                return _silentMode;
            }
            set
            {
                // The event is raised on every assignment, even when the value does not change.
                _silentMode = value;
                RaiseSilentModeChangedEvent(new SilentModeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so ddDelegate is never invoked while the feature is
        /// off or no delegate is set, and the result is then false.
        /// </summary>
        public bool needDomainDeactivation(teldavik.dns.Config.DnsConfigManager dnsConfigManager)
        {
            return (hasDomainDeactivationFeature && ddDelegate!=null && ddDelegate.Invoke(domainToDeactivate, ipNetworkToDeactivate, dnsConfigManager));
        }
        public bool hasDomainDeactivationFeature
        {
            get
            {
                return _hasDomainDeactivationFeature;
            }
            set
            {
                _hasDomainDeactivationFeature = value;
            }
        }
        public string domainToDeactivate
        {
            get
            {
                return _domainToDeactivate;
            }
            set
            {
                _domainToDeactivate = value;
            }
        }
        public string ipNetworkToDeactivate
        {
            get
            {
                return _ipNetworkToDeactivate;
            }
            set
            {
                _ipNetworkToDeactivate = value;
            }
        }
        public bool isAdminInstall
        {
            get
            {
                return _isAdminInstall;
            }
            set
            {
                _isAdminInstall = value;
            }
        }

        public string uninstallHash
        {
            get
            {
                return _uninstallHash;
            }
            set
            {
                _uninstallHash = value;
            }
        }

        /// <summary>
        /// Building the list reads RessourceStrings, so RessourceStrings must be set before the
        /// first read of this property.
        /// </summary>
        public List<string> SecurityQuestions
        {
            get
            {
                if (_listSecurityQuestions == null)
                {
                    setupSecurityQuestions();
                }
                return _listSecurityQuestions;
            }
            
        }
        public void setupSecurityQuestions()
        {
            // Hier die Liste der geheimen Fragen einrichten
            _listSecurityQuestions = new List<string>();
            // Entry 0 is the "own question" choice and the fixed questions follow it, so
            // questionIndex values line up with this order.
            _listSecurityQuestions.Add(RessourceStrings.sec_question_own);
            _listSecurityQuestions.Add(RessourceStrings.sec_question_1);
            _listSecurityQuestions.Add(RessourceStrings.sec_question_2);
            _listSecurityQuestions.Add(RessourceStrings.sec_question_3);
            _listSecurityQuestions.Add(RessourceStrings.sec_question_4);
            _listSecurityQuestions.Add(RessourceStrings.sec_question_5);
        }

        String addSaltToToken (string token)
        {
            StringBuilder builder = new StringBuilder(token);

            builder.Replace("1", "A");
            builder.Replace("2", "B");
            builder.Replace("3", "C");
            builder.Replace("4", "D");
            builder.Replace("5", "E");
            builder.Replace("6", "F");
            builder.Replace("7", "G");
            builder.Replace("8", "H");
            builder.Replace("9", "I");
            builder.Replace("0", "J");
            return "TELDAVIK" + builder.ToString() + "FLSEL";
        }

        protected const int hoursValid = 7200;
        protected const int tokenLength = 6;
        /// <summary>
        /// Any exception from ComputeTotp, such as a token that double.Parse rejects, turns into a
        /// false result instead of reaching the caller.
        /// </summary>
        public bool verifyTotp(string testValue)
        {
            try
            {
                // The expected PIN comes from the stored security token and the current date, so
                // the same input passes only on the day it was computed for.
                return (this.ComputeTotp(_securityToken) == testValue);
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Combines a numeric PIN with the local date to give a whole number as a string; both the
        /// six-digit year-month-day number and the four-digit year change the result, so it changes
        /// from day to day.
        /// </summary>
        public string ComputeTotp( string externalPin)
        {
            var currentTime = DateTime.Now;
            var pin = double.Parse(externalPin);
            // The date parts are formatted as digit strings and parsed back to doubles, so d1 is a
            // six-digit number and d2 is the four-digit year.
            var d1 = double.Parse(currentTime.ToString("yyMMdd"));
            var d2 = double.Parse(currentTime.ToString("yyyy"));
            double d3 = 3.14159265358979;
            double d4 = 0.00014805;
            // The PIN is scaled by d1 divided by d3 and by d4, half the year is subtracted, and
            // Math.Floor rounds down, so negative results are possible and show a minus sign.
            var r = Math.Floor(((pin * (d1/d3)) * d4) - (d2 / 2));

            return r.ToString();
        }

        // internal use: bring back dns configuration as it was before 
        // change for family friendly operation
        public teldavik.dns.Config.DnsConfiguration BackupConfiguration
        {
            get
            {
                return _dnsConfiguration;
            }
        }

        /// <summary>
        /// Creates the instance on first call; because the constructor runs load_serialized, the
        /// first call is also when the config file is read.
        /// </summary>
        public static ProfileManager getInstance()
        {
            if (ProfileManager.s_profileManager == null)
            {
                ProfileManager.s_profileManager = new ProfileManager();
            }
            return ProfileManager.s_profileManager;
        }

        /// <summary>
        /// Fields are given defaults first, so anything that load_serialized does not set, or a
        /// missing file, leaves these values in place.
        /// </summary>
        protected ProfileManager()
        {
            _silentMode = false;
            _isAdminInstall = false;
            _uninstallHash = "";

            _domainToDeactivate = "";
            _ipNetworkToDeactivate = "";
            _hasDomainDeactivationFeature=false;

            _securityToken = "";

            _profiles = new List<Profile>();
            _currentProfile = null;
            // The folder name and "config.dat" are joined by plain concatenation, so
            // appDataFolder's result must already end with a separator.
            _profile_storage_file = Utils.SpecialFolder.appDataFolder("dns", "teldavik") + "config.dat";

            _useDynDns = false;
            _dynDnsLogin = "";
            _dynDnsPassword = "";
            _dynDnsDomain = "";
            _dynDnsInterval = 0;

            _startAsChildIndex = -1;

            // Must exist before load_serialized, which calls _dnsConfiguration.loadFromJson.
            _dnsConfiguration = new teldavik.dns.Config.DnsConfiguration();
            load_serialized();
        }

        /// <summary>
        /// Logins are listed in _profiles order, so a selected index here is the same index that
        /// removeProfile and StartAsChildIndex expect.
        /// </summary>
        public List<string> ProfilesSelectList
        {
            get
            {
                List<string> tmp = new List<string>();
                foreach (Profile prof in this._profiles)
                {
                    tmp.Add(prof.login);
                }
                return tmp;
            }
        }

        // for list view:
        public List<Profile> ProfilesList
        {
            get
            {
                // Returns the internal list itself, not a copy, so a caller that adds or removes
                // items changes the manager's profiles directly.
                return _profiles;
            }
        }

        protected virtual void RaiseSilentModeChangedEvent(SilentModeChangedEventArgs e)
        {
            if(OnSilentModeChangedEvent != null)
            {
                OnSilentModeChangedEvent(this, e);
            }
        }

        /// <summary>
        /// ProfileChangedEvent listeners also miss changes made by parentLogin, login and
        /// loginStandard while silent mode is on, even though _currentProfile is still updated.
        /// </summary>
        protected virtual void RaiseProfileChangedEvent(ProfileChangedEventArgs e)
        {
            // Do not raise event for silent mode - the service logic will not get it
            if (!silentMode)
            {
                if (OnProfileChangedEvent != null)
                {
                    OnProfileChangedEvent(this, e);
                }
            }
        }

        // starts with standard profile or parent's, if no stndard profile was set
        // this is always called at startup. It considers settings of startAsChild!

        public bool start()
        {
            // Silent mode comes first and always starts in the parent profile, whatever
            // StartAsChild says.
            if (silentMode)
            {
                _currentProfile = makeParentProfile(); 
            }
            else if (StartAsChild)
            {
                // select the child profile in the list box with the above index

                int controlIndex = _startAsChildIndex;
                // With three profiles, index 2 selects the third profile, while index 5 or -1
                // falls back to StandardProfile.
                if (controlIndex >= 0)
                {
                    if (controlIndex < _profiles.Count)
                    {
                        _currentProfile = _profiles[controlIndex];
                    }
                    else
                    {
                        _currentProfile = StandardProfile;
                    }
                }
                else
                {
                    _currentProfile = StandardProfile;
                }
            }
            else
            {   // no child's profile, only: start as parent
                _currentProfile = makeParentProfile();
            }
            // When the profile list is empty, StandardProfile is null and this line throws, so at
            // least one profile must exist before a child start.
            RaiseProfileChangedEvent(new ProfileChangedEventArgs(_currentProfile.isParentMode, _currentProfile));
            return true;
        }

        /// <summary>
        /// Keeps the machine's interface DNS settings in _dnsConfiguration, which
        /// BackupConfiguration returns and save_serialized writes to the file.
        /// </summary>
        public void loadDefaultMaschineDnsConfiguration(teldavik.dns.Config.DnsConfigManager dnsConfigManager)
        {
            _dnsConfiguration.config = dnsConfigManager.listAllInterfaces(true);
        }

        /// <summary>
        /// An empty string counts as digits only, which is why the token check also tests for ""
        /// and for length 4.
        /// </summary>
        bool DigitsOnly(string s)
        {
            foreach (char c in s)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the JSON cannot be parsed or the digest does not match, and true
        /// otherwise, including when the file is missing and defaults are applied; missing "data",
        /// "config" or "profiles" entries throw out of this method.
        /// </summary>
        public bool load_serialized(string filename = "_default_")
        {
            bool writeSerializedRelevant = false;
            if (filename == "_default_") {
                filename = _profile_storage_file;
            }
            if (File.Exists(filename))
            {
                StringBuilder configcontent = new StringBuilder();

                // Bytes go through the BinaryReader that Crypto.getStreamReader returns, and the
                // decoder turns each 1024-byte block into characters.
                using (FileStream fs = File.OpenRead(filename))
                {
                    byte[] buf = new byte[1024]; // change me if you want 
                    var encoding = new UTF8Encoding(true);
                    // the decoder keeps a character that a read splits until the next read
                    var decoder = encoding.GetDecoder();
                    char[] chars = new char[encoding.GetMaxCharCount(buf.Length)];
                    BinaryReader Reader = Crypto.getStreamReader(fs);
                    int readLength = 0;
                    while ((readLength = Reader.Read(buf, 0, buf.Length)) > 0)
                    {
                        // GetChars returns how many characters it produced, and only that many are
                        // appended from the shared buffer.
                        configcontent.Append(chars, 0, decoder.GetChars(buf, 0, readLength, chars, 0));
                    }
                    Reader.Close();
                    fs.Close();
                }

                JsonObject outerRes = null;
                try
                {
                    // A parse error or a root that is not a JSON object is caught here and makes
                    // the method return false, leaving all fields as they were.
                    outerRes = (JsonObject)JsonObject.Parse(configcontent.ToString());
                }
                catch(System.Exception ex1)
                {
                    return false;
                }

                if (outerRes != null)
                {

                    JsonObject resjs = (JsonObject)outerRes["data"];

                    JsonObject config = (JsonObject)resjs["config"];
                    JsonObject adminConfig = null;
                    if (resjs.ContainsKey("adminConfig"))
                    {
                        adminConfig = (JsonObject)resjs["adminConfig"];
                    } else {
                        adminConfig = new JsonObject();
                    }

                    JsonArray profileList = (JsonArray)resjs["profiles"];

                    // DNS configuration is read from the data object before the digest is
                    // compared, so a digest mismatch returns false with _dnsConfiguration already
                    // replaced but every other field unchanged.
                    _dnsConfiguration.loadFromJson(resjs);

                    string version = outerRes["version"].ToString();
                    string digest = outerRes["digest"].ToString().Trim('"');
                    // The digest covers the serialized "data" object and uses the same helper and
                    // salt as save_serialized, so both sides must serialize the data identically
                    // for the values to match.
                    string computed = Crypto.computeSha256Hash(resjs.ToString(), "<HASH_SALT_PLACEHOLDER>");
                    if (digest != computed)
                    {
                        return false;
                    }

                    // load security token and if we don't have one, create one 
                    try {
                        // Values are stored as JSON strings, and ToString returns them with
                        // quotes, hence the Trim('"') used here and on the reads below.
                        _securityToken = config["security_token"].ToString().Trim('"').Trim();
                    } catch (System.Exception e)
                    {
                        _securityToken = "";
                    }
                    // A token is accepted only when it has exactly four digits; for example "0427"
                    // is kept, while "12345", "12a4" or a missing key trigger a new token.
                    if (_securityToken == "" || !DigitsOnly(_securityToken) || _securityToken.Length != 4 )
                    {
                        // create a random four digit number as security token
                        byte[] rndBytes = new byte[4];
                        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(rndBytes);
                        }
                        // The remainder is 0 to 8998, so the token lies between 1000 and 9998; a
                        // random value of 17998 gives 17998 % 8999 = 0 and the token "1000".
                        _securityToken = (1000 + (int)(BitConverter.ToUInt32(rndBytes, 0) % 8999)).ToString("D4");
                        writeSerializedRelevant = true;
                    }
                    

                    // Unlike the other settings, a missing "adminpwd" entry is not caught and
                    // throws out of the method.
                    _adminpwd_hash = config["adminpwd"].ToString().Trim('"');
                    try {
                        // Each optional flag has its own try block, so one bad or missing value
                        // falls back to its default without affecting the others; bool.Parse
                        // accepts the "True" and "False" that save_serialized writes.
                        _useIpv6 = bool.Parse(config["use_ipv6"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _useIpv6 = false;
                    }
                    try {
                        _firstRun = bool.Parse(config["first_run"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _firstRun = true;
                    }
                    try {
                        _autostart = bool.Parse(config["autostart"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _autostart = false;
                    }

                    try {
                        _startIntoChildProfile = bool.Parse(config["start_as_child"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _startIntoChildProfile = false;
                    }
                    try {
                        // A value outside the short range or a non-number makes short.Parse throw,
                        // which resets the index to -1.
                        _startAsChildIndex = short.Parse(config["start_as_child_index"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _startAsChildIndex = -1;
                    }

                    try { 
                        // The DynDNS settings succeed or fail as a group, so one bad field resets
                        // all five.
                        JsonObject dyndns = (JsonObject)config["dyndns"];
                        _useDynDns = bool.Parse(dyndns["use_dyn_dns"].ToString().Trim('"'));
                        _dynDnsDomain = dyndns["dyn_dns_domain"].ToString().Trim('"');
                        _dynDnsLogin = dyndns["dyn_dns_login"].ToString().Trim('"');
                        _dynDnsPassword = dyndns["dyn_dns_password"].ToString().Trim('"');
                        _dynDnsInterval = int.Parse(dyndns["use_dyn_interval"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _useDynDns = false;
                        _dynDnsDomain = "";
                        // After a failed read the interval becomes DynDnsTeldavik.DefaultInterval,
                        // while the constructor leaves it at 0 when there is no file.
                        _dynDnsInterval = DynDnsTeldavik.DefaultInterval;
                        _dynDnsLogin = "";
                        _dynDnsPassword = "";
                    }
                    try {
                        // On failure questionIndex becomes -1, which is not a position in
                        // SecurityQuestions.
                        JsonObject pwdforget = (JsonObject)config["passwordforgot"];
                        _questionIndex = int.Parse(pwdforget["quest_index"].ToString().Trim('"'));
                        _ownQuestion = (pwdforget["own_quest"].ToString().Trim('"'));
                        _answer = (pwdforget["answer"].ToString().Trim('"'));
                    } catch(System.Exception e) {
                        _questionIndex = -1;
                        _ownQuestion = "";
                        _answer = "";
                    }

                    try {
                        if (adminConfig.ContainsKey("adminInstall")) {
                            string adminInstalled = adminConfig["adminInstall"].ToString().Trim('"');
                            // The comparison ignores case, so both "True" from save_serialized and
                            // "true" turn the flag on, and any other text turns it off.
                            _isAdminInstall = (adminInstalled.ToLower() == "true");

                            _uninstallHash = adminConfig["uninstallHash"].ToString().Trim('"');
                        } else {
                            _isAdminInstall = false;
                            _uninstallHash = "";
                        }
                    } catch(System.Exception e) {
                        _isAdminInstall = false;
                        _uninstallHash = "";
                    }

                    try {
                        // When the key is present, the domain and network keys must also be
                        // present, or the catch clears all three values.
                        if (adminConfig.ContainsKey("domainDeactivateMode")) {
                            string domainDeactivateMode = adminConfig["domainDeactivateMode"].ToString().Trim('"');
                            _hasDomainDeactivationFeature = (domainDeactivateMode.ToLower() == "true");

                            _domainToDeactivate = adminConfig["domainToDeactivate"].ToString().Trim('"');
                            _ipNetworkToDeactivate = adminConfig["ipNetworkToDeactivate"].ToString().Trim('"');
                        } else {
                            _hasDomainDeactivationFeature = false;
                            _domainToDeactivate = "";
                            _ipNetworkToDeactivate = "";
                        }
                    }
                    catch (System.Exception e)
                    {
                        _hasDomainDeactivationFeature = false;
                        _domainToDeactivate = "";
                        _ipNetworkToDeactivate = "";
                    }

                    // The list is replaced, not merged, so profiles in memory before the call are
                    // dropped.
                    this._profiles = new List<Profile>();
                    foreach (JsonObject jsonProf in profileList)
                    {
                        this._profiles.Add(new Profile(jsonProf));
                    }
                }
            }
            else
            {
                // apply defaults e.g. netbook or similar
                _useIpv6 = false;
                // by default new installations start in family friendly mode, 
                // have to be unlocked using factory token pin code and 
                // administrator definition 
                _adminpwd_hash = hashPassword("not$yet$set");
                // Without a file, the admin password is the hash of a fixed phrase and first run
                // is true.
                _firstRun = true;
                _startIntoChildProfile = true; 
                _autostart = false;
            }
            // The file is rewritten here only when a new security token was created, so the token
            // stays the same across restarts.
            if (writeSerializedRelevant)
            {
                save_serialized();
            }
            return true;
        }

        /// <summary>
        /// Any text other than "0", "6", "12" or "16" maps to FromYear0.
        /// </summary>
        Profile.AgeDefinition fromAgeString(string age)
        {
            // only values 0, 6, 12, 16 are allowed (are defined in the enum as the age anyway)
            if (age == "0") return Profile.AgeDefinition.FromYear0;
            if (age == "6") return Profile.AgeDefinition.FromYear6;
            if (age == "12") return Profile.AgeDefinition.FromYear12;
            if (age == "16") return Profile.AgeDefinition.FromYear16;
            return Profile.AgeDefinition.FromYear0;
        }

        /// <summary>
        /// Produces a 64-character lower-case hex string without a salt, unlike
        /// Crypto.computeSha256Hash used elsewhere in this class.
        /// </summary>
        string ComputeSha256Hash(string rawData)
        {
            // Create a SHA256 
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Only the exact lower-case "true" and "1" give true; "True" gives false.
        /// </summary>
        bool boolParse(string inp)
        {
            return (inp == "1" || inp == "true");
        }

        internal void setupAdminInstall(teldavik.dns.Config.DnsConfigManager dnsConfigManager, string executablePath, string argAi = "", string argAc = "")
        {
        }

        /// <summary>
        /// Runs the first-time setup: takes the machine DNS settings as a backup, stores the admin
        /// password hash and recovery question, adds one child profile and saves everything.
        /// </summary>
        public Profile createInitialProfilFromSetup(teldavik.dns.Config.DnsConfigManager dnsConfigManager,
            string adminPassword, 
            Profile.AgeDefinition age,
            bool autoStart,
            bool autoLogin,
            int questionIndex,
            string ownQuestion,
            string answer,
            string executablePath = "" )
        {

            // This must run before save_serialized so that the file holds the DNS settings as they
            // were before filtering.
            loadDefaultMaschineDnsConfiguration(dnsConfigManager);

            _adminpwd_hash = hashPassword(adminPassword);
            _startIntoChildProfile = autoLogin;
            _autostart = autoStart;
            // The child profile gets an empty password, and its name is made unique if it is
            // already taken.
            Profile tmpProfile = addProfile(RessourceStrings.default_new_child, "", age);
            _firstRun = false;

            _useIpv6 = true;

            _questionIndex = questionIndex;
            _ownQuestion = ownQuestion;
            _answer = answer;

            // Setting _firstRun to false takes effect only once this save succeeds; save errors
            // are swallowed, so the return value does not show whether the file was written.
            save_serialized();

            return tmpProfile;
        }

        // this is used in the uninstallation process

        public void remove_profile_storage(string filename = "_default_" )
        {
            if (filename == "_default_")
            { 
                filename = _profile_storage_file;
            }

            // The folder removed is the parent of the one holding the file; for a file in .../a/b,
            // confDir is .../a and everything below it, including b, is deleted.
            string confDir = Directory.GetParent(Path.GetDirectoryName(filename)).FullName;

            File.Delete(filename);
            Directory.Delete(confDir, true);
        }

        /// <summary>
        /// Builds the "data" object from profiles, config, adminConfig and the DNS settings, adds
        /// version and digest, and overwrites the file; every exception is written to the console
        /// and not thrown again.
        /// </summary>
        public void save_serialized(string filename = "_default_" )
        {
            try
            {
                if (filename == "_default_")
                {
                    filename = _profile_storage_file;
                }
                JsonArray profileArray = new JsonArray();
                foreach (Profile prof in _profiles)
                {
                    profileArray.Add(prof.toJson());
                }

                JsonObject configObj = new JsonObject();
                configObj.Add("security_token", _securityToken);
                configObj.Add("adminpwd", _adminpwd_hash);
                // Booleans and numbers are written as strings, such as "True" or "-1", which the
                // Trim('"') and Parse calls in load_serialized expect.
                configObj.Add("use_ipv6", _useIpv6.ToString());
                configObj.Add("first_run", _firstRun.ToString());
                configObj.Add("autostart", _autostart.ToString());
                configObj.Add("start_as_child", _startIntoChildProfile.ToString());
                configObj.Add("start_as_child_index", _startAsChildIndex.ToString());

                JsonObject dyndnsObj = new JsonObject();
                dyndnsObj.Add("use_dyn_dns", _useDynDns.ToString());
                dyndnsObj.Add("dyn_dns_domain", _dynDnsDomain.ToString());
                dyndnsObj.Add("dyn_dns_login", _dynDnsLogin.ToString());
                dyndnsObj.Add("dyn_dns_password", _dynDnsPassword.ToString());
                dyndnsObj.Add("use_dyn_interval", _dynDnsInterval.ToString());
                configObj.Add("dyndns", dyndnsObj);

                JsonObject passwordObj = new JsonObject();
                passwordObj.Add("quest_index", _questionIndex.ToString());
                passwordObj.Add("own_quest", _ownQuestion);
                passwordObj.Add("answer", _answer);

                configObj.Add("passwordforgot", passwordObj);

                JsonObject adminObj = new JsonObject();
                adminObj.Add("domainDeactivateMode", _hasDomainDeactivationFeature.ToString());
                adminObj.Add("domainToDeactivate", _domainToDeactivate);
                adminObj.Add("ipNetworkToDeactivate", _ipNetworkToDeactivate);

                adminObj.Add("adminInstall", _isAdminInstall.ToString());
                adminObj.Add("uninstallHash", _uninstallHash);

                JsonObject resObj = new JsonObject();
                resObj.Add("profiles", profileArray);
                resObj.Add("config", configObj);
                resObj.Add("adminConfig", adminObj);

                // saveToJson adds to resObj before the digest is taken, so the DNS settings are
                // also covered by the digest.
                _dnsConfiguration.saveToJson(resObj);

                JsonObject outerRes = new JsonObject();
                outerRes.Add("data", resObj);
                outerRes.Add("version", "1");
                // The digest must come from the final resObj; any change to resObj after this line
                // would make load_serialized reject the file.
                outerRes.Add("digest", teldavik.dns.Utils.Crypto.computeSha256Hash(resObj.ToString(), "<HASH_SALT_PLACEHOLDER>"));

                // File.Create truncates an existing file, so a failure while writing can leave a
                // partial file that fails the digest on the next load.
                using (FileStream fs = File.Create(filename))
                {
                    fs.Lock(0, 0); // for robustness 
                    BinaryWriter Writer = Crypto.getStreamWriter(fs);
                    var encoding = new UTF8Encoding(true);
                    byte[] info = encoding.GetBytes(outerRes.ToString());
                    Writer.Write(info, 0, info.Length);
                    fs.Unlock(0, 0);
                    Writer.Close();
                    fs.Close();
                }

            } catch (Exception e1)
            {
                Console.WriteLine(e1.ToString());
                // do not raise an exception here : we deliberatley simply want to 
                // ignore this. 
            }
        }

        public string securityToken
        {
            get
            {
                return _securityToken;
            }
        }

        /// <summary>
        /// Index into SecurityQuestions; -1 means no question was loaded.
        /// </summary>
        public int questionIndex
        {
            get
            {
                return _questionIndex;
            }
            set
            {
                _questionIndex = value;
            }

        }

        public string ownQuestion
        {
            get
            {
                return _ownQuestion;
            }
            set
            {
                _ownQuestion = value;
            }
        }

        public string answer
        {
            get
            {
                return _answer;
            }
            set
            {
                _answer = value;
            }

        }

        protected bool _useDynDns;
        public bool UseDynDns
        {
            get
            {
                return _useDynDns;
            }
            set
            {
                _useDynDns = value;
            }

        }

        protected string _dynDnsDomain;
        public string DynDnsDomain
        {
            get
            {
                return _dynDnsDomain;
            }
            set
            {
                _dynDnsDomain = value;
            }

        }

        protected string _dynDnsLogin;
        public string DynDnsLogin
        {
            get
            {
                return _dynDnsLogin;
            }
            set
            {
                _dynDnsLogin = value;
            }

        }

        protected string _dynDnsPassword;
        public string DynDnsPassword
        {
            get
            {
                return _dynDnsPassword;
            }
            set
            {
                _dynDnsPassword = value;
            }

        }

        protected int _dynDnsInterval;
        public int DynDnsInterval
        {
            get
            {
                return _dynDnsInterval;
            }
            set
            {
                _dynDnsInterval = value;
            }
        }

        protected bool _firstRun;
        public bool FirstRun
        {
            get
            {
                return _firstRun;
            }
            set
            {
                _firstRun = value;
            }
        }

        protected string _adminpwd_hash;
        /// <summary>
        /// Reading never returns the password, only a fixed mask; writing stores the salted hash.
        /// </summary>
        public string adminPassword
        {
            get
            {
                return "******";
            }
            set
            {
                _adminpwd_hash = hashPassword(value);
            }
        }

        protected bool _useIpv6;
        public bool useIPv6
        {
            get
            {
                return _useIpv6;
            }
            set
            {
                _useIpv6 = value;
            }
        }

        protected bool _autostart;
        public bool Autostart
        {
            get
            {
                return _autostart;
            }
            set
            {
                _autostart = value;
            }
        }

        protected bool _startIntoChildProfile;
        public bool StartAsChild
        {
            get
            {
                return _startIntoChildProfile;
            }
            set
            {
                _startIntoChildProfile = value;
            }
        }

        /// <summary>
        /// Not range-checked here; start() handles indexes that are negative or too large.
        /// </summary>
        public short StartAsChildIndex
        {
            get
            {
                return _startAsChildIndex;
            }
            set
            {
                _startAsChildIndex = value;
            }
        }

        /// <summary>
        /// The hash that parentLogin compares, and the same salted helper that signs the config
        /// file.
        /// </summary>
        public static string hashPassword(string clearPassword)
        {
            return teldavik.dns.Utils.Crypto.computeSha256Hash(clearPassword, "<HASH_SALT_PLACEHOLDER>");
        }

        /// <summary>
        /// Adds a child profile and returns it, renaming it when the login already exists; existing
        /// profiles are never changed.
        /// </summary>
        public Profile addProfile(string login, string password, Profile.AgeDefinition age, string domainAccount = "")
        {
            // check if login already exisits,
            // change it so it is different, otherwise

            string potentialNewName = login;
            int expand = 1;
            Profile existingOne = this._profiles.FirstOrDefault(
                (itm) => (itm.login == potentialNewName));

            // The lambda reads potentialNewName when it runs, so each new candidate name is
            // checked again; with "Kid" and "Kid - 1" taken, the loop ends at "Kid - 2".
            while (existingOne != null)
            {
                potentialNewName = login + " - " + expand;
                ++expand;
                existingOne = this._profiles.FirstOrDefault(
                (itm) => (itm.login == potentialNewName));
            }

            Profile tmpProfile = new Profile(age, potentialNewName, password, domainAccount, true, false);
            _profiles.Add(tmpProfile);

            return tmpProfile;
        }

        /// <summary>
        /// Refuses to remove the last profile or an index outside the list, returning false, so at
        /// least one profile remains.
        /// </summary>
        public bool removeProfile(int index)
        {
            if ((_profiles.Count > 1) && (index >= 0) && (_profiles.Count > index))
            {
                _profiles.RemoveAt(index);
                return true;
            }
            return false;
        }

        public int ProfileCount
        {
            get
            {
                return _profiles.Count;
            }
        }

        public Profile CurrentProfile
        {
            get
            {
                return _currentProfile;
            }
        }

        /// <summary>
        /// With several profiles, the lowest age wins, and because of &lt;= a tie goes to the later
        /// profile in the list; with no profiles the result is null.
        /// </summary>
        public Profile StandardProfile
        {
            get
            {
                // first profile ist standard - no check for first run password. It is up the the program ui to 
                // (not) arrange this of course 
                if (_profiles.Count == 1)
                {
                    return _profiles[0];
                }
                else
                {
                    Profile youngest = null;
                    foreach (Profile prof in _profiles)
                    {
                        if (youngest == null)
                        {
                            youngest = prof;
                        }
                        if (prof.age <= youngest.age)
                        {
                            youngest = prof;
                        }
                    }
                    return youngest;
                }

            }
        }

        public bool parentLogin(string clearPassword)
        {
            bool success = false;
            // Only the hashes are compared; the clear password is not stored.
            if (hashPassword(clearPassword) == _adminpwd_hash)
            {
                success = true;
                _currentProfile = makeParentProfile();
                RaiseProfileChangedEvent(new ProfileChangedEventArgs(true, _currentProfile));
            }
            return success;
        }

        protected Profile makeParentProfile()
        {
            // A fresh parent profile is built on each call, carrying the admin hash and
            // FromYear99; it is never added to _profiles.
            return new Profile(Profile.AgeDefinition.FromYear99, "_parent_profile_", this._adminpwd_hash, "", false, true);
        }

        /// <summary>
        /// Always switches to StandardProfile and raises the event, but returns true only when
        /// exactly one profile exists.
        /// </summary>
        public bool loginStandard()
        {
            _currentProfile = StandardProfile;
            RaiseProfileChangedEvent(new ProfileChangedEventArgs(false, _currentProfile));

            return (ProfileCount == 1);
        }

        public bool login(string login, string password)
        {
            bool success = false;
            foreach (Profile profile in this._profiles)
            {
                if (profile.login == login)
                {
                    // The assignment inside the condition stores the password result; a failed
                    // check on one profile with this login lets the loop try later profiles with
                    // the same login.
                    if (success = profile.checkPassword(password))
                    {
                        _currentProfile = profile;
                        RaiseProfileChangedEvent(new ProfileChangedEventArgs(false, _currentProfile));
                        break;
                    }
                }
            }
            return success;
        }
    }
}
