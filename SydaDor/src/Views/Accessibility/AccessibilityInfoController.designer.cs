using Foundation;

namespace SydaDor.Views.Accessibility
{
	[Register ("AccessibilityInfoController")]
	partial class AccessibilityInfoController
	{
		[Outlet]
		AppKit.NSButton easyLanguage { get; set; }

		[Action ("closeAction:")]
		partial void closeAction (Foundation.NSObject sender);

		[Action ("easyLanguageAction:")]
		partial void easyLanguageAction (Foundation.NSObject sender);

		[Action ("openAccessibilityAction:")]
		partial void openAccessibilityAction (Foundation.NSObject sender);

		[Action ("openEasyReadWebLinkAction:")]
		partial void openEasyReadWebLinkAction (Foundation.NSObject sender);

		[Action ("openJpDnsWebLinkAction:")]
		partial void openJpDnsWebLinkAction (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (easyLanguage != null) {
				easyLanguage.Dispose ();
				easyLanguage = null;
			}
		}
	}
}
