/*
 * SydaDorConfiguration on the shipped dnsconfig.json: the servers of each age in each address
 * mode, the FromYear6 fallback of the string overload, and the detection of leftover servers.
 */
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using teldavik.dns.Config;
using teldavik.dns.Profile;
using Xunit;

namespace SydaDor.Tests
{
    public class SydaDorConfigurationTests
    {
        /// <summary>
        /// The shipped dnsconfig.json is read on every call. The method returns the "dns" object of
        /// the first "data" entry whose "age" matches, and throws if none does.
        /// </summary>
        private static JsonObject dns(string age)
        {
            var data = (JsonArray)JsonValue.Parse(File.ReadAllText(TestEnvironment.Resources + "dnsconfig.json"))["data"];
            return (JsonObject)data.First(d => (string)d["age"] == age)["dns"];
        }

        /// <summary>
        /// This returns the values for the keys in the given order, which is the order expected
        /// from getDnsNameservers.
        /// </summary>
        private static string[] servers(string age, params string[] keys) => keys.Select(k => (string)dns(age)[k]).ToArray();

        [Fact]
        public void ServersFollowAgeAndMode()
        {
            // getInstance returns a shared configuration, so the finally block resets the mode for
            // other tests.
            SydaDorConfiguration config = SydaDorConfiguration.getInstance(TestEnvironment.Resources);
            var ages = new Dictionary<string, Profile.AgeDefinition> { { "0", Profile.AgeDefinition.FromYear0 }, { "6", Profile.AgeDefinition.FromYear6 },
                { "12", Profile.AgeDefinition.FromYear12 }, { "16", Profile.AgeDefinition.FromYear16 } };
            try
            {
                foreach (var age in ages)
                {
                    config.DnsConfigMode = SydaDorConfiguration.TDnsConfigMode.ipv4_only;
                    Assert.Equal(servers(age.Key, "pri4", "sec4"), config.getDnsNameservers(age.Value));
                    config.DnsConfigMode = SydaDorConfiguration.TDnsConfigMode.ipv6_only;
                    Assert.Equal(servers(age.Key, "pri6", "sec6"), config.getDnsNameservers(age.Value));
                    // The combined mode returns three servers, pri4, sec4 and pri6, without sec6.
                    // This case also passes the enum's name to the string overload.
                    config.DnsConfigMode = SydaDorConfiguration.TDnsConfigMode.ipv4_6_combi;
                    Assert.Equal(servers(age.Key, "pri4", "sec4", "pri6"), config.getDnsNameservers(age.Value.ToString()));
                }
                // The name of Undefined has no entry of its own, so it falls back to the age "6"
                // servers.
                Assert.Equal(servers("6", "pri4", "sec4", "pri6"), config.getDnsNameservers(Profile.AgeDefinition.Undefined.ToString()));
            }
            finally
            {
                config.DnsConfigMode = SydaDorConfiguration.TDnsConfigMode.ipv4_only;
            }
        }

        [Fact]
        public void LeftoverServersAreRecognised()
        {
            SydaDorConfiguration config = SydaDorConfiguration.getInstance(TestEnvironment.Resources);
            // Spaces around an address do not stop a match, and a single known address in the list
            // makes the result true.
            Assert.True(config.testIpIsSydaDorLeftover(new[] { "10.0.0.1", " " + servers("16", "sec6")[0] + " " }));
            // An unrelated address and an empty string give false.
            Assert.False(config.testIpIsSydaDorLeftover(new[] { "10.0.0.1", "" }));
        }
    }
}
