/*
 * DnsConfigManagerMacOSX on the networksetup stand-in: the servers of an age set on every
 * service, the saved configuration put back, the current one captured, and the menu app's
 * changes going only through the background service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using teldavik.dns.Config;
using teldavik.dns.DnsWatcher;
using teldavik.dns.Profile;
using Xunit;

namespace SydaDor.Tests
{
    public class DnsConfigManagerTests
    {
        private readonly DnsConfigManager _daemon = DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.Daemon);

        public DnsConfigManagerTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Run("networksetup", "-setdnsservers Wi-Fi 10.1.1.1");
            TestEnvironment.Run("networksetup", "-setdnsservers Ethernet Empty");
        }

        private static List<string> ageServers(Profile.AgeDefinition age) =>
            SydaDorConfiguration.getInstance(TestEnvironment.Resources).getDnsNameservers(age);

        /// <summary>
        /// Trimmed so a server list compares as its addresses joined by newlines.
        /// </summary>
        private static string servers(string service) => TestEnvironment.Run("networksetup", "-getdnsservers " + service).Trim();

        [Fact]
        public void AgeServersAreSetOnEveryServiceOnce()
        {
            _daemon.setDnsForAge(Profile.AgeDefinition.FromYear12, TestEnvironment.Resources);
            Assert.Equal(string.Join("\n", ageServers(Profile.AgeDefinition.FromYear12)), servers("Wi-Fi"));
            // Ethernet started empty, so equal lists show the age servers went onto every service,
            // not only Wi-Fi.
            Assert.Equal(servers("Wi-Fi"), servers("Ethernet"));

            _daemon.setDnsForAge(Profile.AgeDefinition.Undefined, TestEnvironment.Resources);
            // An undefined age gets the servers of FromYear6.
            Assert.Equal(string.Join("\n", ageServers(Profile.AgeDefinition.FromYear6)), servers("Ethernet"));
            DateTime written = File.GetLastWriteTimeUtc(DnsChangedWatcherMacOSX.PreferencesFile);
            // The pause makes any rewrite of the preferences file show as a later write time; the
            // unchanged time proves that setting the servers already in place writes nothing.
            Thread.Sleep(50);
            _daemon.setDnsForAge(Profile.AgeDefinition.FromYear6, TestEnvironment.Resources);
            Assert.Equal(written, File.GetLastWriteTimeUtc(DnsChangedWatcherMacOSX.PreferencesFile));
        }

        [Fact]
        public void CapturedConfigurationIsRestored()
        {
            ProfileManager pm = ProfileManager.getInstance();
            // Captures the current servers per service: Wi-Fi's one address and an empty list for
            // Ethernet.
            pm.loadDefaultMaschineDnsConfiguration(_daemon);
            Assert.Equal(new[] { "10.1.1.1" }, pm.BackupConfiguration.config["Wi-Fi"]);
            Assert.Empty(pm.BackupConfiguration.config["Ethernet"]);
            _daemon.setDnsForAge(Profile.AgeDefinition.FromYear0, TestEnvironment.Resources);
            // The restore below follows this edited backup: Wi-Fi gets both addresses in order,
            // and Ethernet, now absent from it, is left with no servers.
            pm.BackupConfiguration.config.Remove("Ethernet");
            pm.BackupConfiguration.config["Wi-Fi"] = new List<string> { "10.2.2.2", "10.3.3.3" };

            _daemon.restoreDefaultConfiguration(false);
            Assert.Equal("10.2.2.2\n10.3.3.3", servers("Wi-Fi"));
            Assert.Equal("There aren't any DNS Servers set on Ethernet.", servers("Ethernet"));
        }

        [Fact]
        public void MenuAppChangesOnlyThroughTheService()
        {
            DnsConfigManager menu = DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.StatusMenu);
            SydaDorDaemonServer server = SydaDorDaemonServer.getInstance();
            // The service runs inside the test process for the first request only; the finally
            // stops it even when that request throws.
            server.run();
            try
            {
                menu.setDnsForAge(Profile.AgeDefinition.FromYear16, TestEnvironment.Resources);
            }
            finally
            {
                server.stop();
            }
            string expected = string.Join("\n", ageServers(Profile.AgeDefinition.FromYear16));
            // Ethernet holding the FromYear16 servers shows that the request reached the service
            // and was applied there.
            Assert.Equal(expected, servers("Ethernet"));

            // With the service stopped, the FromYear0 request changes nothing and only prints that
            // the service was not reached, so in menu mode the servers are not written directly.
            string output = TestEnvironment.ConsoleOutput(() => menu.setDnsForAge(Profile.AgeDefinition.FromYear0, TestEnvironment.Resources));
            Assert.Equal(expected, servers("Wi-Fi"));
            Assert.Contains("SydaDor service not reached", output);
        }
    }
}
