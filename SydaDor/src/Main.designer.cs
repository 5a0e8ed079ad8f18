// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using AppKit;
using Foundation;
using System.CodeDom.Compiler;

namespace SydaDor
{
	[Register ("AppDelegate")]
	partial class AppDelegate
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}

    [Register("Main")]
    public class Main
    {
    }
}
