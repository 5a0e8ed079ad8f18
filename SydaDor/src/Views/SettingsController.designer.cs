using Foundation;

namespace SydaDor.Views
{
	[Register ("SettingsController")]
	partial class SettingsController
	{
		[Outlet]
		AppKit.NSButton btnAddChild { get; set; }

		[Outlet]
		AppKit.NSButton btnAutostart { get; set; }

		[Outlet]
		AppKit.NSButton btnStartAsChild { get; set; }

		[Outlet]
		AppKit.NSButton btnStartAsParent { get; set; }

		[Outlet]
		AppKit.NSButton doneBtn { get; set; }

		[Outlet]
		AppKit.NSView DynDnsView { get; set; }

		[Outlet]
		AppKit.NSButton easyLanguage { get; set; }

		[Outlet]
		CustomComboBox loginAccountCombo { get; set; }

		[Outlet]
		AppKit.NSTextField ownQuestion { get; set; }

		[Outlet]
		AppKit.NSTableView ProfileTableView { get; set; }

		[Outlet]
		AppKit.NSScrollView scrollViewProfiles { get; set; }

		[Outlet]
		CustomComboBox securityQuestion { get; set; }

		[Outlet]
		AppKit.NSTabView tabView { get; set; }

		[Outlet]
		AppKit.NSTextField txtDynDnsAccount { get; set; }

		[Outlet]
		AppKit.NSButton useDynDNS { get; set; }

		[Action ("addAction:")]
		partial void addAction (Foundation.NSObject sender);

		[Action ("autoLoginAction:")]
		partial void autoLoginAction (Foundation.NSObject sender);

		[Action ("doneAction:")]
		partial void doneAction (Foundation.NSObject sender);

		[Action ("easyLanguageAction:")]
		partial void easyLanguageAction (Foundation.NSObject sender);

		[Action ("linkDatapolicy:")]
		partial void linkDatapolicy (Foundation.NSObject sender);

		[Action ("linkFaq:")]
		partial void linkFaq (Foundation.NSObject sender);

		[Action ("linkUsage:")]
		partial void linkUsage (Foundation.NSObject sender);

		[Action ("removeAction:")]
		partial void removeAction (Foundation.NSObject sender);

		[Action ("selectQuestion:")]
		partial void selectQuestion (Foundation.NSObject sender);

		[Action ("selectStartChild:")]
		partial void selectStartChild (Foundation.NSObject sender);

		[Action ("useDynDNSAction:")]
		partial void useDynDNSAction (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (scrollViewProfiles != null) {
				scrollViewProfiles.Dispose ();
				scrollViewProfiles = null;
			}

			if (txtDynDnsAccount != null) {
				txtDynDnsAccount.Dispose ();
				txtDynDnsAccount = null;
			}

			if (btnAddChild != null) {
				btnAddChild.Dispose ();
				btnAddChild = null;
			}

			if (btnAutostart != null) {
				btnAutostart.Dispose ();
				btnAutostart = null;
			}

			if (btnStartAsChild != null) {
				btnStartAsChild.Dispose ();
				btnStartAsChild = null;
			}

			if (btnStartAsParent != null) {
				btnStartAsParent.Dispose ();
				btnStartAsParent = null;
			}

			if (doneBtn != null) {
				doneBtn.Dispose ();
				doneBtn = null;
			}

			if (DynDnsView != null) {
				DynDnsView.Dispose ();
				DynDnsView = null;
			}

			if (easyLanguage != null) {
				easyLanguage.Dispose ();
				easyLanguage = null;
			}

			if (loginAccountCombo != null) {
				loginAccountCombo.Dispose ();
				loginAccountCombo = null;
			}

			if (ownQuestion != null) {
				ownQuestion.Dispose ();
				ownQuestion = null;
			}

			if (ProfileTableView != null) {
				ProfileTableView.Dispose ();
				ProfileTableView = null;
			}

			if (securityQuestion != null) {
				securityQuestion.Dispose ();
				securityQuestion = null;
			}

			if (tabView != null) {
				tabView.Dispose ();
				tabView = null;
			}

			if (useDynDNS != null) {
				useDynDNS.Dispose ();
				useDynDNS = null;
			}
		}
	}
}
