/*
 * Event data of ProfileManager.OnSilentModeChangedEvent: the new silent mode.
 */
using System;

namespace teldavik.dns.Profile
{
    /// <summary>
    /// Carries the new value to OnSilentModeChangedEvent handlers; it is set once in the
    /// constructor and only read afterwards.
    /// </summary>
    public class SilentModeChangedEventArgs : EventArgs
    {
        protected bool _silentMode;

        public SilentModeChangedEventArgs(bool silentMode)
        {
            _silentMode = silentMode;
        }

        public bool SilentMode
        {
            get { return _silentMode; }
        }
    }
}
