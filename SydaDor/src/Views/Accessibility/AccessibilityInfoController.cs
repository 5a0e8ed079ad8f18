/*
 * Drives the accessibility information window. On load it picks the plain-language resource and
 * the tooltip for its easy-language button. Its buttons close the window, open the easy-language
 * dialog with that resource, open the system Accessibility settings, or open two informational web
 * pages.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;

namespace SydaDor.Views.Accessibility
{
	public partial class AccessibilityInfoController : NSWindowController
	{

		/// <summary>
		/// Must be assigned through appController before the easy-language button is pressed,
		/// because easyLanguageAction calls it without a null check.
		/// </summary>
		protected AppController _appController;
		protected string ressourceForEasyLanguage = "";

		#region Constructors

		// Called when created from unmanaged code
		public AccessibilityInfoController(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AccessibilityInfoController(NSCoder coder) : base(coder)
		{
		}
		// Call to load from the XIB/NIB file
		public AccessibilityInfoController() : base("AccessibilityInfo")
		{
		}

		#endregion

		//strongly typed window accessor
		public new SydaDor.Views.Accessibility.AccessibilityInfo Window
		{
			get {
				return (SydaDor.Views.Accessibility.AccessibilityInfo)base.Window;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			setupTooltip ();
		}

		protected void setupTooltip(){
			if (easyLanguage != null) {
				// The resource key is fixed here, whereas the settings window picks a key for each
				// tab.
				ressourceForEasyLanguage = AppController.getInstance ().getRessString ("tooltip.Accessibility");
				easyLanguage.ToolTip = AppController.getInstance ().getRessString ("tooltip.standard");
			}
		}

		public AppController appController {
			set{ _appController = value; }
		}	
		
		partial void closeAction (Foundation.NSObject sender)
		{
			Window.Close ();
		}

		partial void easyLanguageAction (Foundation.NSObject sender)
		{
			_appController.openEasyLanguageDialog ( ressourceForEasyLanguage );
		}
		partial void openAccessibilityAction (Foundation.NSObject sender)
		{
			// Uses the system preferences URL scheme through NSWorkspace to open the Accessibility
			// pane.
			NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("x-apple.systempreferences:com.apple.preference.universalaccess"));
		}		
		
		partial void openEasyReadWebLinkAction (Foundation.NSObject sender)
		{
			try{
				// A failure to open the link is caught and ignored, and the window stays open.
				System.Diagnostics.Process.Start(AppResources.link_access_easyread);
			}catch(Exception){
			}
		}

		partial void openJpDnsWebLinkAction (Foundation.NSObject sender)
		{
			try{
				System.Diagnostics.Process.Start(AppResources.link_access_infodnsmac);
			}catch(Exception){
			}
		}

	}
}
