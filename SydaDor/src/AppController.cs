/*
 * Drives the menu-bar app and, when started with the -s argument, the background service. One
 * instance, built by the nib or by getInstance, wires the profile manager, DNS config manager, DNS
 * change watcher and dynamic-DNS client together. Profile changes switch the menu items and apply
 * either the default DNS setup or the child's age DNS. DNS changes made from outside are answered
 * by applying the child's setting again. AwakeFromNib calls onReady, which shows setup on first
 * run or creates the status item and calls start. Menu actions open cached window controllers
 * through showWindow.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using AppKit;
using CoreFoundation;
using Foundation;
using teldavik.dns.Config;
using teldavik.dns.DnsWatcher;
using teldavik.dns.Profile;
using teldavik.dns.Utils;

namespace SydaDor
{
    [Register("AppController")]
    public class AppController : NSObject
    {
        /// <summary>
        /// Passed to onReady. SetupCancelled quits the app, while the other two values both go on
        /// to start the services.
        /// </summary>
        public enum TReadyMode
        {
            NormalStartup,
            SetupCancelled,
            SetupDataConfirmed
        };

        #region Fields
        protected Views.Login.LoginController _loginController = null;
        protected Views.Login.AdminLoginController _adminLoginController = null;
        protected Views.SettingsController _settingsController = null;
        protected Views.AboutController _aboutController = null;
        protected Views.Accessibility.AccessibilityInfoController _accessController = null;
        protected Views.PasswordRecover.PasswordRecoverController _passwordRecoverController = null;
        protected Views.EasyLanguageController _easyLanguageController = null;
        protected NSApplicationDelegate _appDelegate = null;
        protected ProfileManager _profileManager = null;
        /// <summary>
        /// Set by the constructor, so an instance created from the nib is the one getInstance later
        /// returns.
        /// </summary>
        protected static AppController _appController;
        protected DnsConfigManager _dnsConfigManager = null;
        protected teldavik.dns.DnsWatcher.DnsChangedWatcherMacOSX _dnsChangedWatcher = null;
        protected teldavik.dns.DynDnsTeldavik _dynDnsTeldavik = null;
        protected SydaDorDaemonServer _daemonServer = null;
        protected SydaDorDaemonClient _daemonClient = null;
        /// <summary>
        /// Bundle resource folder ending in a path separator. It is passed to setDnsForAge as its
        /// base folder.
        /// </summary>
        protected string _defaultFolderToBundleRessources = "";
        protected System.Resources.ResourceManager _resourceManager;
        /// <summary>
        /// Stays null in daemon mode and while the first-run setup window is shown. It is created
        /// once by onReady.
        /// </summary>
        protected NSStatusItem _statusItem;
        public bool isDaemon
        {
            get
            {
                return _isDaemon;
            }
        }
        /// <summary>
        /// True when the process was launched with -s. In that case the status menu, the profile
        /// manager and the DNS services are not set up.
        /// </summary>
        protected bool _isDaemon = false;
        #endregion Fields

        public bool IsVoiceOverActive {
            get {
                return NSWorkspace.SharedWorkspace.VoiceOverEnabled;
            }
		}

        /// <summary>
        /// Kept for the next text, since speaking goes on after StartSpeakingString returns.
        /// </summary>
        protected NSSpeechSynthesizer _synthesizer = null;

        /// <summary>
        /// Speaks only while VoiceOver is on; otherwise the text is dropped.
        /// </summary>
        public void SpeakText(string text) {
			if (IsVoiceOverActive) {
				if (_synthesizer == null) {
					_synthesizer = new NSSpeechSynthesizer();
				}
				_synthesizer.StartSpeakingString(text);
			}
		}
        public AppController()
        {
            // Check, if Appcontroller is used in context of MenuBarApplication or Daemon (Service)
            string[] args = Foundation.NSProcessInfo.ProcessInfo.Arguments;
            // The -s flag may appear at any position in the arguments; for example, "SydaDor -x
            // -s" gives an index of 2, which is 0 or more, so daemon mode is chosen.
            _isDaemon = Array.IndexOf(args, "-s") >= 0;
            _defaultFolderToBundleRessources = Foundation.NSBundle.MainBundle.ResourcePath + Path.DirectorySeparatorChar.ToString();
            // Registering here means getInstance returns this object even when the nib, rather
            // than getInstance, built it.
            _appController = this;
            _resourceManager = new System.Resources.ResourceManager("SydaDor.AppResources", typeof(AppController).Assembly);
            // The two modes create disjoint sets of services and leave the other set null. The
            // null-conditional calls in start rely on this.
            if (!_isDaemon) // AppController for StatusMenu
            {
                _daemonClient = SydaDorDaemonClient.getInstance();
                _profileManager = ProfileManager.getInstance();
                // Both event handlers are attached here, before start runs any of the managers.
                _profileManager.OnProfileChangedEvent += _profileManager_OnProfileChangedEvent;
                // The localized strings are handed to the profile manager before
                // setupSecurityQuestions runs.
                setupI18nForProfilemanager(); // MultilangBindings
                _profileManager.setupSecurityQuestions();
                _dnsConfigManager = DnsConfigManagerMacOSX.getInstance(DnsConfigManager.RunMode.StatusMenu);
                _dnsChangedWatcher = teldavik.dns.DnsWatcher.DnsChangedWatcherMacOSX.getInstance();
                _dnsChangedWatcher.OnDnsChangedEvent += _dnsChangedWatcher_OnDnsChangedEvent;
                _dynDnsTeldavik = teldavik.dns.DynDnsTeldavik.getInstance();
            } else // AppController for BackgroundApp(Daemon/Service)
            {
                _daemonServer = SydaDorDaemonServer.getInstance();
            }
        }
        /// <summary>
        /// A missing key returns default_value, or, if none was given, a marker text that names the
        /// key. Found text has every literal backslash-n pair turned into a real line break, so a
        /// stored "Line1\nLine2" with a typed backslash becomes two lines.
        /// </summary>
        public string getRessString(string key, string default_value = null)
        {
            string result = _resourceManager.GetString(key);
            if (result == null)
            {
                if (default_value == null)
                {
                    return "key not found - " + key;
                }
                return default_value;
            }
            return result.Replace("\\n", "\n");
        }

        /// <summary>
        /// Copies into one object, for the profile manager, the localized default child name, the
        /// five fixed security questions, the own-question label and the labels for ages 0, 6, 12
        /// and 16. It does nothing in daemon mode, where _profileManager is null.
        /// </summary>
        void setupI18nForProfilemanager()
        {
            if (_profileManager != null)
            {
                teldavik.dns.i18nStrings ress = new teldavik.dns.i18nStrings();
                ress.default_new_child = AppResources.default_new_child;
                ress.sec_question_1 = AppResources.sec_question_1;
                ress.sec_question_2 = AppResources.sec_question_2;
                ress.sec_question_3 = AppResources.sec_question_3;
                ress.sec_question_4 = AppResources.sec_question_4;
                ress.sec_question_5 = AppResources.sec_question_5;
                ress.sec_question_own = AppResources.sec_question_own;
                ress.year0 = AppResources.age_0;
                ress.year6 = AppResources.age_6;
                ress.year12 = AppResources.age_12;
                ress.year16 = AppResources.age_16;
                _profileManager.RessourceStrings = ress;
            }
        }

        static void DebugOutput(string message)
        {
            Console.WriteLine(message);
            System.IO.File.AppendAllText("/tmp/jpdns.log", message);
        }
        void _dnsChangedWatcher_OnDnsChangedEvent(object sender, teldavik.dns.DnsWatcher.DnsChangedEventArgs e)
        {
            // When DNS settings change outside the app, the current child's age DNS is applied
            // again. In parent mode the change is left as it is.
            teldavik.dns.Profile.Profile profile = teldavik.dns.Profile.ProfileManager.getInstance().CurrentProfile;
            if (!profile.isParentMode) {
                _dnsConfigManager?.setDnsForAge(profile.age, _defaultFolderToBundleRessources);
            }
        }
        /// <summary>
        /// Each call is null-conditional, so in daemon mode only the server runs and in menu-bar
        /// mode the server is skipped. Because ?. skips argument evaluation when its target is
        /// null, _profileManager.UseDynDns is never read in daemon mode, where _profileManager is
        /// null.
        /// </summary>
        public void start()
        {
            _daemonServer?.run();
            _dynDnsTeldavik?.start(_profileManager.UseDynDns);
            _dnsChangedWatcher?.start();
            _profileManager?.start();
        }
        /// <summary>
        /// Constructs an instance only if neither the nib nor an earlier call has created one. The
        /// constructor itself stores the new instance.
        /// </summary>
        public static AppController getInstance()
        {
            if (_appController == null)
            {
                _appController = new AppController();
            }
            return _appController;
        }
        /// <summary>
        /// Switches the menu between parent and child state and applies the matching DNS setup. In
        /// child state, quit, settings and uninstall are disabled and uninstall is hidden. The
        /// external IP is refreshed only when dynamic DNS is enabled.
        /// </summary>
        void _profileManager_OnProfileChangedEvent(object sender, ProfileChangedEventArgs e)
        {
            // Accessibility info is available in both states.
            accessItem.Enabled = true;
            if (e.ParentMode)
            {
                logAdminItem.Enabled = false;
                logChildItem.Enabled = true;
                quitItem.Enabled = true;
                settingsItem.Enabled = true;
                mnuDeinstall.Hidden = false;
                mnuDeinstall.Enabled = true;
                // Parent mode lifts the age filter by restoring the default DNS configuration.
                _dnsConfigManager.restoreDefaultConfiguration(false);
                ShowTooltip(AppResources.logged_in_as_parent);
            } else
            {
                logAdminItem.Enabled = true;
                logChildItem.Enabled = true;
                quitItem.Enabled = false;
                settingsItem.Enabled = false;
                mnuDeinstall.Hidden = true;
                mnuDeinstall.Enabled = false;
                ShowTooltip(String.Format(AppResources.logged_in_as, e.Profile.login));
                // The child's age selects the DNS setting, applied relative to the bundle resource
                // folder.
                _dnsConfigManager.setDnsForAge(e.Profile.age, _defaultFolderToBundleRessources, null);

                if(_dynDnsTeldavik.Enabled)
                {
                    _dynDnsTeldavik.RetrieveExternalIp(true, true);
                }
            }
        }
        /// <summary>
        /// Set once ShowTooltip has attached its handlers to the shared notification center.
        /// </summary>
        protected bool _notificationHandlersAttached = false;
        /// <summary>
        /// Puts the message into the profile menu item and posts it as a user notification. If
        /// building or scheduling the notification throws, a modal alert shows the same heading and
        /// text instead.
        /// </summary>
        protected void ShowTooltip(String txtMessage)
        {
            currentProfileItem.Title = txtMessage;
            NSUserNotification notification = null;
            String heading = AppResources.teldavik_dns;
            try
            {
                notification = new NSUserNotification();
                notification.Title = heading;
                notification.InformativeText = txtMessage;
                notification.DeliveryDate = (NSDate) DateTime.Now;
                notification.SoundName = (string) NSUserNotification.NSUserNotificationDefaultSoundName;

                NSUserNotificationCenter notificationCenter = NSUserNotificationCenter.DefaultUserNotificationCenter;
                // The shared center keeps its handlers, so they are attached on the first call only.
                if (!_notificationHandlersAttached) {
                    notificationCenter.DidDeliverNotification += (s, e) => {
                        // Called when the notification is seen by the user
                    };
                    notificationCenter.DidActivateNotification += (s, e) => {
                        // Called when the user clicked/chose the notification
                    };
                    _notificationHandlersAttached = true;
                }
                // Returning true makes the center present the notification even while this app is
                // frontmost.
                notificationCenter.ShouldPresentNotification = (NSUserNotificationCenter c, NSUserNotification n) => {
                    return true; // Always show them
                };

                notificationCenter.ScheduleNotification(notification);
            }
            catch
            {
                // Send alert for macOSX 10.8 and lower
                ShowAlert(txtMessage);
            }
        }
        /// <summary>
        /// Shows the text in a modal alert headed with the app's name.
        /// </summary>
        protected void ShowAlert(String txtMessage)
        {
            NSAlert box = new NSAlert();
            box.MessageText = AppResources.teldavik_dns;
            box.InformativeText = txtMessage;
            box.RunModal();
        }
        public ProfileManager profileManager
        {
            get
            {
                return _profileManager;
            }
        }
        public override void AwakeFromNib()
        {
            // With auto-enabling off, AppKit keeps the Enabled values set in the profile handler
            // instead of validating the items itself.
            statusMenu.AutoEnablesItems = false;

            _appDelegate = AppDelegate.appDelegate;

            // Uninstall stays hidden until a parent logs in.
            if (mnuDeinstall != null)
            {
                mnuDeinstall.Hidden = true;
            }

            // Startup continues from here once the menu outlets are connected.
            onReady();
        }
        public void triggerDynDnsChange(bool enabled)
        {
            _dynDnsTeldavik.Enabled = enabled;
        }

        /// <summary>
        /// Daemon mode skips all UI and goes straight to start.
        /// </summary>
        public void onReady(TReadyMode startMode = TReadyMode.NormalStartup)
        {
            if (startMode == TReadyMode.SetupCancelled)
            {
                NSApplication.SharedApplication.Terminate(this);
            }
            else
            {
                // If activated by daemon: No StatusBar Item + Menu
                if (!_isDaemon)
                {
                    if (_profileManager != null && _profileManager.FirstRun)
                    {
                        // Add to Startup per Dialog (first run = 1x)
                        Views.Setup.SetupController controller = new Views.Setup.SetupController(_dnsConfigManager);
                        // The return skips start, so no service runs while setup is pending.
                        showWindow(controller);
                        return;
                    }
                    else
                    {
                        // The null check keeps a repeated onReady call from adding a second status
                        // bar icon.
                        if (_statusItem == null)
                        {
                            _statusItem = NSStatusBar.SystemStatusBar.CreateStatusItem(20);
                            _statusItem.Menu = statusMenu;
                            _statusItem.Image = AppKit.NSImage.ImageNamed("StatusBarIcon.png");
                            _statusItem.HighlightMode = false;
                        }
                    }
                }
                start();
                // Everything works: SetupDataConfirmed (not needed)/NormalStartup
            }
        }
        /// <summary>
        /// Brings a controller's window in front of every other app. The window joins all Spaces
        /// and full-screen spaces and sits at pop-up-menu level. The app is activated while
        /// ignoring other apps, since a menu-bar app is not otherwise frontmost.
        /// </summary>
        public void showWindow(NSWindowController controller)
        {
            // For move/swipes through monitors + prevent hide on window loss of key
            controller.Window.CollectionBehavior =
                NSWindowCollectionBehavior.CanJoinAllSpaces |
                NSWindowCollectionBehavior.Transient |
                NSWindowCollectionBehavior.FullScreenAuxiliary
            ;
            controller.Window.Level = NSWindowLevel.PopUpMenu;
            controller.Window.MakeKeyAndOrderFront(controller);
            controller.Window.OrderFrontRegardless();
            controller.Window.OrderFront(this);
            controller.ShowWindow(this);
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }
        public void passwordRecoveryDialog()
        {
            // Each dialog controller is created once and reused, while appController is set again
            // on every open.
            if (_passwordRecoverController == null)
            {
                _passwordRecoverController = new Views.PasswordRecover.PasswordRecoverController();
            }
            _passwordRecoverController.appController = this;
            showWindow(_passwordRecoverController);
        }

        //Easy Language Setting
        public void openEasyLanguageDialog(string content)
        {
            if (_easyLanguageController == null)
            {
                _easyLanguageController = new Views.EasyLanguageController();
            }

            _easyLanguageController.appController = this;
            showWindow(_easyLanguageController);
            // The content is set after showWindow, whose access to Window loads the window and its
            // views first.
            _easyLanguageController.setScrollViewData(content);
        }

        [Outlet]
        AppKit.NSMenuItem accessItem { get; set; }

        [Outlet]
        AppKit.NSMenuItem currentProfileItem { get; set; }

        [Outlet]
        AppKit.NSMenuItem logAdminItem { get; set; }

        [Outlet]
        AppKit.NSMenuItem logChildItem { get; set; }

        [Outlet]
        AppKit.NSMenuItem mnuDeinstall { get; set; }

        [Outlet]
        AppKit.NSMenuItem quitItem { get; set; }

        [Outlet]
        AppKit.NSMenuItem settingsItem { get; set; }

        /// <summary>
        /// Menu attached to the status item; the item outlets above belong to it.
        /// </summary>
        [Outlet]
        AppKit.NSMenu statusMenu { get; set; }

        /// <summary>
        /// Opens the About window, creating its controller on first use.
        /// </summary>
        [Action("aboutAction:")]
        void aboutAction(NSObject sender)
        {
            if (_aboutController == null)
            {
                _aboutController = new Views.AboutController();
            }
            _aboutController.appController = this;
            showWindow(_aboutController);
        }

        [Action("accessAction:")]
        void accessAction(NSObject sender)
        {
            if (_accessController == null)
            {
                _accessController = new Views.Accessibility.AccessibilityInfoController();
            }
            _accessController.appController = this;
            showWindow(_accessController);
        }

        /// <summary>
        /// Asks for confirmation, then undoes the protection and moves the app bundle to the user's
        /// Trash. AppKit returns 1000 for the first added button (uninstall) and 1001 for the
        /// second (cancel).
        /// </summary>
        [Action("deinstall:")]
        void deinstall(NSObject sender)
        {
            NSAlert alert = new NSAlert();
            alert.MessageText = AppResources.deinstall_application;
            alert.AlertStyle = NSAlertStyle.Critical;
            alert.InformativeText = AppResources.deinstall_InformativeText;
            alert.AddButton(AppResources.button_deinstall);
            alert.AddButton(AppResources.button_cancel);
            nint returnedResponse = alert.RunModal();

            if (returnedResponse == 1001) //cancel
            {
            }
            else if (returnedResponse == 1000) //ok
            {
                // Stop Watcher on Dns changes
                _dnsChangedWatcher.stop();
                // The watcher was stopped just before this, so its handler does not react to the
                // restore.
                _dnsConfigManager.restoreDefaultConfiguration(false);

                _profileManager.remove_profile_storage("_default_");
                MacOSSpecific.StartAtLogin(NSBundle.MainBundle, false, MacOSSpecific.TContextMode.CtxBundle);

                // The trailing slash is trimmed so the move acts on the bundle folder itself.
                var sourcePath = NSBundle.MainBundle.BundlePath.TrimEnd('/');
                // First URL the file manager gives for the user's Trash folder.
                string folder = NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.TrashDirectory, NSSearchPathDomain.User)[0].Path;
                string targetPath = folder + "/SydaDor.app";
                
                string suffix = "";
                int sequenceNumber = 1;
                // Looks for a free name in the Trash. If SydaDor.app and SydaDor.app.1 are both
                // taken, the loop stops at SydaDor.app.2.
                if (System.IO.Directory.Exists(targetPath))
                {
                    while (System.IO.Directory.Exists(targetPath))
                    {
                        suffix = "." + sequenceNumber.ToString();
                        targetPath = folder + "/SydaDor.app" + suffix;
                        sequenceNumber++;
                    }
                }
                
                // The app terminates only after the move succeeds. If Move throws, an alert shows
                // why and the app keeps running.
                try {
                    System.IO.Directory.Move(sourcePath, targetPath);
                    NSApplication.SharedApplication.Terminate(this);
                } catch (Exception ex) {
                    ShowAlert(ex.Message);
                }
            }
            else
            {

                // we clicked on alternate button
            }
        }

        [Action("logAdminAction:")]
        void logAdminAction(NSObject sender)
        {
            if (_adminLoginController == null)
            {
                _adminLoginController = new Views.Login.AdminLoginController();
            }
            _adminLoginController.appController = this;
            showWindow(_adminLoginController);
        }

        [Action("logChildAction:")]
        void logChildAction(NSObject sender)
        {
            // A standard login without a dialog is tried first. The login window appears only if
            // that login returns false.
            if (!teldavik.dns.Profile.ProfileManager.getInstance().loginStandard())
            {
                if (_loginController == null)
                {
                    _loginController = new Views.Login.LoginController();
                }
                showWindow(_loginController);
            }
        }

        [Action("quitAction:")]
        void quitAction(NSObject sender)
        {
            // Termination goes through AppDelegate.ApplicationShouldTerminate, which refuses it
            // while a child is logged in.
            NSApplication.SharedApplication.Terminate(this);
        }

        [Action("settingsAction:")]
        void settingsAction(NSObject sender)
        {
            if (_settingsController == null)
            {
                _settingsController = new Views.SettingsController();
            }
            _settingsController.appController = this;
            showWindow(_settingsController);
        }

        /// <summary>
        /// Disposes each connected menu outlet and sets it to null, skipping outlets that are
        /// already null.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (currentProfileItem != null) {
                currentProfileItem.Dispose ();
                currentProfileItem = null;
            }

            if (accessItem != null) {
                accessItem.Dispose ();
                accessItem = null;
            }

            if (logAdminItem != null) {
                logAdminItem.Dispose ();
                logAdminItem = null;
            }

            if (logChildItem != null) {
                logChildItem.Dispose ();
                logChildItem = null;
            }

            if (mnuDeinstall != null) {
                mnuDeinstall.Dispose ();
                mnuDeinstall = null;
            }

            if (quitItem != null) {
                quitItem.Dispose ();
                quitItem = null;
            }

            if (settingsItem != null) {
                settingsItem.Dispose ();
                settingsItem = null;
            }

            if (statusMenu != null) {
                statusMenu.Dispose();
                statusMenu = null;
            }
        }
    }
}
