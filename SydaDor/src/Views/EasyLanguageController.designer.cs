using Foundation;

namespace SydaDor.Views
{
	[Register ("EasyLanguageController")]
	partial class EasyLanguageController
	{
		[Outlet]
		AppKit.NSScrollView scrollView { get; set; }

		[Action ("okAction:")]
		partial void okAction (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (scrollView != null) {
				scrollView.Dispose ();
				scrollView = null;
			}
		}
	}
}
