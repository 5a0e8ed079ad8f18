/*
 * Event data of ProfileManager.OnProfileChangedEvent: the profile now logged in and whether it is
 * the parent's.
 */
using System;

namespace teldavik.dns.Profile
{
    public class ProfileChangedEventArgs : EventArgs
    {
        protected bool _parentMode;
        protected Profile _profile;

        public ProfileChangedEventArgs(bool parentMode, Profile profile)
        {
            _parentMode = parentMode;
            _profile = profile;
        }

        /// <summary>
        /// True when the parent logged in, false for a child.
        /// </summary>
        public bool ParentMode
        {
            get { return _parentMode; }
        }

        public Profile Profile
        {
            get { return _profile; }
        }
    }
}
