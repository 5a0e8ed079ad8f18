/*
 * One login of SydaDor: a child's profile (login, password, age group that picks the filtering
 * name servers) or the parent's profile that ProfileManager builds for parent mode. Passwords are
 * kept as salted SHA-256 hashes; toJson and the JsonObject constructor store and read a profile in
 * config.dat, with the age written as its years ("0", "6", "12", "16").
 */
using System;
using System.Json;

namespace teldavik.dns.Profile
{
    public class Profile
    {
        /// <summary>
        /// Age groups, ordered by age so the youngest compares lowest. FromYear99 is the parent;
        /// Undefined is a child added in the settings whose age is not chosen yet.
        /// </summary>
        public enum AgeDefinition
        {
            FromYear0 = 0,
            FromYear6 = 6,
            FromYear12 = 12,
            FromYear16 = 16,
            FromYear99 = 99,
            Undefined = 100
        }

        protected AgeDefinition _age;
        protected string _login;
        protected string _password;
        protected string _domainAccount;
        protected bool _isParentMode;

        /// <summary>
        /// hashPassword true takes a clear password and hashes it; false takes one already hashed.
        /// </summary>
        public Profile(AgeDefinition age, string login, string password, string domainAccount, bool hashPassword, bool isParentMode)
        {
            _age = age;
            _login = login;
            _password = hashPassword ? ProfileManager.hashPassword(password) : password;
            _domainAccount = domainAccount;
            _isParentMode = isParentMode;
        }

        /// <summary>
        /// Reads a child's profile as toJson wrote it. An age other than 0, 6, 12 or 16 reads as
        /// FromYear0.
        /// </summary>
        public Profile(JsonObject json)
        {
            _login = json["login"].ToString().Trim('"');
            _password = json["password"].ToString().Trim('"');
            _domainAccount = json["domain_account"].ToString().Trim('"');
            int years;
            _age = AgeDefinition.FromYear0;
            if (int.TryParse(json["age"].ToString().Trim('"'), out years) && years < (int)AgeDefinition.FromYear99 && Enum.IsDefined(typeof(AgeDefinition), years))
            {
                _age = (AgeDefinition)years;
            }
            _isParentMode = false;
        }

        /// <summary>
        /// The profile as stored in config.dat, with the hashed password.
        /// </summary>
        public JsonObject toJson()
        {
            JsonObject json = new JsonObject();
            json.Add("login", _login);
            json.Add("password", _password);
            json.Add("domain_account", _domainAccount);
            json.Add("age", ((int)_age).ToString());
            return json;
        }

        /// <summary>
        /// True when the clear password hashes to the stored one.
        /// </summary>
        public bool checkPassword(string clearPassword)
        {
            return ProfileManager.hashPassword(clearPassword) == _password;
        }

        public string login
        {
            get { return _login; }
            set { _login = value; }
        }

        /// <summary>
        /// Reads as a mask like ProfileManager.adminPassword; a clear password written here is
        /// hashed.
        /// </summary>
        public string password
        {
            get { return "******"; }
            set { _password = ProfileManager.hashPassword(value); }
        }

        public string domainAccount
        {
            get { return _domainAccount; }
            set { _domainAccount = value; }
        }

        public AgeDefinition age
        {
            get { return _age; }
            set { _age = value; }
        }

        public bool isParentMode
        {
            get { return _isParentMode; }
        }
    }
}
