/*
 * The app's start jobs, each run as the built program (one menu-app process per job, with the
 * background service) on a stored configuration in a temporary HOME: the child and the parent
 * start, logging in as the only child without a dialog, quitting, answering an outside DNS
 * change, and the service alone.
 */
using System.Linq;
using Xunit;

namespace SydaDor.Tests
{
    public class AppStartTests
    {
        /// <summary>The line `show menu` printed for an item.</summary>
        private static string item(AppRunner r, string name)
        {
            // Takes the last matching line so a later `show menu` gives the newest state; it
            // throws when no line matches, which is why each test first waits for quitItem.
            return r.Output.Split('\n').Last(l => l.StartsWith("  " + name + " = "));
        }

        [Fact]
        public void ChildStartFiltersAndLocksTheMenu()
        {
            // Stored with true starts as the child Mia; the expected texts are German because the
            // runner sets LANG to de_DE.
            using (AppRunner r = AppRunner.Stored(true, 1, "", "a"))
            {
                r.Start("", "show menu\n");
                Assert.True(r.WaitFor("quitItem"), r.Output);
                Assert.Contains("status item: ", r.Output);
                Assert.Contains("notification: SydaDor | Angemeldet als Mia", r.Output);
                // A child may neither quit nor open the settings, and the uninstall item is hidden
                // rather than only disabled.
                Assert.EndsWith("[disabled]", item(r, "quitItem"));
                Assert.EndsWith("[disabled]", item(r, "settingsItem"));
                Assert.EndsWith("[hidden]", item(r, "mnuDeinstall"));
                // Polled because the background service, a separate process, sets the servers some
                // time after the menu app starts.
                Assert.True(AppRunner.Poll(() => r.WiFi.Contains("192.0.2.11")), r.WiFi);
            }
        }

        [Fact]
        public void ParentStartRestoresTheDefaultServers()
        {
            using (AppRunner r = AppRunner.Stored(false, 1, "", "a"))
            {
                r.Sh("networksetup", "-setdnsservers Wi-Fi 192.0.2.11");
                r.Start("", "show menu\n");
                Assert.True(r.WaitFor("quitItem"), r.Output);
                Assert.Equal("  quitItem = Beenden", item(r, "quitItem"));
                Assert.Equal("  mnuDeinstall = Deinstallieren", item(r, "mnuDeinstall"));
                Assert.EndsWith("[disabled]", item(r, "logAdminItem"));
                Assert.True(AppRunner.Poll(() => r.WiFi.Trim() == "10.1.1.1"), r.WiFi);
            }
        }

        [Fact]
        public void ChildLoginWithOneProfileNeedsNoDialog()
        {
            using (AppRunner r = AppRunner.Stored(false, 1, "", "a"))
            {
                // Mia is the only child profile, so choosing the child login switches to her at
                // once; no output line with window: means no dialog opened.
                r.Start("", "menu logChildItem\nshow menu\n");
                Assert.True(r.WaitFor("Angemeldet als Mia"), r.Output);
                Assert.True(r.WaitFor("quitItem = Beenden [disabled]"), r.Output);
                Assert.DoesNotContain("window:", r.Output);
                Assert.True(AppRunner.Poll(() => r.WiFi.Contains("192.0.2.11")), r.WiFi);
            }
        }

        [Fact]
        public void QuitIsRefusedForAChildAndAllowedForTheParent()
        {
            using (AppRunner child = AppRunner.Stored(true, 1, "", "a"))
            {
                var p = child.Start("", "menu quitItem\nshow menu\n");
                Assert.True(child.WaitFor("quitItem"), child.Output);
                // Still running after one second and no terminate line show that the child's quit
                // request was ignored.
                Assert.False(p.WaitForExit(1000));
                Assert.DoesNotContain("terminate", child.Output);
            }
            // The runners are used one after the other because both services use the same fixed
            // address and port, and StartService would otherwise find the first one.
            using (AppRunner parent = AppRunner.Stored(false, 1, "", "a"))
            {
                var p = parent.Start("", "menu quitItem\n");
                Assert.True(parent.WaitFor("terminate"), parent.Output);
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void OutsideDnsChangeIsUndoneForAChild()
        {
            using (AppRunner r = AppRunner.Stored(true, 1, "", "a"))
            {
                r.Start("");
                // Waits for the child servers first; otherwise the later poll could pass before
                // any outside change was undone.
                Assert.True(AppRunner.Poll(() => r.WiFi.Contains("192.0.2.11")), r.WiFi);
                r.Sh("networksetup", "-setdnsservers Wi-Fi 9.9.9.9");
                Assert.True(AppRunner.Poll(() => r.WiFi.Contains("192.0.2.11")), r.WiFi);
            }
        }

        [Fact]
        public void ServiceAloneShowsNoStatusItem()
        {
            // A bare runner has no config.dat and starts only the service; the one-second sleep
            // gives it time to print before the check.
            using (var r = new AppRunner())
            {
                r.StartService();
                System.Threading.Thread.Sleep(1000);
                Assert.DoesNotContain("status item:", r.Output);
            }
        }
    }
}
