/*
 * Runs the built app for the app tests: a copy of SydaDor/bin/<cfg>/net48 in a temporary
 * folder (the bundle; uninstall moves it), a temporary HOME, stubs/bin first on the PATH. It
 * starts the background service (-s) and the menu app with a command script on standard input,
 * collects what they print and, when disposed, kills every process it started and any copy
 * started from the bundle (open -n).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using teldavik.dns.Config;
using teldavik.dns.Profile;

namespace SydaDor.Tests
{
    public sealed class AppRunner : IDisposable
    {
        private readonly List<Process> _processes = new List<Process>();
        private readonly List<string> _lines = new List<string>();

        /// <summary>The temporary HOME and the bundle folder inside it.</summary>
        public readonly string Home, Bundle;

        public AppRunner()
        {
            TestEnvironment.Init();
            string cfg = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
            string built = Path.Combine(TestEnvironment.Root, "SydaDor", "bin", cfg, "net48");
            Home = Path.Combine(Path.GetTempPath(), "sydador-app-" + Guid.NewGuid().ToString("N"));
            Bundle = Path.Combine(Home, "SydaDor.app");
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
            {
                string target = Bundle + file.Substring(built.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>A runner on a stored configuration: Wi-Fi's servers 10.1.1.1 saved as the
        /// default, admin password "secret", the child Mia (6, no password) as start profile, the
        /// question and answer given, what edit adds, a support token, and the background service
        /// running.</summary>
        public static AppRunner Stored(bool startAsChild, int questionIndex, string question, string answer,
            Action<TestProfileManager> edit = null)
        {
            var r = new AppRunner();
            try
            {
                r.Sh("networksetup", "-setdnsservers Wi-Fi 10.1.1.1");
                TestProfileManager pm = TestEnvironment.Manager(true);
                pm.createInitialProfilFromSetup(DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.Daemon),
                    "secret", Profile.AgeDefinition.FromYear6, false, startAsChild, questionIndex, question, answer);
                pm.ProfilesList[0].login = "Mia";
                pm.StartAsChildIndex = 0;
                edit?.Invoke(pm);
                pm.save_serialized();
                pm = TestEnvironment.Manager(false); // loading it gives the configuration its support token
                Directory.CreateDirectory(Path.GetDirectoryName(r.ConfigFile));
                pm.save_serialized(r.ConfigFile);
                r.StartService();
            }
            catch
            {
                r.Dispose();
                throw;
            }
            return r;
        }

        /// <summary>The config.dat the app reads.</summary>
        public string ConfigFile => Path.Combine(Home, ".config", "teldavik", "dns", "config.dat");

        /// <summary>What the processes printed so far.</summary>
        public string Output { get { lock (_lines) return string.Join("\n", _lines); } }

        private ProcessStartInfo info(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true,
                RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8, WorkingDirectory = Bundle };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            info.EnvironmentVariables["PATH"] = Path.Combine(TestEnvironment.Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            info.EnvironmentVariables["LANG"] = "de_DE.UTF-8";
            return info;
        }

        /// <summary>Starts SydaDor.exe with arguments; the script goes to its standard input.</summary>
        public Process Start(string args, string script = "")
        {
            var p = Process.Start(info("mono", "\"" + Path.Combine(Bundle, "SydaDor.exe") + "\" " + args));
            _processes.Add(p);
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            p.BeginOutputReadLine();
            p.StandardInput.Write(script);
            p.StandardInput.Flush();
            return p;
        }

        /// <summary>Starts the background service and waits until it accepts connections.</summary>
        public void StartService()
        {
            Start("-s");
            Assert(() => { try { using (new TcpClient(SydaDorDaemonServer.Address, SydaDorDaemonServer.Port)) return true; } catch (SocketException) { return false; } }, "service port");
        }

        /// <summary>Waits until the output holds the text; false after the timeout.</summary>
        public bool WaitFor(string text, int seconds = 20) => Poll(() => Output.Contains(text), seconds);

        /// <summary>Waits for a condition; false after the timeout.</summary>
        public static bool Poll(Func<bool> condition, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
                if (condition()) return true;
            return condition();
        }

        private static void Assert(Func<bool> condition, string what)
        {
            if (!Poll(condition)) throw new TimeoutException(what);
        }

        /// <summary>Runs a program with the app's environment and returns what it printed.</summary>
        public string Sh(string file, string args)
        {
            using (var p = Process.Start(info(file, args)))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>The servers networksetup reports for Wi-Fi.</summary>
        public string WiFi => Sh("networksetup", "-getdnsservers Wi-Fi");

        public void Dispose()
        {
            foreach (var p in _processes)
                try { if (!p.HasExited) p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { }
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                try
                {
                    if (int.TryParse(Path.GetFileName(dir), out pid) && File.ReadAllText(Path.Combine(dir, "cmdline")).Contains(Home))
                        Process.GetProcessById(pid).Kill();
                }
                catch (Exception) { }
            }
            try { Directory.Delete(Home, true); } catch (Exception) { }
        }
    }
}
