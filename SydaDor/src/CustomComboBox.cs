/*
 * Combo box registered as CustomComboBox so XIB files can use it. It can be built from a handle, a
 * coder or a frame, and its only added behaviour is accepting first responder status.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace SydaDor
{
    [Register ("CustomComboBox")]
    public class CustomComboBox : NSComboBox
    {
        // Called when created from unmanaged code
        public CustomComboBox(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public CustomComboBox(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public CustomComboBox(CGRect frame) : base(frame)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        /// <summary>
        /// Returning true lets the box take keyboard focus when asked.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }
    }
}
