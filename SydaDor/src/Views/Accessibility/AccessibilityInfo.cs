/*
 * A window class registered as AccessibilityInfo so that the nib can create it. Its constructors
 * and AwakeFromNib only forward to NSWindow, and AccessibilityInfoController supplies its
 * behaviour.
 */
using System;
using Foundation;
using AppKit;
using SydaDor.Profiles;
using teldavik.dns.Utils;
using teldavik.dns.Profile;

namespace SydaDor.Views.Accessibility
{
	[Register("AccessibilityInfo")]
	public partial class AccessibilityInfo : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public AccessibilityInfo(IntPtr handle) : base(handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AccessibilityInfo(NSCoder coder) : base(coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
