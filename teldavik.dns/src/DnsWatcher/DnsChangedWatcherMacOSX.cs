/*
 * Watches macOS's network preferences file, which the system rewrites on every change of the DNS
 * settings, and raises OnDnsChangedEvent. The changes that arrive together (a rewrite is several
 * file events) are buffered for a moment and reported once, with their kinds combined; only the
 * kinds in ChangeTypes count.
 */
using System;
using System.IO;
using System.Timers;

namespace teldavik.dns.DnsWatcher
{
    public class DnsChangedWatcherMacOSX
    {
        public const string PreferencesFile = "/Library/Preferences/SystemConfiguration/preferences.plist";

        /// <summary>
        /// How long file events are gathered before one DNS change is reported.
        /// </summary>
        protected const double BufferMilliseconds = 300;

        protected static DnsChangedWatcherMacOSX s_dnsChangedWatcher = null;
        protected FileSystemWatcher _watcher = null;
        protected Timer _timer;
        protected BufferedChangeTypes _buffered = BufferedChangeTypes.None;
        protected BufferedChangeTypes _changeTypes = BufferedChangeTypes.All;

        public event EventHandler<DnsChangedEventArgs> OnDnsChangedEvent;

        public static DnsChangedWatcherMacOSX getInstance()
        {
            if (s_dnsChangedWatcher == null)
            {
                s_dnsChangedWatcher = new DnsChangedWatcherMacOSX();
            }
            return s_dnsChangedWatcher;
        }

        protected DnsChangedWatcherMacOSX()
        {
            _timer = new Timer(BufferMilliseconds);
            _timer.AutoReset = false;
            _timer.Elapsed += (sender, e) => raise();
        }

        /// <summary>
        /// The kinds of file change that are reported.
        /// </summary>
        public BufferedChangeTypes ChangeTypes
        {
            get { return _changeTypes; }
            set { _changeTypes = value; }
        }

        /// <summary>
        /// Starts watching; the preferences folder is created when the system has none yet.
        /// </summary>
        public void start()
        {
            if (_watcher != null)
            {
                return;
            }
            string folder = Path.GetDirectoryName(PreferencesFile);
            Directory.CreateDirectory(folder);
            _watcher = new FileSystemWatcher(folder, Path.GetFileName(PreferencesFile));
            _watcher.Changed += (sender, e) => buffer(BufferedChangeTypes.Changed);
            _watcher.Created += (sender, e) => buffer(BufferedChangeTypes.Created);
            _watcher.Deleted += (sender, e) => buffer(BufferedChangeTypes.Deleted);
            _watcher.Renamed += (sender, e) => buffer(BufferedChangeTypes.Renamed);
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Stops watching; changes buffered but not yet reported are dropped.
        /// </summary>
        public void stop()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }
            lock (_timer)
            {
                _timer.Stop();
                _buffered = BufferedChangeTypes.None;
            }
        }

        protected void buffer(BufferedChangeTypes changeType)
        {
            lock (_timer)
            {
                if ((changeType & _changeTypes) == BufferedChangeTypes.None || _watcher == null)
                {
                    return;
                }
                _buffered |= changeType;
                _timer.Stop();
                _timer.Start();
            }
        }

        protected void raise()
        {
            BufferedChangeTypes changes;
            lock (_timer)
            {
                changes = _buffered;
                _buffered = BufferedChangeTypes.None;
            }
            if (changes != BufferedChangeTypes.None)
            {
                OnDnsChangedEvent?.Invoke(this, new DnsChangedEventArgs(changes));
            }
        }
    }
}
