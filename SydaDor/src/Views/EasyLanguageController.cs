/*
 * Controls the window loaded from the EasyLanguage nib. A caller puts plain-language text into its
 * scroll view with setScrollViewData, and the OK button closes the window.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;
using SydaDor.Views.Login;

namespace SydaDor.Views
{
	public partial class EasyLanguageController : NSWindowController
	{
			protected AppController _appController;

		#region Constructors

		// Called when created from unmanaged code
		public EasyLanguageController(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EasyLanguageController(NSCoder coder) : base(coder)
		{
		}
		// Call to load from the XIB/NIB file
		public EasyLanguageController() : base("EasyLanguage")
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}
		/// <summary>
		/// The base window is cast to EasyLanguage, the window class of the nib.
		/// </summary>
		public new EasyLanguage Window
		{
			get {
				return (EasyLanguage)base.Window;
			}
		}

		/// <summary>
		/// Does nothing when the scroll view outlet is missing or its document view is not an
		/// NSTextView.
		/// </summary>
		public void setScrollViewData(string textContent){
			if (scrollView != null) {
				NSTextView textView = scrollView.DocumentView as NSTextView;
				if (textView != null) {
					textView.Value = textContent;
				}
			}
		}

		public AppController appController {
			set{ _appController = value; }
		}
			
		partial void okAction (Foundation.NSObject sender)
		{
			Window.Close ();
		}
	}
}
