using Foundation;

namespace SydaDor.Views.PasswordRecover
{
	[Register ("PasswordRecoverController")]
	partial class PasswordRecoverController
	{
		[Outlet]
		AppKit.NSTextField answer { get; set; }

		[Outlet]
		AppKit.NSButton easyLanguage { get; set; }

		[Outlet]
		AppKit.NSSecureTextField password { get; set; }

		[Outlet]
		AppKit.NSTextField securityQuestion { get; set; }

		[Outlet]
		AppKit.NSButton supportToken { get; set; }

		[Action ("cancel:")]
		partial void cancel (Foundation.NSObject sender);

		[Action ("done:")]
		partial void done (Foundation.NSObject sender);

		[Action ("easyLanguageAction:")]
		partial void easyLanguageAction (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (answer != null) {
				answer.Dispose ();
				answer = null;
			}

			if (easyLanguage != null) {
				easyLanguage.Dispose ();
				easyLanguage = null;
			}

			if (password != null) {
				password.Dispose ();
				password = null;
			}

			if (securityQuestion != null) {
				securityQuestion.Dispose ();
				securityQuestion = null;
			}

			if (supportToken != null) {
				supportToken.Dispose ();
				supportToken = null;
			}
		}
	}
}
