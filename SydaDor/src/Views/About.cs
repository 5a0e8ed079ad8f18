/*
 * Window and controller classes for the about and settings windows, which are loaded from nibs.
 * The About controller loads the nib named About and only stores the app controller it is given.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;

namespace SydaDor.Views
{
	[Register ("About")]
	public class About : AppKit.NSWindow
	{
		public About (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public About (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}

	[Register ("AboutController")]
	public class AboutController : AppKit.NSWindowController
	{
		protected AppController _appController;

		public AboutController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public AboutController (NSCoder coder) : base (coder)
		{
		}

		public AboutController () : base ("About")
		{
			
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		/// <summary>
		/// Hides the base Window property and returns it already cast to About; the cast throws if
		/// the nib's window is another class.
		/// </summary>
		public new About Window {
			get { return (About)base.Window; }
		}

		public AppController appController {
			set {
				_appController = value;
			}
		}
	}

	[Register ("Settings")]
	public class Settings : AppKit.NSWindow
	{
		public Settings (IntPtr handle) : base (handle){ Initialize(); }

		[Export ("initWithCoder:")]
		public Settings (NSCoder coder) : base (coder){ Initialize (); }

		private void Initialize()
		{
			
		}

		public override void AwakeFromNib ()
		{
			
			base.AwakeFromNib ();
		}
	}
}
