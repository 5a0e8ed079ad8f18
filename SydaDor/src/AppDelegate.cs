/*
 * Application delegate that stores itself in a static field when it is constructed, so other code
 * such as AppController can reach it without an outlet. It also decides whether a quit request may
 * go through. In menu-bar mode a quit is cancelled while a child profile is active. In daemon
 * mode, or while a parent is logged in, the app quits at once.
 */
using AppKit;
using Foundation;

namespace SydaDor
{
    public partial class AppDelegate : NSApplicationDelegate
    {
        /// <summary>
        /// Set by the constructor and stays null until AppKit creates the delegate.
        /// </summary>
        static AppDelegate _appDelegate;
        public static AppDelegate appDelegate {
            get {
                return _appDelegate;
            }
        }

        public AppDelegate()
        {
            _appDelegate = this;
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
        }

        private void RequestInputMonitoringPermission()
        {
        }

        private NSObject globalMonitor;
        private void RegisterGlobalShortcut()
        {
            // Cmd + key code 38 opens the main menu
            globalMonitor = NSEvent.AddGlobalMonitorForEventsMatchingMask(NSEventMask.KeyDown, (NSEvent e) => {
                var flags = e.ModifierFlags;
                if ((flags & NSEventModifierMask.CommandKeyMask) != 0 && e.KeyCode == 38)
                {
                    var mainMenu = NSApplication.SharedApplication.MainMenu;
                    mainMenu.AccessibilityPerformShowMenu();
                }
            });
        }

        /// <summary>
        /// The daemon never blocks quitting. If CurrentProfile is null, the comparison is null ==
        /// false, which is false, so quitting is allowed and Now is returned.
        /// </summary>
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
        {
            if (!AppController.getInstance().isDaemon)
            {
                if (teldavik.dns.Profile.ProfileManager.getInstance().CurrentProfile?.isParentMode == false)
                {
                    return NSApplicationTerminateReply.Cancel;
                }
            }
            return NSApplicationTerminateReply.Now;
        }
    }
}
