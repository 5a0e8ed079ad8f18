using System;
using System.Timers;

namespace teldavik.dns.DnsWatcher
{
    /// <summary>
    /// Flag values that combine bitwise, with All equal to the union of the four.
    /// </summary>
    [Flags]
    public enum BufferedChangeTypes
    {
        None = 0,
        Changed = 1,
        Created = 2,
        Deleted = 4,
        Renamed = 8,
        All = 15
    }
}
