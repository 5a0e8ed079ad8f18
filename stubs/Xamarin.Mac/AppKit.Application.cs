/*
 * Stand-in for Xamarin.Mac: AppKit's application-level types SydaDor uses: NSApplication (which
 * loads the main nib and runs the terminal loop), its delegate, the status bar and its menu,
 * alerts, workspace, speech, global event monitors, images and colours. What a person would see
 * is printed as one tagged line (see CoreFoundation.Terminal).
 */
using System;
using System.Collections.Generic;
using CoreFoundation;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    /// <summary>Answer of ApplicationShouldTerminate.</summary>
    public enum NSApplicationTerminateReply { Cancel = 0, Now = 1, Later = 2 }

    /// <summary>The application.</summary>
    public class NSApplication : NSResponder
    {
        /// <summary>The one application object.</summary>
        public static NSApplication SharedApplication { get; } = new NSApplication();
        /// <summary>The delegate (set by the main nib's delegate outlet).</summary>
        public NSApplicationDelegate Delegate { get; set; }
        /// <summary>The main menu (none for an agent app).</summary>
        public NSMenu MainMenu;

        /// <summary>Prepares the runtime (nothing to prepare here).</summary>
        public static void Init() { }

        /// <summary>Loads the main nib named in Info.plist with the application as File's Owner,
        /// tells the delegate the launch finished, then reads commands from standard input.</summary>
        public static void Main(string[] args)
        {
            Terminal.Start();
            string nib;
            if (!NSBundle.MainBundle.Info.TryGetValue("NSMainNibFile", out nib)) nib = "MainMenu";
            lock (Terminal.Lock)
            {
                XibLoader.Load(nib, SharedApplication);
                SharedApplication.Delegate?.DidFinishLaunching(new NSNotification());
            }
            Terminal.Run();
        }

        /// <summary>Quits unless the delegate answers Cancel; prints <c>terminate</c>.</summary>
        public void Terminate(NSObject sender)
        {
            if (Delegate != null && Delegate.ApplicationShouldTerminate(this) == NSApplicationTerminateReply.Cancel) return;
            Terminal.Print("terminate");
            Environment.Exit(0);
        }

        /// <summary>Brings the app to the front (nothing to do here).</summary>
        public void ActivateIgnoringOtherApps(bool flag) { }
        /// <summary>Ends a modal session (none run here).</summary>
        public void StopModal() { }
    }

    /// <summary>Base class of application delegates.</summary>
    public class NSApplicationDelegate : NSObject
    {
        /// <summary>Called once the main nib is loaded.</summary>
        public virtual void DidFinishLaunching(NSNotification notification) { }
        /// <summary>Asked before the app quits.</summary>
        public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) { return NSApplicationTerminateReply.Now; }
    }

    /// <summary>The menu bar's status area.</summary>
    public class NSStatusBar : NSObject
    {
        /// <summary>The system status bar.</summary>
        public static NSStatusBar SystemStatusBar { get; } = new NSStatusBar();
        /// <summary>Adds a status item; its menu is what <c>menu</c> and <c>show menu</c> use.</summary>
        public NSStatusItem CreateStatusItem(nfloat length) { return Terminal.StatusItem = new NSStatusItem(); }
    }

    /// <summary>An item in the status bar: setting its image or title prints <c>status item:</c>.</summary>
    public class NSStatusItem : NSObject
    {
        NSImage _image; string _title;
        /// <summary>The menu it opens.</summary>
        public NSMenu Menu { get; set; }
        /// <summary>Highlight when clicked (inert).</summary>
        public bool HighlightMode;
        /// <summary>Its image.</summary>
        public NSImage Image { get { return _image; } set { _image = value; Terminal.Print("status item: " + value?.Name); } }
        /// <summary>Its title.</summary>
        public string Title { get { return _title; } set { _title = value; Terminal.Print("status item: " + value); } }
    }

    /// <summary>A menu.</summary>
    public class NSMenu : NSObject
    {
        internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
        /// <summary>Inert settings: title, whether AppKit enables items itself.</summary>
        public string Title; public bool AutoEnablesItems = true;
        /// <summary>Appends an item.</summary>
        public void AddItem(NSMenuItem item) { Items.Add(item); }
        /// <summary>Opens the menu for accessibility (nothing here).</summary>
        public bool AccessibilityPerformShowMenu() { return true; }
    }

    /// <summary>A menu item; its action is sent by the <c>menu</c> command.</summary>
    public class NSMenuItem : NSObject
    {
        /// <summary>Title.</summary>
        public string Title { get; set; }
        /// <summary>Identifier from the xib.</summary>
        public string Identifier { get; set; }
        /// <summary>Whether it can be chosen.</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>Whether it is left out of the menu.</summary>
        public bool Hidden { get; set; }
        /// <summary>Submenu (inert).</summary>
        public NSMenu Submenu;
        internal bool IsSeparator;
    }

    /// <summary>Alert styles.</summary>
    public enum NSAlertStyle { Warning = 0, Informational = 1, Critical = 2 }

    /// <summary>An alert: printed as <c>alert: message | text | buttons</c>; the next input line
    /// is the button pressed (title or 1-based number).</summary>
    public class NSAlert : NSObject
    {
        readonly List<NSButton> _buttons = new List<NSButton>();
        /// <summary>Heading, text and style.</summary>
        public string MessageText, InformativeText; public NSAlertStyle AlertStyle;
        /// <summary>Adds a button (the first returns 1000, the next 1001, ...).</summary>
        public NSButton AddButton(string title) { var b = new NSButton { Title = title }; _buttons.Add(b); return b; }
        /// <summary>Shows the alert and waits for the answer.</summary>
        public nint RunModal()
        {
            var titles = _buttons.ConvertAll(b => b.Title);
            if (titles.Count == 0) titles.Add("OK");
            return 1000 + Terminal.Ask("alert: " + MessageText + " | " + InformativeText + " | " + string.Join(", ", titles), titles);
        }
        /// <summary>Shows the alert as a sheet; the answer is read at once and handed on.</summary>
        public void BeginSheetForResponse(NSWindow window, Action<nint> onEnded) { onEnded?.Invoke(RunModal()); }
    }

    /// <summary>The workspace.</summary>
    public class NSWorkspace : NSObject
    {
        /// <summary>The shared workspace.</summary>
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();
        /// <summary>True only when the environment has SYDADOR_VOICEOVER=1.</summary>
        public bool VoiceOverEnabled { get { return Environment.GetEnvironmentVariable("SYDADOR_VOICEOVER") == "1"; } }
        /// <summary>Prints <c>open: url</c>.</summary>
        public bool OpenUrl(NSUrl url) { Terminal.Print("open: " + url); return true; }
    }

    /// <summary>Speech synthesizer: prints <c>say: text</c>.</summary>
    public class NSSpeechSynthesizer : NSObject
    {
        /// <summary>Speaks the text.</summary>
        public bool StartSpeakingString(string text) { Terminal.Print("say: " + text); return true; }
    }

    /// <summary>Event kinds for monitors.</summary>
    [Flags]
    public enum NSEventMask : ulong { KeyDown = 1 << 10 }
    /// <summary>Modifier keys.</summary>
    [Flags]
    public enum NSEventModifierMask : ulong { ShiftKeyMask = 1 << 17, CommandKeyMask = 1 << 20 }
    /// <summary>Handler of a global event monitor.</summary>
    public delegate void GlobalEventHandler(NSEvent theEvent);

    /// <summary>An input event (none arrive here).</summary>
    public class NSEvent : NSObject
    {
        /// <summary>Modifier keys held and key code.</summary>
        public NSEventModifierMask ModifierFlags; public ushort KeyCode;
        /// <summary>Adds a monitor that is never called here.</summary>
        public static NSObject AddGlobalMonitorForEventsMatchingMask(NSEventMask mask, GlobalEventHandler handler) { return new NSObject(); }
    }

    /// <summary>An image, known by its name.</summary>
    public class NSImage : NSObject
    {
        /// <summary>Name it was asked for.</summary>
        public string Name { get; private set; }
        /// <summary>The image of that name in the bundle.</summary>
        public static NSImage ImageNamed(string name) { return new NSImage { Name = name }; }
    }

    /// <summary>A colour.</summary>
    public class NSColor : NSObject
    {
        /// <summary>Transparent.</summary>
        public static NSColor Clear { get; } = new NSColor();
    }
}
