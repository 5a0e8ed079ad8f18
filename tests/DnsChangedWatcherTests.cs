/*
 * DnsChangedWatcherMacOSX: a DNS change made with networksetup is reported while the watcher runs
 * and not after it stopped.
 */
using System.Threading;
using teldavik.dns.DnsWatcher;
using Xunit;

namespace SydaDor.Tests
{
    public class DnsChangedWatcherTests
    {
        [Fact]
        public void ChangesAreReportedOnlyWhileStarted()
        {
            TestEnvironment.Init();
            DnsChangedWatcherMacOSX watcher = DnsChangedWatcherMacOSX.getInstance();
            // The semaphore keeps a count of reports, so a report raised before a Wait is not
            // lost.
            var seen = new SemaphoreSlim(0);
            watcher.OnDnsChangedEvent += (s, e) => seen.Release();
            watcher.start();
            try
            {
                TestEnvironment.Run("networksetup", "-setdnsservers Wi-Fi 10.4.4.4");
                Assert.True(seen.Wait(5000));
            }
            finally
            {
                watcher.stop();
            }
            // Drains every report still counted from the first change, which may come more than
            // once, so the final wait only sees reports made after stop.
            while (seen.Wait(500)) { }
            TestEnvironment.Run("networksetup", "-setdnsservers Wi-Fi 10.5.5.5");
            // Nothing may arrive within 1.5 seconds of a change made while stopped.
            Assert.False(seen.Wait(1500));
        }
    }
}
