/*
 * The profile store and the logins of ProfileManager: config.dat written and read again, its
 * digest and security token, removal, logins with their events, the start profile, adding and
 * removing children, and the TOTP support code.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using teldavik.dns.Config;
using teldavik.dns.Profile;
using teldavik.dns.Utils;
using Xunit;

namespace SydaDor.Tests
{
    public class ProfileManagerTests
    {
        /// <summary>
        /// Every setup passes this one Daemon-mode DNS manager. It is static, so it is created once
        /// for the class.
        /// </summary>
        private static readonly DnsConfigManager s_dns = DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.Daemon);

        private static TestProfileManager setup()
        {
            // Each test starts from a new store. It has the parent password "secret", question
            // "Pet?" with answer "Bello" at index 0, and one child whose login the asserts show to
            // be "Kind".
            TestProfileManager pm = TestEnvironment.Manager(true);
            pm.createInitialProfilFromSetup(s_dns, "secret", Profile.AgeDefinition.FromYear12, true, true, 0, "Pet?", "Bello");
            return pm;
        }

        private static List<ProfileChangedEventArgs> events(ProfileManager pm)
        {
            var list = new List<ProfileChangedEventArgs>();
            // The handler must be subscribed before the action. The list then holds the events in
            // the order they were raised.
            pm.OnProfileChangedEvent += (s, e) => list.Add(e);
            return list;
        }

        [Fact]
        public void StoreKeepsEverythingEncrypted()
        {
            TestEnvironment.Run("networksetup", "-setdnsservers Wi-Fi 10.1.1.1");
            TestProfileManager pm = setup();
            pm.addProfile("Ben", "pw", Profile.AgeDefinition.FromYear6);
            pm.UseDynDns = true; pm.DynDnsDomain = "home.example"; pm.DynDnsLogin = "l"; pm.DynDnsPassword = "p"; pm.DynDnsInterval = 15;
            pm.StartAsChildIndex = 1;
            pm.save_serialized();
            // After saving, the field name "adminpwd" must not appear in the raw bytes, so the
            // file cannot be stored as plain text.
            Assert.DoesNotContain("adminpwd", Encoding.UTF8.GetString(File.ReadAllBytes(TestEnvironment.ConfigFile)));

            // Manager(false) reads config.dat back, and each value set above is compared with what
            // was read.
            TestProfileManager loaded = TestEnvironment.Manager(false);
            // "Kind" is the child from setup and Ben is index 1, which is where StartAsChildIndex
            // points.
            Assert.Equal(new[] { "Kind", "Ben" }, loaded.ProfilesSelectList);
            Assert.Equal(Profile.AgeDefinition.FromYear12, loaded.ProfilesList[0].age);
            Assert.True(loaded.ProfilesList[1].checkPassword("pw"));
            Assert.True(loaded.parentLogin("secret"));
            Assert.Equal("Pet?|Bello|0", loaded.ownQuestion + "|" + loaded.answer + "|" + loaded.questionIndex);
            Assert.Equal("True|home.example|l|p|15", string.Join("|", loaded.UseDynDns, loaded.DynDnsDomain, loaded.DynDnsLogin, loaded.DynDnsPassword, loaded.DynDnsInterval));
            Assert.True(loaded.StartAsChild && loaded.Autostart && !loaded.FirstRun && loaded.StartAsChildIndex == 1);
            Assert.Equal(new[] { "10.1.1.1" }, loaded.BackupConfiguration.config["Wi-Fi"]);
        }

        /// <summary>A login of umlauts spans several of config.dat's read chunks: with one of the
        /// two starts a two-byte character is split between two reads.</summary>
        [Theory]
        [InlineData("")]
        [InlineData("J")]
        public void StoreKeepsCharactersSplitBetweenReads(string start)
        {
            TestProfileManager pm = setup();
            // 'ü' takes two bytes in UTF-8, so 600 of them give 1200 bytes. A leading "J" shifts
            // every ü by one byte, so the two cases place character boundaries differently against
            // the read chunks.
            string login = start + new string('ü', 600);
            pm.addProfile(login, "", Profile.AgeDefinition.FromYear6);
            pm.save_serialized();
            Assert.Equal(new[] { "Kind", login }, TestEnvironment.Manager(false).ProfilesSelectList);
        }

        [Fact]
        public void ChangedDataIsRefused()
        {
            setup();
            string text;
            // Crypto's reader decrypts config.dat, and the result is read to the end as plain
            // text.
            using (var reader = new StreamReader(Crypto.getStreamReader(File.OpenRead(TestEnvironment.ConfigFile)).BaseStream))
                text = reader.ReadToEnd();
            // The text is written back encrypted with only "Bello" changed. The digest alone can
            // reveal the change, so load_serialized must return false.
            using (var writer = Crypto.getStreamWriter(File.Create(TestEnvironment.ConfigFile)))
                writer.Write(Encoding.UTF8.GetBytes(text.Replace("Bello", "Hasso")));
            Assert.False(TestEnvironment.Manager(false).load_serialized());
        }

        [Fact]
        public void MissingTokenIsReplacedAndSaved()
        {
            setup();
            TestProfileManager loaded = TestEnvironment.Manager(false);
            // Reloading gives the same four-digit token, which shows that the token created on the
            // first load was saved.
            Assert.Matches("^[0-9]{4}$", loaded.securityToken);
            Assert.Equal(loaded.securityToken, TestEnvironment.Manager(false).securityToken);
            // The code computed from the token is accepted, while "12345" is rejected.
            Assert.True(loaded.verifyTotp(loaded.ComputeTotp(loaded.securityToken)));
            Assert.False(loaded.verifyTotp("12345"));
        }

        [Fact]
        public void RemoveStorageDeletesTheFolder()
        {
            setup().remove_profile_storage();
            // The folder two levels above config.dat must be gone.
            Assert.False(Directory.Exists(Path.GetDirectoryName(Path.GetDirectoryName(TestEnvironment.ConfigFile))));
        }

        [Fact]
        public void LoginsRaiseTheirEvents()
        {
            TestProfileManager pm = setup();
            var seen = events(pm);
            Assert.False(pm.parentLogin("wrong"));
            Assert.True(pm.parentLogin("secret"));
            Assert.True(pm.loginStandard());
            pm.addProfile("Ben", "pw", Profile.AgeDefinition.FromYear6);
            Assert.False(pm.login("Ben", "nope"));
            Assert.True(pm.login("Ben", "pw"));
            Assert.False(pm.loginStandard());
            // Each event is written as ParentMode plus login, in the order raised. Seven calls
            // yield four events, and loginStandard, which succeeded with "Kind" alone, fails once
            // Ben exists.
            Assert.Equal("True _parent_profile_|False Kind|False Ben|False Ben", string.Join("|", seen.Select(e => e.ParentMode + " " + e.Profile.login)));
        }

        [Fact]
        public void SilentModeStartsParentWithoutProfileEvent()
        {
            TestProfileManager pm = setup();
            var seen = events(pm);
            bool? silent = null;
            pm.OnSilentModeChangedEvent += (s, e) => silent = e.SilentMode;
            // silentMode is set before start. Start then enters parent mode and raises the
            // silent-mode event with true, but raises no profile-changed event.
            pm.silentMode = true;
            pm.start();
            Assert.True(silent);
            Assert.Empty(seen);
            Assert.True(pm.CurrentProfile.isParentMode);
        }

        [Theory]
        [InlineData(true, 1, "True:False Ben")]
        [InlineData(true, -1, "True:False Ada")]
        [InlineData(true, 7, "True:False Ada")]
        [InlineData(false, 1, "True:True _parent_profile_")]
        public void StartPicksTheProfile(bool asChild, short index, string expected)
        {
            // Together with setup's "Kind", the children are Kind (0), Ben (1) and Ada (2). Index
            // 1 gives Ben, while -1 and the out-of-range 7 both give Ada, the last child. Without
            // StartAsChild the parent profile starts, and start returns true in all four cases.
            TestProfileManager pm = setup();
            pm.addProfile("Ben", "", Profile.AgeDefinition.FromYear16);
            pm.addProfile("Ada", "", Profile.AgeDefinition.FromYear0);
            pm.StartAsChild = asChild;
            pm.StartAsChildIndex = index;
            var seen = events(pm);
            Assert.Equal(expected, pm.start() + ":" + string.Join("|", seen.Select(e => e.ParentMode + " " + e.Profile.login)));
        }

        [Fact]
        public void AddRenamesAndRemoveKeepsTheLast()
        {
            TestProfileManager pm = setup();
            // When a login already exists, " - n" is appended and counted on: the first copy
            // becomes "Kind - 1", the next "Kind - 2".
            Assert.Equal("Kind - 1", pm.addProfile("Kind", "", Profile.AgeDefinition.Undefined).login);
            Assert.Equal("Kind - 2", pm.addProfile("Kind", "", Profile.AgeDefinition.Undefined).login);
            // With the three profiles Kind, Kind - 1 and Kind - 2, index 3 is out of range. Two
            // removals at 0 leave only "Kind - 2", and removing that last profile is refused.
            Assert.False(pm.removeProfile(3));
            Assert.True(pm.removeProfile(0) && pm.removeProfile(0));
            Assert.False(pm.removeProfile(0));
            Assert.Equal(new[] { "Kind - 2" }, pm.ProfilesSelectList);
        }
    }
}
