/*
 * The Settings, AccessibilityInfo, About and uninstall jobs, each run as the built program (with
 * the background service) on a stored configuration in a temporary HOME that starts as parent:
 * the command script is what a person would do, the checks are what they would see and what
 * was stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using teldavik.dns;
using teldavik.dns.Profile;
using Xunit;

namespace SydaDor.Tests
{
    public class SettingsAndMenuWindowsTests : IClassFixture<TeldavikServerFixture>
    {
        private const string Agent = "Library/LaunchAgents/de.teldavik.SydaDor.plist";
        /// <summary>
        /// This is the process started last by run. It is killed before the next start, so at most
        /// one app started by run is alive.
        /// </summary>
        private Process _last;

        /// <summary>A runner whose stored configuration starts as parent, with the children
        /// Mia (6) and the others given (12), and what AppRunner.Stored adds.</summary>
        private static AppRunner app(params string[] children)
        {
            // Each name passed in is added as a child with AgeDefinition.FromYear12.
            return AppRunner.Stored(false, 1, "", "a", pm => { foreach (string child in children) pm.addProfile(child, "", Profile.AgeDefinition.FromYear12); });
        }

        /// <summary>Ends the app process run started last, runs the script in a new one and waits
        /// until the output after that start holds the text; returns that output.</summary>
        private string run(AppRunner r, string script, string until)
        {
            if (_last != null && !_last.HasExited) _last.Kill();
            // Taking the output length before the start makes both the wait and the returned text
            // cover only the new process. On a timeout the whole output becomes the failure
            // message.
            int mark = r.Output.Length;
            _last = r.Start("", script);
            // If the text never appears, Poll returns false and the assert fails with everything
            // printed so far.
            Assert.True(AppRunner.Poll(() => r.Output.Substring(mark).Contains(until)), r.Output);
            return r.Output.Substring(mark);
        }

        /// <summary>The values `show` printed for a control, in order.</summary>
        private static string[] shown(string output, string name) =>
            output.Split('\n').Where(l => l.StartsWith("  " + name + " = ")).Select(l => l.Substring(name.Length + 5)).ToArray();

        /// <summary>The stored configuration as the app saved it.</summary>
        [Fact]
        public void Settings_ProfilesAreAddedEditedAndRemoved()
        {
            using (AppRunner r = app())
            {
                // Each script line is one command. A bare line such as "Abbrechen" or "Ja" answers
                // the alert open at that moment. Of the three removals the first is cancelled and
                // the other two are confirmed.
                string o = run(r, "menu Einstellungen\nclick btnAddChild\nshow\ntype loginField Max\nselect ageField 3\nshow\n" +
                    "click remove\nAbbrechen\nshow\nclick remove\nJa\nshow\nclick remove\nJa\nshow\nclick doneBtn\n", "Settings closed");
                // The table shows, in order: the added child selected, the child renamed to Max,
                // no change after the cancel, and only Mia after the first confirmed removal. Mia
                // is still there after the second, because the last profile is kept.
                Assert.Equal(new[] { "#1 of [Mia, Kind]", "#1 of [Mia, Max]", "#1 of [Mia, Max]", "#0 of [Mia]", "#0 of [Mia]" },
                    shown(o, "ProfileTableView"));
                // The second show follows "select ageField 3", so the age list must report index
                // 3.
                Assert.StartsWith("#3 of", shown(o, "ageField")[1]);
                // All three removals raise the confirmation alert, including the cancelled one.
                Assert.Equal(3, o.Split('\n').Count(l => l.StartsWith("alert: Profil löschen?")));
                // A fresh load of the saved file must hold exactly one child, Mia.
                Assert.Equal("Mia", TestEnvironment.Load(r.ConfigFile).ProfilesList.Single().login);
            }
        }

        [Fact]
        public void Settings_StartAsChildWithChosenAccountThenAsParent()
        {
            using (AppRunner r = app("Ben"))
            {
                // The radio buttons share the autostart action: its warning takes the "1".
                run(r, "menu Einstellungen\nselect tabView 1\nclick btnStartAsChild\n1\nselect loginAccountCombo 1\nclick doneBtn\n", "Settings closed");
                // This start begins as Ben, as the first run saved. The parent login then allows
                // switching the start back to parent, whose warning again takes the "1".
                Assert.Contains("Angemeldet als Ben", run(r, "menu Als Eltern anmelden\ntype passwordText secret\nclick ok\n" +
                    "menu Einstellungen\nclick btnStartAsParent\n1\nclick doneBtn\n", "Settings closed"));
                // An empty script only kills the previous process and starts a new one, which now
                // announces the parent.
                run(r, "", "Angemeldet als Elternteil");
            }
        }

        [Fact]
        public void Settings_AutostartWritesAndRemovesTheLoginItem()
        {
            // Starts from what Setup leaves, the login item for all users, and puts back what was there.
            string all = "/" + Agent, before = File.Exists(all) ? File.ReadAllText(all) : null;
            // hadFolder decides in the finally block whether to delete only the file or the whole
            // folder the test created.
            bool hadFolder = Directory.Exists(Path.GetDirectoryName(all));
            try
            {
                using (AppRunner r = app())
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(all));
                    // An empty file stands for the all-users login item that Setup leaves.
                    File.WriteAllText(all, "");
                    // Start is called directly rather than run, because the process gets more
                    // input later through StandardInput.
                    var p = r.Start("", "menu Einstellungen\ncheck btnAutostart off\nOK\nshow\ncheck btnAutostart on\nshow\n");
                    Assert.True(r.WaitFor("btnAutostart = on"), r.Output);
                    Assert.Equal(new[] { "off", "on" }, shown(r.Output, "btnAutostart"));
                    // Switching autostart off removed the all-users item. Switching it on wrote a
                    // per-user item under Home that calls /usr/bin/open.
                    Assert.False(File.Exists(all));
                    Assert.Contains("/usr/bin/open", File.ReadAllText(Path.Combine(r.Home, Agent)));
                    p.StandardInput.Write("check btnAutostart off\nOK\nclick doneBtn\n");
                    p.StandardInput.Flush();
                    Assert.True(r.WaitFor("Settings closed"), r.Output);
                    // Each of the two switch-offs raised its own "Ohne Autostart" alert.
                    Assert.Equal(2, r.Output.Split('\n').Count(l => l.StartsWith("alert: SydaDor | Ohne Autostart")));
                    Assert.False(File.Exists(Path.Combine(r.Home, Agent)));
                }
            }
            finally
            {
                // An earlier file gets its content back; otherwise only what this test created is
                // removed.
                if (before != null) File.WriteAllText(all, before);
                else if (hadFolder) File.Delete(all);
                else Directory.Delete(Path.GetDirectoryName(all), true);
            }
        }

        [Fact]
        public void Settings_QuestionAnswerAdminPasswordAndIPv6AreSaved()
        {
            using (AppRunner r = app())
            {
                // Question 2 hides the own-question field and question 0 shows it. The script then
                // saves the settings, logs in as a child, and logs back in as parent with the new
                // password "neu".
                string o = run(r, "menu Einstellungen\nselect securityQuestion 2\nshow\nselect securityQuestion 0\nshow\n" +
                    "type ownQuestion Wie heißt der Hund?\ntype answer Rex\ntype adminPassword neu\ncheck ipv6 off\nclick doneBtn\n" +
                    "menu Als Kind anmelden\nmenu Als Eltern anmelden\ntype passwordText neu\nclick ok\n", "AdminLogin closed");
                // The " [hidden]" entry is for question 2 and the empty entry for question 0.
                Assert.Equal(new[] { " [hidden]", "" }, shown(o, "ownQuestion"));
                // The two parent notifications come from the app's start as parent and from the
                // login with "neu".
                Assert.Equal(2, o.Split('\n').Count(l => l == "notification: SydaDor | Angemeldet als Elternteil"));
                TestProfileManager pm = TestEnvironment.Load(r.ConfigFile);
                Assert.Equal(new object[] { 0, "Wie heißt der Hund?", "Rex", false },
                    new object[] { pm.questionIndex, pm.ownQuestion, pm.answer, pm.useIPv6 });
            }
        }

        [Fact]
        public void Settings_DynDnsPanelValuesAndClient()
        {
            using (AppRunner r = app())
            {
                // Three clicks on useDynDNS hide, show and hide the panel, with the third click
                // turning it back on before the fields are typed. The account "kid"/"secret"
                // matches the fixture's server.
                string o = run(r, "menu Einstellungen\nselect tabView 4\nshow\nclick useDynDNS\nshow\nclick useDynDNS\nshow\n" +
                    "click useDynDNS\ntype txtDynDnsAccount kid\ntype dynDnsPassword secret\ntype dynDnsDomain settings.example\n" +
                    "select dynDnsInterval 5\nclick doneBtn\nmenu Als Kind anmelden\n", "Angemeldet als Mia");
                Assert.Equal(new[] { "(NSView) [hidden]", "(NSView)", "(NSView) [hidden]" }, shown(o, "DynDnsView"));
                TestProfileManager pm = TestEnvironment.Load(r.ConfigFile);
                Assert.Equal(new object[] { true, "kid", "secret", "settings.example", 5 },
                    new object[] { pm.UseDynDns, pm.DynDnsLogin, pm.DynDnsPassword, pm.DynDnsDomain, pm.DynDnsInterval });
                // After the child login the app's own client must send an update for the saved
                // domain to the fixture's server, so the test polls its log.
                Assert.True(AppRunner.Poll(() => new WebClient().DownloadString(DynDnsTeldavik.BaseUrl + "updates")
                    .Contains("settings.example 127.0.0.1")));
            }
        }

        [Fact]
        public void AccessibilityInfo_OpensSystemSettingsAndEasyLanguage()
        {
            using (AppRunner r = app())
            {
                // The wait ends on "text = ", which only show prints once the easy-language window
                // is open.
                string o = run(r, "menu Barrierefreiheit\nclick accessibility\nclick easyLanguage\nshow\n", "text = ");
                Assert.Contains("open: x-apple.systempreferences:com.apple.preference.universalaccess", o);
                Assert.StartsWith("Hier finden Sie Hilfen zur Barrierefreiheit.", shown(o, "text")[0]);
            }
        }

        [Fact]
        public void About_MenuItemOpensTheWindow()
        {
            using (AppRunner r = app())
            {
                // The wait ends on the "name = SydaDor" line that show prints.
                Assert.Contains("window: About shown", run(r, "menu Über SydaDor\nshow\n", "name = SydaDor"));
            }
        }

        [Fact]
        public void Uninstall_CancelKeepsAllAndUninstallRemovesAll()
        {
            using (AppRunner r = app())
            {
                // A SydaDor.app already sits in the Trash, so the moved bundle must take the name
                // SydaDor.app.1.
                Directory.CreateDirectory(Path.Combine(r.Home, ".Trash", "SydaDor.app"));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(r.Home, Agent)));
                File.WriteAllText(Path.Combine(r.Home, Agent), "");
                var p = r.Start("", "menu Deinstallieren\nAbbrechen\nshow menu\n");
                Assert.True(r.WaitFor("mnuDeinstall = "), r.Output);
                r.Sh("networksetup", "-setdnsservers Wi-Fi 192.0.2.77");
                // The cancel must have left the configuration, the login item and the bundle in
                // place.
                Assert.True(File.Exists(r.ConfigFile) && File.Exists(Path.Combine(r.Home, Agent)) && Directory.Exists(r.Bundle));
                p.StandardInput.Write("menu Deinstallieren\nDeinstallieren\n");
                p.StandardInput.Flush();
                // The test allows up to 20 s for the process to exit, and the output must also
                // show "terminate".
                Assert.True(p.WaitForExit(20000) && r.WaitFor("terminate"), r.Output);
                // r.WiFi runs in the bundle folder, gone now.
                Assert.Equal("10.1.1.1", TestEnvironment.Run("networksetup", "-getdnsservers Wi-Fi").Trim());
                Assert.False(Directory.Exists(Path.Combine(r.Home, ".config", "teldavik")));
                Assert.False(File.Exists(Path.Combine(r.Home, Agent)) || Directory.Exists(r.Bundle));
                Assert.True(File.Exists(Path.Combine(r.Home, ".Trash", "SydaDor.app.1", "SydaDor.exe")));
            }
        }
    }
}
