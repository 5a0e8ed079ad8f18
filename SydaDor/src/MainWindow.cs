/*
 * NSWindow subclass registered with the Objective-C runtime as MainWindow so XIB files can create
 * it. Both constructors lead into Initialize, which is empty, and AwakeFromNib only defers to the
 * base class.
 */
using System;
using Foundation;
using AppKit;

namespace SydaDor
{
    [Register ("MainWindow")]
    public class MainWindow : NSWindow
    {
        #region Constructor

        // Called when created from unmanaged code
        public MainWindow (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public MainWindow (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        #endregion

        public override void AwakeFromNib() 
        {
            base.AwakeFromNib ();
        }

        void Initialize()
        {
        }
    }
}
