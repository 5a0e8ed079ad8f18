/*
 * A window class registered as Setup so that the nib can create it. Its constructors and
 * AwakeFromNib only forward to NSWindow and add no behaviour.
 */
using System;
using Foundation;
using AppKit;
using teldavik.dns.Profile;
using SydaDor.DataModel;
using SydaDor.Profiles;
using teldavik.dns.Utils;

namespace SydaDor.Views.Setup
{
	[Register("Setup")]
	public partial class Setup : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public Setup(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public Setup(NSCoder coder) : base(coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
