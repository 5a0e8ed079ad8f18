/*
 * Runs the first-start setup window. The nib's checkboxes, question combo and text fields feed a
 * bound SetupModel. doneAction checks the licence box, the data-policy box and the password, then
 * copies the question index and autostart choice into the model and has it build the first profile
 * through the DnsConfigManager passed in. Cancelling ends with the SetupCancelled ready mode; a
 * confirmed setup ends with SetupDataConfirmed, either from doneAction or from
 * protectFromUninstall. The actions expect the nib outlets to be connected.
 */
using System;
using System.Diagnostics;

using AppKit;
using Foundation;
using Security;



using teldavik.dns.Profile;


using SydaDor.DataModel;

using teldavik.dns.Config;
using teldavik.dns.Utils;

namespace SydaDor.Views.Setup
{
    [Register ("SetupController")]
    public class SetupController : NSWindowController
    {
        /// <summary>
        /// Kept from the constructor only to hand to createInitialProfilFromSetup when setup is
        /// confirmed; it stays null when the controller is made from a handle or a coder.
        /// </summary>
        protected DnsConfigManager _dnsConfigManager;
		/// <summary>
		/// Backing field for the bindable SetupModel property. AwakeFromNib replaces it, and
		/// doneAction writes to it directly once validation has passed.
		/// </summary>
		protected SetupModel _setupModel = null;

        /// <summary>
        /// Text handed to the easy-language dialog; it stays empty unless setupTooltip found the
        /// easyLanguage button.
        /// </summary>
        protected string ressourceForEasyLanguage = "";

        #region Constructors

        // Called when created from unmanaged code
        public SetupController (IntPtr handle) : base (handle)
        {
            
        }
        [Export ("initWithCoder:")]
        public SetupController (NSCoder coder) : base (coder)
        {
            
        }

        /// <summary>
        /// Loads the window from the nib named Setup.
        /// </summary>
        public SetupController (DnsConfigManager dnsConfigManager) : base ("Setup")
        {
            _dnsConfigManager = dnsConfigManager;

        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib();

            // The question combo is filled first. SetupModel is then set through its property, not
            // the field, so the nib's bindings are told about the new model.
            refreshSecurityQuestionComboDataSource ();

            // data model for binding
            SetupModel = new SetupModel(ProfileManager.getInstance());

            // Autostart starts checked, so the warning in autostartCheckbox only appears when the
            // user unchecks it.
            btnAutostart.State = NSCellStateValue.On;
            setupTooltip();

        }

        /**
		 * Tool Tips, will be shown, if you hover the mouse at the button. Set Text per EasyLanguage.
		**/
		protected void setupTooltip()
        {
            // The button is optional in the nib; without it no tooltip is set and the
            // easy-language text stays empty.
            if (easyLanguage != null) {

				ressourceForEasyLanguage = AppController.getInstance().getRessString("tooltip.Setup");

                easyLanguage.ToolTip = AppController.getInstance().getRessString("tooltip.standard");
            }
        }

        protected void refreshSecurityQuestionComboDataSource()
        {
            if (securityQuestion != null) {

                // With UsesDataSource set, the combo takes its items from
                // SecurityQuestionDataSource instead of its own item list. Index 1 is preselected
                // because selectQuestion treats index 0 as the entry that shows ownQuestion, which
                // is why that field starts hidden here.
                securityQuestion.UsesDataSource = true;
                securityQuestion.DataSource = new SecurityQuestionDataSource();
                securityQuestion.SelectItem(1);

                //Hidden, war nicht benutz
                if(ownQuestion != null) {
                    ownQuestion.Hidden = true;
                }
            }
        }

        #endregion

         //strongly typed window accessor
        public new Setup Window
        {
            get { return (Setup)base.Window; }
        }

		#region bindable - Model

		[Export("SetupModel")]
		public SetupModel SetupModel
		{
			get
			{ return _setupModel; }

			set
			{
				// WillChangeValue and DidChangeValue around the assignment raise key-value
				// notifications for the exported SetupModel key, so controls bound through it pick
				// up the new instance.
				WillChangeValue("SetupModel");
				_setupModel = value;
				DidChangeValue("SetupModel");
			}
		}

        #endregion

        /// <summary>
        /// Asks in a sheet whether to lock the app bundle. The call does not block; whatever the
        /// answer, the callback closes the window and reports SetupDataConfirmed.
        /// </summary>
        public void protectFromUninstall ()
        {
            NSBundle bundle = NSBundle.MainBundle;

            var showMessage = new NSAlert () {
                MessageText = AppResources.protect_message,
                AlertStyle = NSAlertStyle.Informational,
                InformativeText = AppResources.protect_info
            };
            // Alert buttons are numbered in the order they are added: cancel returns 1000 and
            // protect returns 1001, which is the value the callback tests.
            showMessage.AddButton (AppResources.button_cancel);
            showMessage.AddButton (AppResources.button_protect);

            showMessage.BeginSheetForResponse (Window, result => {
                if (result == 1001) {
                    var flags = AuthorizationFlags.ExtendRights | AuthorizationFlags.InteractionAllowed | AuthorizationFlags.PreAuthorize;
                    using (var authorization = Authorization.Create (flags)) {
                        // Runs /usr/bin/chflags (the call takes the tool's full path) with the schg
                        // (system immutable) flag on the bundle path, under an authorization that
                        // may ask the user for the rights. The bundle was read before the sheet
                        // was shown, so the callback uses that captured value.
                        authorization.ExecuteWithPrivileges ("/usr/bin/chflags", AuthorizationFlags.Defaults, new string[] { "schg", bundle.BundlePath });
                    }
                }

                // Reached for cancel too, so declining protection still completes setup.
                Window.Close ();
                AppController.getInstance ().onReady (AppController.TReadyMode.SetupDataConfirmed);
            });
        }

        #region Outlets

        [Outlet]
        NSButton btnAutostart { get; set;}

        [Outlet]
        NSButton btnDatapolicyAggreed { get; set;}

        [Outlet]
        NSButton btnLicenceAggreed { get; set;}

        [Outlet]
        NSButton doneBtn { get; set;}

        [Outlet]
        NSButton easyLanguage { get; set;}

		[Outlet]
		NSTextField ownQuestion { get; set;}

        [Outlet]
        NSComboBox securityQuestion { get; set;}

        #endregion

        #region Actions

        [Action ("autostartCheckbox:")]
        void autostartCheckbox (NSObject sender)
        {
            
            // Only the unchecked state warns; the checkbox value itself is read later, in
            // doneAction.
            if(btnAutostart.State == NSCellStateValue.Off){

                MacOSSpecific.ShowNoAutostartWarning(Window, AppResources.teldavik_dns, AppResources.autostart_warning_mac_only);
            }

        }

        [Action ("cancelAction:")]
        void cancelAction (NSObject sender)
        {
			// Unlike doneAction, cancelling creates no profile and tells the app that setup was
			// cancelled.
			Window.Close ();

			// Quit application
			AppController.getInstance().onReady(AppController.TReadyMode.SetupCancelled);
        }

        [Action ("DataPolicy:")]
        void DataPolicy (NSObject sender)
        {
        }

        [Action ("DataPolicyUrl:")]
        void DataPolicyUrl (NSObject sender)
        {
            try {
                
				// Opening the link can throw; the exception is caught and ignored, so the setup
				// window stays as it was.
				Process.Start (AppResources.link_dataprivacy);
                
            } catch (Exception) {
                
            }
        }

        [Action ("doneAction:")]
        void doneAction (NSObject sender)
        {
            // Moving first responder to the button ends editing in any text field still in focus,
            // so its bound value reaches SetupModel before the checks below read it.
            Window.MakeFirstResponder(doneBtn);

			// Each failed check shows a non-blocking sheet with one button and returns. The checks
			// run in a fixed order (licence box, data-policy box, password length, confirmation),
			// so only the first unmet condition is reported per click.
			if (btnLicenceAggreed.State != NSCellStateValue.On) {

				var showMessage = new NSAlert () {
					MessageText = AppResources.license_message,
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = AppResources.license_info
				};
				showMessage.AddButton (AppResources.button_ok);

				showMessage.BeginSheetForResponse (Window, result => {});
				return;
			}
			if (btnDatapolicyAggreed.State != NSCellStateValue.On) {
                var showMessage = new NSAlert () {
					MessageText = AppResources.dataprivacy_message,
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = AppResources.dataprivacy_info
                };
				showMessage.AddButton (AppResources.button_ok);

				showMessage.BeginSheetForResponse (Window, result => {});
                return;
            }

            // A null password or one shorter than three characters is refused: "ab" fails, "abc"
            // passes.
            if (SetupModel.AdminPassword == null || SetupModel.AdminPassword.Length < 3) {

                var showMessage = new NSAlert ()
                {
					MessageText = AppResources.passw_message,
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = AppResources.passw_to_short,
                };
				showMessage.AddButton (AppResources.button_cancel);

				showMessage.BeginSheetForResponse (Window, result => {});
				return;
            }

            // Plain string comparison, so case and whitespace must match exactly.
            if (SetupModel.AdminPassword != SetupModel.AdminPasswordConfirm) {

				var showMessage = new NSAlert () {
					MessageText = AppResources.passw_message,
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = AppResources.passw_confirm,
				};
				showMessage.AddButton (AppResources.button_cancel);

				showMessage.BeginSheetForResponse (Window, result => {});
				return;
            }

            // Read from the combo rather than through a binding; index 0 is the entry that shows
            // the ownQuestion field.
            _setupModel.questionIndex = (int)securityQuestion.SelectedIndex;

            _setupModel.Autostart = btnAutostart.State == NSCellStateValue.On;

			// The profile is created before the restart prompt, so it already exists whichever
			// button is chosen below.
			_setupModel.createInitialProfilFromSetup (_dnsConfigManager);

			// restart! bei Änderung von switch.off / switch.on loginMode
			using (var showMessage = new NSAlert ()) {
				showMessage.MessageText = AppResources.restart_message;
				showMessage.AlertStyle = NSAlertStyle.Informational;
				showMessage.InformativeText = AppResources.restart_info;
				showMessage.AddButton (AppResources.button_restart);
				showMessage.AddButton (AppResources.button_cancel);

				// RunModal blocks until a button is pressed. Restart was added first and returns
				// 1000; cancel returns 1001. Only cancel closes the window and confirms setup;
				// restart hands over to ExecuteRestart.
				var result = showMessage.RunModal ();
				if (result == 1001) {

                    Window.Close();

					AppController.getInstance ().onReady (AppController.TReadyMode.SetupDataConfirmed);
				}
				else if (result == 1000) {

					// restart!
					MacOSSpecific.getInstance ().ExecuteRestart ();
				}
			}
		}

        [Action ("easyLanguageAction:")]
		void easyLanguageAction (NSObject sender)
        {
            // Passes the text setupTooltip stored, which is empty if the button outlet was
            // missing.
            AppController.getInstance ().openEasyLanguageDialog (ressourceForEasyLanguage);
        }

		[Action ("LizenzAgreement:")]
		void LizenzAgreement (NSObject sender)
		{
		}

		[Action ("LizenzeUrl:")]
		void LizenzeUrl (NSObject sender)
		{
			try {

				Process.Start (AppResources.link_license);

			} catch (Exception) {

			}
		}

        [Action ("selectQuestion:")]
        void selectQuestion (NSObject sender)
        {
			// Index 0 shows and enables the own-question field. Any other index hides it, clears
			// what was typed and disables it.
			if (securityQuestion.SelectedIndex == 0) {

				ownQuestion.Hidden = false;
				ownQuestion.Enabled = true;
            } else {
                
				ownQuestion.Hidden = true;
				ownQuestion.StringValue = "";
				ownQuestion.Enabled = false;
            }
        }

        #endregion

        void ReleaseDesignerOutlets ()
        {
            // Each outlet is disposed and set to null, so a second call finds nothing left to
            // release.
            if (btnAutostart != null) {
                btnAutostart.Dispose ();
                btnAutostart = null;
            }

            if (btnDatapolicyAggreed != null) {
                btnDatapolicyAggreed.Dispose ();
                btnDatapolicyAggreed = null;
            }

            if (btnLicenceAggreed != null) {
                btnLicenceAggreed.Dispose ();
                btnLicenceAggreed = null;
            }

            if (doneBtn != null) {
                doneBtn.Dispose ();
                doneBtn = null;
            }

            if (easyLanguage != null) {
                easyLanguage.Dispose ();
                easyLanguage = null;
            }

            if (ownQuestion != null) {
                ownQuestion.Dispose ();
                ownQuestion = null;
            }

            if (securityQuestion != null) {
                securityQuestion.Dispose ();
                securityQuestion = null;
            }
        }
    }
}
