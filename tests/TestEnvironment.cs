/*
 * What every test shares: no parallel runs (the managers are singletons), a temporary HOME and
 * XDG_CONFIG_HOME instead of the user's folders, stubs/bin first on the PATH, fresh
 * ProfileManagers on that folder or on a stored configuration, and what an action writes to the
 * console.
 */
using System;
using System.IO;
using teldavik.dns;
using teldavik.dns.Profile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydaDor.Tests
{
    public static class TestEnvironment
    {
        private static string s_home;

        /// <summary>The repository's root folder.</summary>
        public static readonly string Root = findRoot();

        private static string findRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "teldavik.dns")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>The bundle resource folder holding dnsconfig.json, ending in a separator.</summary>
        public static string Resources => Path.Combine(Root, "SydaDor", "Resources") + "/";

        /// <summary>Points HOME and XDG_CONFIG_HOME at a temporary folder once; returns it.</summary>
        public static string Init()
        {
            if (s_home == null)
            {
                s_home = Path.Combine(Path.GetTempPath(), "sydador-test-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(s_home);
                Environment.SetEnvironmentVariable("HOME", s_home);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(s_home, ".config"));
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            }
            return s_home;
        }

        /// <summary>The config.dat every manager reads by default.</summary>
        public static string ConfigFile => Path.Combine(Init(), ".config", "teldavik", "dns", "config.dat");

        /// <summary>Runs a program (PATH as set by Init) and returns what it printed.</summary>
        public static string Run(string file, string args)
        {
            Init();
            var info = new System.Diagnostics.ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>A new manager on the stored file; with fresh, the file is deleted first.</summary>
        public static TestProfileManager Manager(bool fresh)
        {
            if (fresh)
            {
                File.Delete(ConfigFile);
            }
            return new TestProfileManager();
        }

        /// <summary>A fresh manager that has read the configuration stored at a path.</summary>
        public static TestProfileManager Load(string path)
        {
            TestProfileManager pm = Manager(true);
            Assert.True(pm.load_serialized(path));
            return pm;
        }

        /// <summary>What the action writes to the console.</summary>
        public static string ConsoleOutput(Action action)
        {
            TextWriter old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); } finally { Console.SetOut(old); }
            return output.ToString();
        }
    }

    /// <summary>ProfileManager with its protected constructor opened and texts set.</summary>
    public class TestProfileManager : ProfileManager
    {
        public TestProfileManager()
        {
            RessourceStrings = new i18nStrings { default_new_child = "Kind", sec_question_own = "own", sec_question_1 = "q1",
                sec_question_2 = "q2", sec_question_3 = "q3", sec_question_4 = "q4", sec_question_5 = "q5" };
        }
    }
}
