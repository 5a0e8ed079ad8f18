/*
 * Window used for password recovery. Closing it ends the application's modal loop, so a modal run
 * of this window returns control to its caller.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;

namespace SydaDor.Views.PasswordRecover
{
	[Register ("PasswordRecover")]
	public partial class PasswordRecover : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public PasswordRecover (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PasswordRecover (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		[Export("windowWillClose:")]
		public void WindowWillClose(NSNotification notification)
		{
			// Stops the modal session when the window is about to close. Without this, a modal run
			// of the window would not return.
			NSApplication.SharedApplication.StopModal();
		}
	}
}
