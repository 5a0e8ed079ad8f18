/*
 * A window class registered as EasyLanguage so that the nib can create it. Its constructors and
 * AwakeFromNib only pass through to NSWindow.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;

namespace SydaDor.Views
{
	[Register("EasyLanguage")]
	public partial class EasyLanguage : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public EasyLanguage(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EasyLanguage(NSCoder coder) : base(coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
