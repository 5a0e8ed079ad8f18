/*
 * The first-run Setup, Login, AdminLogin and PasswordRecover windows and their easy-language
 * buttons, each job run as the built program with a command script.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using teldavik.dns.Profile;
using Xunit;

namespace SydaDor.Tests
{
    public class SetupAndLoginWindowsTests
    {
        /// <summary>A German text of AppResources.resx, as it is stored (line breaks as \n).</summary>
        private static string res(string key)
        {
            // The resx file is loaded again on every call and the first data element with the name
            // is taken. First throws if the key is missing.
            return XDocument.Load(Path.Combine(TestEnvironment.Root, "SydaDor", "src", "AppResources.resx")).Root
                .Elements("data").First(d => (string)d.Attribute("name") == key).Element("value").Value;
        }

        /// <summary>The stored configuration at a path, read by a fresh manager.</summary>
        /// <summary>A runner; stored: the children Mia (6, no password, start profile) and Ben (12,
        /// "pw"), own question "Hund?" with answer "Bello", and what AppRunner.Stored adds.</summary>
        private static AppRunner app()
        {
            // The AppRunner.Stored arguments are used as they stand; the lambda adds Ben with "pw"
            // at FromYear12.
            return AppRunner.Stored(true, 0, "Hund?", "Bello", pm => pm.addProfile("Ben", "pw", Profile.AgeDefinition.FromYear12));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void SetupChecksTheInputAndCreatesTheFirstChild(int restartOrCancel)
        {
            // A runner without a stored configuration, so the app opens Setup first.
            using (AppRunner r = new AppRunner())
            {
                // Each "1" answers an alert. The six alerts come from a missing licence, a missing
                // privacy consent, the too short "ab", "abc" without confirmation, unchecking
                // autostart, and the restart question. restartOrCancel answers the restart
                // question.
                var p = r.Start("", "click doneBtn\n1\ncheck btnLicenceAggreed on\nclick doneBtn\n1\n" +
                    "check btnDatapolicyAggreed on\ntype adminPassword ab\ntype adminPasswordConfirm ab\nclick doneBtn\n1\n" +
                    "type adminPassword abc\nclick doneBtn\n1\ntype adminPasswordConfirm abc\ncheck btnAutostart off\n1\n" +
                    "select securityQuestion 0\ntype ownQuestion Hund?\ntype answer Bello\nselect age 3\nclick doneBtn\n" + restartOrCancel + "\n");
                // With 1 the app ends and relaunches; with 2 it keeps running until its status
                // item appears.
                Assert.True(r.WaitFor(restartOrCancel == 1 ? "terminate" : "status item:"), r.Output);
                string log = Path.Combine(r.Home, "open.log"); // the relaunched app's output
                // The relaunched app writes to open.log, and its status item must appear there
                // too.
                Assert.True(restartOrCancel == 2 || AppRunner.Poll(() => File.Exists(log) && File.ReadAllText(log).Contains("status item:")));
                string[] alerts = r.Output.Split('\n').Where(l => l.StartsWith("alert: ")).ToArray();
                Assert.Equal(6, alerts.Length);
                Assert.StartsWith("alert: " + res("license_message"), alerts[0]);
                Assert.StartsWith("alert: " + res("dataprivacy_message"), alerts[1]);
                Assert.Contains(res("passw_to_short"), alerts[2]);
                Assert.Contains(res("passw_confirm"), alerts[3]);
                Assert.StartsWith("alert: " + res("restart_message"), alerts[5]);

                TestProfileManager pm = TestEnvironment.Load(r.ConfigFile);
                // The age index 3 selected in Setup is stored as FromYear16.
                Assert.Equal(Profile.AgeDefinition.FromYear16, pm.ProfilesList.Single().age);
                Assert.Equal("0|Hund?|Bello", pm.questionIndex + "|" + pm.ownQuestion + "|" + pm.answer);
                // The stored password is "abc", not the rejected "ab".
                Assert.True(pm.parentLogin("abc"));
                if (restartOrCancel == 1)
                {
                    // The relaunch opens the bundle as a new instance with open -n.
                    Assert.Contains("open: -n " + r.Bundle, r.Output);
                    Assert.True(p.WaitForExit(10000));
                }
                else
                {
                    // With 2 the running app logs in as the newly created default child.
                    Assert.True(r.WaitFor("notification: SydaDor | " + string.Format(res("logged_in_as"), res("default_new_child"))), r.Output);
                }
            }
        }

        [Fact]
        public void SetupCancelQuits()
        {
            using (AppRunner r = new AppRunner())
            {
                var p = r.Start("", "click cancel\n");
                Assert.True(r.WaitFor("terminate"), r.Output);
                Assert.True(p.WaitForExit(10000));
                // Cancelling Setup must leave no configuration file behind.
                Assert.False(File.Exists(r.ConfigFile));
            }
        }

        [Fact]
        public void ChildLoginShakesOnAWrongPassword()
        {
            using (AppRunner r = app())
            {
                // Mia is the start profile. Index 1 selects Ben, who is tried first with a wrong
                // password and then with "pw".
                r.Start("", "menu logChildItem\nshow\nselect loginCombobox 1\ntype passwordText falsch\nclick ok\nshow\n" +
                    "type passwordText pw\nclick ok\n");
                Assert.True(r.WaitFor("window: Login closed"), r.Output);
                Assert.Contains("loginCombobox = Mia | #0 of [Mia, Ben]", r.Output);
                // The regex requires that the wrong password animates the window and empties the
                // password field before the window closes.
                Assert.Matches("(?s)animate: Login\n.*  passwordText = \n.*window: Login closed", r.Output);
                Assert.True(r.WaitFor("notification: SydaDor | " + string.Format(res("logged_in_as"), "Ben")), r.Output);
            }
        }

        [Fact]
        public void ParentLoginRestoresTheDefaultServers()
        {
            using (AppRunner r = app())
            {
                var p = r.Start("");
                // Starting as child Mia switches Wi-Fi to the child servers, so the test polls for
                // 192.0.2.11.
                Assert.True(AppRunner.Poll(() => r.WiFi.Contains("192.0.2.11")), r.WiFi);
                System.Threading.Thread.Sleep(1500); // the watcher's answer to the child's change
                // The wrong password "nein" comes before "secret", as the animate line checked
                // below requires.
                p.StandardInput.Write("menu logAdminItem\ntype passwordText nein\nclick ok\ntype passwordText secret\nclick ok\nshow menu\n");
                p.StandardInput.Flush();
                Assert.True(r.WaitFor("quitItem"), r.Output);
                Assert.Matches("(?s)animate: AdminLogin\n.*window: AdminLogin closed", r.Output);
                Assert.Contains("notification: SydaDor | " + res("logged_in_as_parent"), r.Output);
                Assert.Contains("  quitItem = Beenden\n", r.Output + "\n");
                // The parent login must give Wi-Fi back its 10.1.1.1.
                Assert.True(AppRunner.Poll(() => r.WiFi.Trim() == "10.1.1.1"), r.WiFi);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ForgottenPasswordIsReplaced(bool useSupportCode)
        {
            using (AppRunner r = app())
            {
                // The token is read from the file before the app starts; the window must print it
                // as the support token.
                string token = TestEnvironment.Load(r.ConfigFile).securityToken;
                // "Hasso" is not the stored answer, so the first attempt only animates the window
                // and "secret" stays valid.
                var p = r.Start("", "menu logAdminItem\nclick forgotPassword\nshow\ntype answer Hasso\ntype password neu\nclick done\n");
                Assert.True(r.WaitFor("animate: PasswordRecover"), r.Output);
                Assert.Contains("  securityQuestion = Hund?\n", r.Output);
                Assert.Contains("Support Token : " + token, r.Output);
                Assert.True(TestEnvironment.Load(r.ConfigFile).parentLogin("secret"));

                // Either the stored answer or the code computed from the token replaces the
                // password.
                string answer = useSupportCode ? TestEnvironment.Load(r.ConfigFile).ComputeTotp(token) : "Bello";
                p.StandardInput.Write("type answer " + answer + "\ntype password neu\nclick done\nmenu logAdminItem\ntype passwordText neu\nclick ok\n");
                p.StandardInput.Flush();
                Assert.True(r.WaitFor("notification: SydaDor | " + res("logged_in_as_parent")), r.Output);
                Assert.Contains("window: PasswordRecover closed", r.Output);
                Assert.True(TestEnvironment.Load(r.ConfigFile).parentLogin("neu"));
            }
        }

        [Theory]
        [InlineData("Setup", "")]
        [InlineData("Login", "menu logChildItem\n")]
        [InlineData("AdminLogin", "menu logAdminItem\n")]
        [InlineData("PasswordRecover", "menu logAdminItem\nclick forgotPassword\n")]
        public void EasyLanguageShowsTheWindowsText(string window, string script)
        {
            // For Setup a fresh runner is used, since Setup only opens without a stored
            // configuration.
            using (AppRunner r = window == "Setup" ? new AppRunner() : app())
            {
                r.Start("", script + "click easyLanguage\nshow\nclick ok\n");
                // The shown text must equal the window's "tooltip." resource through to the end of
                // the line.
                Assert.True(r.WaitFor("  text = " + res("tooltip." + window) + "\n"), r.Output);
                Assert.True(r.WaitFor("window: EasyLanguage closed"), r.Output);
                // EasyLanguage must open directly after the window it belongs to.
                Assert.Contains("window: " + window + " shown\nwindow: EasyLanguage shown", r.Output);
            }
        }
    }
}
