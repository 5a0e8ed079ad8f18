/*
 * Window controller for the MainWindow XIB. The parameterless constructor loads the nib named
 * MainWindow, and the other two serve creation from the runtime or from a XIB.
 */
using System;
using Foundation;
using AppKit;

namespace SydaDor
{
    [Register ("MainWindowController")]
    public class MainWindowController : NSWindowController
    {
        #region Constructors

        // Called when created from unmanaged code
        public MainWindowController (IntPtr handle) : base (handle) {}
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public MainWindowController (NSCoder coder) : base (coder) {}
        
        // Call to load from the XIB/NIB file
        public MainWindowController () : base ("MainWindow") {}

        #endregion

        //strongly typed window accessor
        #region Public

        public override void AwakeFromNib() 
        {
            base.AwakeFromNib (); 
        }
        /// <summary>
        /// Hides the base Window with a typed accessor. The cast throws if the nib's window is not
        /// a MainWindow.
        /// </summary>
        new public MainWindow Window {
            get {
                return (MainWindow)base.Window;
            }
        }

        #endregion
    }
}
