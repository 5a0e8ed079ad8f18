/*
 * Tests of the dynamic-DNS client (DynDnsTeldavik) and SyncConfiguration against
 * stubs/teldavik-server, started on port 80 for the class with the account kid/secret.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using teldavik.dns;
using teldavik.dns.Config;
using teldavik.dns.Profile;
using Xunit;

namespace SydaDor.Tests
{
    /// <summary>The running server, its folder and the lines it printed (one per request).</summary>
    public class TeldavikServerFixture : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each fixture its own folder; Dispose deletes it with everything
        /// the server wrote into it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "teldavik-srv-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The output handler fills this list on another thread, so code that copies or enumerates
        /// it locks on the list itself, as DynDns_DisabledClientSendsNoRequest does.
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        private readonly Process _server;

        public TeldavikServerFixture()
        {
            TestEnvironment.Init();
            Directory.CreateDirectory(Folder);
            // The server serves this file; DynDns_SyncConfigurationDownloadsAndPrintsServedConfig
            // expects the name "served-config" in what SyncConfiguration prints.
            File.WriteAllText(Path.Combine(Folder, "dnsconfig.current.json"), "{\"data\": {\"name\": \"served-config\"}}");
            var info = new ProcessStartInfo(Path.Combine(TestEnvironment.Root, "stubs", "teldavik-server"),
                "--port 80 --login kid --password secret --folder " + Folder) { UseShellExecute = false, RedirectStandardOutput = true };
            _server = Process.Start(info);
            // The handler is attached before BeginOutputReadLine, so the server's first line is
            // caught. A null Data signals that the stream has ended and is skipped.
            _server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            _server.BeginOutputReadLine();
            // The server prints its first line once port 80 is bound (another server there makes it exit).
            for (int i = 0; i < 100 && !_server.HasExited && Lines.Count == 0; i++)
            {
                // The wait is at most 100 polls of 100 ms, about ten seconds. It ends early if the
                // server exits or prints a line.
                Thread.Sleep(100);
            }
            if (_server.HasExited || Lines.Count == 0)
            {
                // A throw here makes xUnit fail every test of each class that uses this fixture.
                throw new InvalidOperationException("stubs/teldavik-server did not start on port 80");
            }
        }

        public void Dispose()
        {
            // The client is a process-wide singleton that the tests switch on, so it is switched
            // off before its server is killed.
            DynDnsTeldavik.getInstance().Enabled = false;
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xUnit creates the fixture once and shares it among these tests. They also share the
    /// singleton client and ProfileManager, so each test uses its own domain to tell its updates
    /// apart in the server's log.
    /// </summary>
    public class DynDnsTests : IClassFixture<TeldavikServerFixture>
    {
        private readonly TeldavikServerFixture _server;
        private readonly DynDnsTeldavik _client = DynDnsTeldavik.getInstance();

        public DynDnsTests(TeldavikServerFixture server) { _server = server; }

        /// <summary>Points the stored account at domain and sets the client's state.</summary>
        private void setup(string domain, string password, bool enabled)
        {
            // Only the password varies between tests: "secret" matches the server's --password and
            // "wrong" does not, while the login always matches --login.
            ProfileManager pm = ProfileManager.getInstance();
            pm.DynDnsDomain = domain;
            pm.DynDnsLogin = "kid";
            pm.DynDnsPassword = password;
            _client.Enabled = enabled;
        }

        /// <summary>
        /// The server's update log is fetched over HTTP, one "domain address" line per update it
        /// accepted. Empty pieces, such as the one after a trailing newline, are dropped.
        /// </summary>
        private static List<string> updates() =>
            new WebClient().DownloadString(DynDnsTeldavik.BaseUrl + "updates").Split('\n').Where(l => l != "").ToList();

        /// <summary>What Console.WriteLine printed while action ran.</summary>
        [Fact]
        public void DynDns_EnabledClientUpdatesDomainWithMachineAddress()
        {
            setup("first.example", "secret", true);
            _client.RetrieveExternalIp(true, false);
            Assert.Contains("first.example 127.0.0.1", updates());
        }

        [Fact]
        public void DynDns_UnchangedAddressIsSentOnlyWhenForced()
        {
            setup("second.example", "secret", true);
            _client.RetrieveExternalIp(true, false);
            // The count is taken after a first send. A second unforced call with the same address
            // must add nothing, and the forced call must add exactly one line. For example, with 3
            // lines, Skip(3).Single() needs a 4th and last line.
            int count = updates().Count;
            _client.RetrieveExternalIp(true, false);
            Assert.Equal(count, updates().Count);
            _client.RetrieveExternalIp(true, true);
            Assert.Equal("second.example 127.0.0.1", updates().Skip(count).Single());
        }

        [Fact]
        public void DynDns_WrongPasswordIsReportedNotThrown()
        {
            setup("refused.example", "wrong", true);
            // Record.Exception returns null only if the call did not throw. The refused login must
            // therefore show up only as the printed "badauth" answer.
            string output = TestEnvironment.ConsoleOutput(() => Assert.Null(Record.Exception(() => _client.RetrieveExternalIp(true, true))));
            Assert.Contains("badauth", output);
            Assert.DoesNotContain(updates(), l => l.StartsWith("refused.example"));
        }

        [Fact]
        public void DynDns_DisabledClientSendsNoRequest()
        {
            setup("disabled.example", "secret", false);
            // This is the number of server lines before this test, so only the requests that
            // follow are examined.
            int mark = _server.Lines.Count;
            _client.RetrieveExternalIp(true, true);
            // The server prints one line per request, in order. Once this request's line appears,
            // any request the client sent before it has already been printed.
            updates(); // the server prints this request after any the client sent
            Func<string[]> since = () => { lock (_server.Lines) return _server.Lines.Skip(mark).ToArray(); };
            // Output arrives asynchronously, so the loop waits up to 50 × 100 ms for the line of
            // the updates request.
            for (int i = 0; i < 50 && !since().Any(l => l.Contains("/teldavik-dns/updates")); i++) Thread.Sleep(100);
            // The check allows neither an update for the domain nor an address lookup on
            // /teldavik-dns/ip.
            Assert.DoesNotContain(since(), l => l.Contains("disabled.example") || l.Contains("/teldavik-dns/ip"));
        }

        [Fact]
        public void DynDns_SyncConfigurationDownloadsAndPrintsServedConfig()
        {
            // The download relies on the fixture's server and on the file its constructor wrote.
            string output = TestEnvironment.ConsoleOutput(() => new SyncConfiguration().testForNewConfiguration());
            Assert.Contains("served-config", output);
        }
    }
}
