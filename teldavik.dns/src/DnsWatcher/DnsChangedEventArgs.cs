/*
 * Event data of DnsChangedWatcherMacOSX.OnDnsChangedEvent: the kinds of change seen together.
 */
using System;

namespace teldavik.dns.DnsWatcher
{
    public class DnsChangedEventArgs : EventArgs
    {
        protected BufferedChangeTypes _changeTypes;

        public DnsChangedEventArgs(BufferedChangeTypes changeTypes)
        {
            _changeTypes = changeTypes;
        }

        public BufferedChangeTypes ChangeTypes
        {
            get { return _changeTypes; }
        }
    }
}
