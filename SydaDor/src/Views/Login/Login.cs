/*
 * Holds the child login and parent login windows with their controllers. LoginController fills its
 * profile combo through ProfilesDataSource each time it is shown, and on OK passes the selected
 * name and typed password to ProfileManager.login. AdminLoginController sends only the password to
 * parentLogin and can hand over to password recovery. Both controllers clear the password field
 * after every attempt, close on success, and on failure shake the window with a keyframe animation
 * and speak a retry message. AdminLoginController depends on the caller setting its appController,
 * while LoginController looks AppController up itself.
 */
using System;

using AppKit;
using Foundation;

using System.Collections.Generic;


using teldavik.dns.Profile;

using CoreGraphics;
using CoreAnimation;

namespace SydaDor.Views.Login
{
    [Register ("Login")]
    public class Login : NSWindow
    {
        #region Constructors
        public Login (IntPtr handle) : base (handle)
        {
			
        }
        [Export ("initWithCoder:")]
        public Login (NSCoder coder) : base (coder)
        {
			
        }

		public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
		}
        #endregion
    }

	/**
	 * 
	 * Control of login dialog
	 * in/out
	 * 
	 * */
    [Register ("LoginController")]
    public class LoginController : NSWindowController
    {
		/// <summary>
		/// Filled by setupTooltip for the easy-language dialog; it stays empty if the easyLanguage
		/// outlet is missing.
		/// </summary>
		protected string ressourceForEasyLanguage = "";

        // Called when created from unmanaged code
        public LoginController (IntPtr handle) : base (handle)
        {
            
        }

        [Export ("initWithCoder:")]
        public LoginController (NSCoder coder) : base (coder)
        {
            
        }

        /**
		 * Constructor
		 */
        public LoginController () : base ("Login")
        {
            
        }

        /// <summary>
        /// The data source is rebuilt on every show, so profiles added since the last show appear,
        /// and the first entry is selected again.
        /// </summary>
        public override void ShowWindow (NSObject sender)
        {
            base.ShowWindow (sender);

            refreshDatasource();
        }

        public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// While the current profile is in parent mode the password field is disabled, but
			// okAction still sends whatever the field holds.
			passwordText.Enabled = !ProfileManager.getInstance().CurrentProfile.isParentMode;

			setupTooltip();

            // give the combobox the focus
            loginCombobox.Window.MakeFirstResponder(loginCombobox);
            // Focus goes to the combo box so the user can type or pick a profile name straight
            // away.
            Window.MakeFirstResponder(loginCombobox);
        }

		/**
		 * Tool Tips zeigt bei hover.
		 * setzen von vorlesbaren Text -> Tooltip.standard und tooltip.<View> per Easy Language
		**/
		protected void setupTooltip()
		{
			if (easyLanguage != null) {

				ressourceForEasyLanguage = AppController.getInstance().getRessString("tooltip.Login");

				easyLanguage.ToolTip = AppController.getInstance().getRessString("tooltip.standard");
			}
		}

		protected void refreshDatasource()
		{
			if (loginCombobox != null) {

				loginCombobox.UsesDataSource = true;
				loginCombobox.DataSource = new ProfilesDataSource (ProfileManager.getInstance ());

				// Index 0 selects the first name in ProfilesSelectList.
				loginCombobox.SelectItem (0);
			}
		}

        //strongly typed window accessor
        public new Login Window
		{
            get { return (Login)base.Window; }
        }

        /*
		 * 
         * Deklaration Actions, Btn Click
		 * 
		 * */
		public void Shake (NSWindow window)
		{
			// Registers the keyframe animation under the frameOrigin key, so the next animated
			// origin change uses it. Setting the origin through the animator to the window's
			// current location then plays the shake and leaves the window where it was.
			window.Animations = NSDictionary.FromObjectAndKey (ShakeAnimation(window.Frame), new NSString ("frameOrigin"));
			((NSWindow)window.Animator).SetFrameOrigin (window.Frame.Location);
		}

		static CAKeyFrameAnimation ShakeAnimation(CGRect frame)
		{
			// The path starts at the frame's lower-left corner and, for each of three shakes,
			// moves left and then right by 2% of the width along the same y. For a 400-point-wide
			// window that is 8 points each way: six moves in 0.5 seconds, after which CloseSubpath
			// returns to the start.
			int numberOfShakes = 3;
			float durationOfShake = 0.5f;
			float vigourOfShake = 0.02f;

			var shakeAnimation = new CAKeyFrameAnimation ();

			var shakePath = new CGPath ();
			//start insed window - love animation  <3
			shakePath.MoveToPoint (frame.GetMinX (), frame.GetMinY ());
			for (int i = 0; i < numberOfShakes; i++)
			{
				shakePath.AddLineToPoint(frame.GetMinX() - frame.Size.Width * vigourOfShake, frame.GetMinY());
				shakePath.AddLineToPoint(frame.GetMinX() + frame.Size.Width * vigourOfShake, frame.GetMinY());
			}
			shakePath.CloseSubpath ();
			shakeAnimation.Path = shakePath;
			shakeAnimation.Duration = durationOfShake;
			return shakeAnimation;
		}

        [Outlet]
		NSButton easyLanguage { get; set;}

		[Outlet]
		CustomComboBox loginCombobox { get; set; }

        [Outlet]
        NSSecureTextField passwordText { get; set; }

        [Action ("cancelAction:")]
        void cancelAction (NSObject sender)
        {
            Window.Close ();
		}

        [Action ("easyLanguageAction:")]
        void easyLanguageAction (NSObject sender)
        {
			AppController.getInstance ().openEasyLanguageDialog (ressourceForEasyLanguage);
		}

        [Action ("okAction:")]
        void okAction (NSObject sender)
        {
            // With no profile selected, the password is cleared and no login is tried.
            if (loginCombobox.SelectedIndex < 0)
            {

                this.passwordText.StringValue = "";
                return;
            }

            // The name comes from the data source at the selected index, so only a name from the
            // list is sent, never unmatched typed text.
            string name = loginCombobox.DataSource.ObjectValueForItem(loginCombobox, loginCombobox.SelectedIndex).ToString();

            bool success = ProfileManager.getInstance().login(name, this.passwordText.StringValue);

            // removal of password - security
            this.passwordText.StringValue = "";

            // The field has already been cleared for both outcomes. Success closes the window;
            // failure shakes it and speaks a retry message, leaving it open for another try.
            if (success)
            {

                Window.Close();

            } else {

                Shake(Window);
                AppController.getInstance().SpeakText("Die Anmeldung hat leider nicht funktioniert, probiere es noch ein Mal");
            }
        }

        void ReleaseDesignerOutlets ()
        {
            if (easyLanguage != null) {
                easyLanguage.Dispose ();
                easyLanguage = null;
            }

            if (loginCombobox != null) {
                loginCombobox.Dispose ();
                loginCombobox = null;
            }

            if (passwordText != null) {
                passwordText.Dispose ();
                passwordText = null;
            }
        }
    }

	/// <summary>
	/// Serves a list of profile names to a combo box. Combo indices are positions in this list, and
	/// text lookups ignore case using the invariant culture.
	/// </summary>
	public class ProfilesDataSource : NSComboBoxDataSource
	{
		private readonly List<string> source;

		public ProfilesDataSource(List<string> source)
		{
			this.source = source;
		}

		public ProfilesDataSource(ProfileManager profileManager)
		{
			this.source = profileManager.ProfilesSelectList;
		}

		public override string CompletedString(NSComboBox comboBox, string uncompletedString)
		{
            // Returns the first name that starts with the typed text. For example, "ga" completes
            // to "Gamer" when that entry comes before other names starting with "ga". Returns null
            // when nothing matches.
            return source.Find (n => (n.StartsWith(uncompletedString, StringComparison.InvariantCultureIgnoreCase)));
		}

		public override nint IndexOfItem(NSComboBox comboBox, string value)
		{
			// Exact match ignoring case, so "GUEST" finds "Guest"; returns -1 when the name is
			// absent.
			return source.FindIndex(n => (n.Equals(value, StringComparison.InvariantCultureIgnoreCase)));
		}

		public override nint ItemCount(NSComboBox comboBox)
		{
			return source.Count;
		}

        public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
		{
			// A negative index, which the combo uses when nothing is selected, yields null instead
			// of an item.
			if (index >= 0)
			{
				return NSObject.FromObject(source[(int)index]);
			}
			else
			{
				return null;
			}
		}


	}

    // ---------------------------------------------------
    // Admin Login
    // ---------------------------------------------------
    [Register ("AdminLogin")]
    public class AdminLogin : NSWindow
    {
	#region Constructors
	public AdminLogin (IntPtr handle) : base (handle)
	{
	    
	}
	[Export ("initWithCoder:")]
	public AdminLogin (NSCoder coder) : base (coder)
	{
	    
	}

	public override void AwakeFromNib ()
	{
	    base.AwakeFromNib ();


	}
	#endregion
    }

	/**
	 * 
	 * Control of Admin Login dialog
	 * in/out
	 * 
	 * */
	[Register ("AdminLoginController")]
	public class AdminLoginController : NSWindowController
	{
		/// <summary>
		/// Set only through the write-only appController property. easyLanguageAction,
		/// forgotPasswordAction and a failed okAction call through it, so the caller must set it
		/// before the window is used.
		/// </summary>
		protected AppController _appController = null;

		/// <summary>
		/// Filled by setupTooltip; it stays empty if the easyLanguage outlet is missing.
		/// </summary>
		protected string ressourceForEasyLanguage = "";

        #region Constructors

        // Called when created from unmanaged code
        public AdminLoginController (IntPtr handle) : base (handle)
        {
            
        }
        [Export ("initWithCoder:")]
        public AdminLoginController (NSCoder coder) : base (coder)
        {
            
        }

        public AdminLoginController () : base ("AdminLogin")
		{
			
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			setupTooltip();
		}

		/**
		 * Tool Tips zeigt bei hover.
		 * setzen von vorlesbaren Text -> tooltip.standard und tooltip.<View> per Easy Language
		**/
		protected void setupTooltip()
		{
			// Uses AppController.getInstance() rather than _appController, so the tooltip is set
			// even before the property is assigned.
			if (easyLanguage != null) {

				ressourceForEasyLanguage = AppController.getInstance().getRessString("tooltip.AdminLogin");

				easyLanguage.ToolTip = AppController.getInstance().getRessString("tooltip.standard");
			}
		}

		#endregion

		//strongly typed window accessor
		public new AdminLogin Window
		{
            get { return (AdminLogin)base.Window; }
		}

		/// <summary>
		/// Write-only; the controller reads the value only through _appController.
		/// </summary>
		public AppController appController {

			set { this._appController = value; }
		}

		/*
		 * 
		 * Deklaration Actions, Btn Click
		 * 
		 * */
		public void Shake (NSWindow window)
		{
			// Same shake as the child login: registered for frameOrigin, then triggered by moving
			// the window to its own current origin.
			window.Animations = NSDictionary.FromObjectAndKey (ShakeAnimation(window.Frame), new NSString ("frameOrigin"));
			((NSWindow)window.Animator).SetFrameOrigin (window.Frame.Location);
		}

		static CAKeyFrameAnimation ShakeAnimation(CGRect frame)
		{
            // Same values as the child login: three left-right moves of 2% of the width within
            // half a second.
            int numberOfShakes = 3; 
            float durationOfShake = 0.5f;
            float vigourOfShake = 0.02f;

			var shakeAnimation = new CAKeyFrameAnimation ();

			var shakePath = new CGPath ();
			//start insed window - love animation  <3
			shakePath.MoveToPoint (frame.GetMinX (), frame.GetMinY ());
			for (int i = 0; i < numberOfShakes; i++)
			{
				shakePath.AddLineToPoint(frame.GetMinX() - frame.Size.Width * vigourOfShake, frame.GetMinY());
				shakePath.AddLineToPoint(frame.GetMinX() + frame.Size.Width * vigourOfShake, frame.GetMinY());
			}
			shakePath.CloseSubpath ();
			shakeAnimation.Path = shakePath;
			shakeAnimation.Duration = durationOfShake;
			return shakeAnimation;
		}

		[Outlet]
		NSButton easyLanguage { get; set;}

        [Outlet]
        NSSecureTextField passwordText { get; set; }

        [Action ("cancelAction:")]
        void cancelAction (NSObject sender)
        {
            Window.Close ();
		}

        [Action ("easyLanguageAction:")]
        void easyLanguageAction (NSObject sender)
        {
			_appController.openEasyLanguageDialog (ressourceForEasyLanguage);
        }

        [Action ("forgotPasswordAction:")]
        void forgotPasswordAction (NSObject sender)
        {
			// The login window closes before the recovery dialog is opened.
			Window.Close ();
            _appController.passwordRecoveryDialog ();
        }

        [Action ("okAction:")]
        void okAction (NSObject sender)
        {

			// Only the password is checked; this dialog has no profile choice.
			bool success = ProfileManager.getInstance().parentLogin(this.passwordText.StringValue);

			// removal of password - security
			this.passwordText.StringValue = "";

			if (success) {

				Window.Close ();

			} else {
                
				// On failure the window stays open for another try.
				Shake(Window);
				_appController.SpeakText("Die Anmeldung hat leider nicht funktioniert, probieren Sie es noch ein Mal");
            }
        }

        void ReleaseDesignerOutlets ()
        {
            // Each outlet is disposed and set to null, so a second call releases nothing.
            if (easyLanguage != null) {
                easyLanguage.Dispose ();
                easyLanguage = null;
            }

            if (passwordText != null) {
                passwordText.Dispose ();
                passwordText = null;
            }
        }
    }
}
