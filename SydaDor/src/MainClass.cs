/*
 * Entry point that initializes AppKit and then runs the application's event loop until the app
 * quits.
 */
using AppKit;

namespace SydaDor
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
			NSApplication.Main(args);
        }
    }
}
