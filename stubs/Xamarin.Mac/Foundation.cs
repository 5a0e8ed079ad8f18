/*
 * Stand-in for Xamarin.Mac: the Foundation types SydaDor uses (NSObject with key-value change
 * notices, the Register/Export/Outlet/Action attributes, strings, dictionaries, bundle, process
 * info, file manager, URLs, user notifications). Nothing here talks to an Objective-C runtime; a
 * DidChangeValue refreshes the live xib bindings, a scheduled notification is printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObjCRuntime;
using CoreFoundation;
#pragma warning disable 0067

namespace Foundation
{
    /// <summary>Names a class for xib files (customClass).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        /// <summary>Registers the class under a name.</summary>
        public RegisterAttribute(string name) { Name = name; }
        /// <summary>The registered name.</summary>
        public string Name { get; }
    }

    /// <summary>Exports a member under a selector or key name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        /// <summary>Exports under the given selector.</summary>
        public ExportAttribute(string selector) { Selector = selector; }
        /// <summary>The selector or key.</summary>
        public string Selector { get; }
    }

    /// <summary>Marks a property a xib outlet may set.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class OutletAttribute : Attribute { }

    /// <summary>Marks a method a xib action may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : Attribute
    {
        /// <summary>Action with the given selector.</summary>
        public ActionAttribute(string selector) { Selector = selector; }
        /// <summary>The selector.</summary>
        public string Selector { get; }
    }

    /// <summary>Base object; key-value change notices refresh the bindings.</summary>
    public class NSObject : IDisposable
    {
        /// <summary>Outlet name the object got from a xib (used to find controls by name).</summary>
        internal string XibName;
        /// <summary>Action target and selector a xib gave the control or menu item.</summary>
        internal NSObject ActionTarget; internal string ActionSelector;
        /// <summary>Plain object.</summary>
        public NSObject() { }
        /// <summary>Called after a xib has been loaded and connected.</summary>
        public virtual void AwakeFromNib() { }
        /// <summary>Announces a change of a key (nothing to do here).</summary>
        public virtual void WillChangeValue(string key) { }
        /// <summary>Announces a changed key: all live bindings are filled again.</summary>
        public virtual void DidChangeValue(string key) { Binding.RefreshAll(); }
        /// <summary>Wraps a managed value (strings become NSString).</summary>
        public static NSObject FromObject(object o)
        {
            return o == null ? null : o as NSObject ?? new NSString(o.ToString());
        }
        /// <summary>Releases nothing.</summary>
        public void Dispose() { Dispose(true); }
        /// <summary>Releases nothing.</summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Placeholder for the coder xib objects are made with.</summary>
    public class NSCoder : NSObject { }

    /// <summary>Immutable string.</summary>
    public class NSString : NSObject
    {
        readonly string _s;
        /// <summary>Wraps a string.</summary>
        public NSString(string s) { _s = s; }
        /// <summary>The string.</summary>
        public override string ToString() { return _s; }
        /// <summary>Unwraps.</summary>
        public static implicit operator string(NSString s) { return s?._s; }
        /// <summary>Wraps.</summary>
        public static explicit operator NSString(string s) { return s == null ? null : new NSString(s); }
    }

    /// <summary>Dictionary keyed by the keys' text.</summary>
    public class NSDictionary : NSObject
    {
        internal readonly Dictionary<string, NSObject> Items = new Dictionary<string, NSObject>();
        /// <summary>Dictionary with one entry.</summary>
        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key)
        {
            var d = new NSDictionary();
            d.Items[key.ToString()] = obj;
            return d;
        }
    }

    /// <summary>A point in time.</summary>
    public class NSDate : NSObject
    {
        /// <summary>The time.</summary>
        public DateTime Value { get; private set; }
        /// <summary>Converts a DateTime.</summary>
        public static explicit operator NSDate(DateTime d) { return new NSDate { Value = d }; }
    }

    /// <summary>A notification passed to delegates.</summary>
    public class NSNotification : NSObject { }

    /// <summary>A URL.</summary>
    public class NSUrl : NSObject
    {
        /// <summary>The full URL text.</summary>
        public string AbsoluteString { get; private set; }
        /// <summary>The path part (the whole text for file paths).</summary>
        public string Path { get { return AbsoluteString; } }
        /// <summary>URL from text.</summary>
        public static NSUrl FromString(string s) { return new NSUrl { AbsoluteString = s }; }
        /// <summary>The URL text.</summary>
        public override string ToString() { return AbsoluteString; }
    }

    /// <summary>The program's bundle: the folder of the running exe.</summary>
    public class NSBundle : NSObject
    {
        static NSBundle _main;
        internal Dictionary<string, string> Info = new Dictionary<string, string>();
        /// <summary>The bundle of the running program.</summary>
        public static NSBundle MainBundle
        {
            get
            {
                if (_main == null)
                {
                    string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                    _main = new NSBundle { BundlePath = dir, ResourcePath = dir };
                    string plist = System.IO.Path.Combine(dir, "Info.plist");
                    if (File.Exists(plist)) _main.Info = XibLoader.ReadPlist(plist);
                }
                return _main;
            }
        }
        /// <summary>Folder of the bundle (no trailing separator).</summary>
        public string BundlePath { get; private set; }
        /// <summary>Folder of the bundle's resources (the same folder here).</summary>
        public string ResourcePath { get; private set; }
        /// <summary>CFBundleIdentifier from Info.plist.</summary>
        public string BundleIdentifier { get { return ObjectForInfoDictionary("CFBundleIdentifier")?.ToString(); } }
        /// <summary>Value of an Info.plist key, or null.</summary>
        public NSObject ObjectForInfoDictionary(string key)
        {
            return Info.TryGetValue(key, out var v) ? new NSString(v) : null;
        }
    }

    /// <summary>Process information.</summary>
    public class NSProcessInfo : NSObject
    {
        /// <summary>The running process.</summary>
        public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();
        /// <summary>Program path followed by the command-line arguments.</summary>
        public string[] Arguments { get { return Environment.GetCommandLineArgs(); } }
    }

    /// <summary>Known folders for NSFileManager.GetUrls.</summary>
    public enum NSSearchPathDirectory { TrashDirectory = 102 }
    /// <summary>Folder domains for NSFileManager.GetUrls.</summary>
    public enum NSSearchPathDomain { User = 1 }

    /// <summary>File manager.</summary>
    public class NSFileManager : NSObject
    {
        /// <summary>The shared file manager.</summary>
        public static NSFileManager DefaultManager { get; } = new NSFileManager();
        /// <summary>The user's Trash folder, ~/.Trash (created).</summary>
        public NSUrl[] GetUrls(NSSearchPathDirectory directory, NSSearchPathDomain domains)
        {
            string home = Environment.GetEnvironmentVariable("HOME") ?? "/tmp";
            string path = System.IO.Path.Combine(home, ".Trash");
            Directory.CreateDirectory(path);
            return new[] { NSUrl.FromString(path) };
        }
    }

    /// <summary>A user notification.</summary>
    public class NSUserNotification : NSObject
    {
        /// <summary>Name of the default sound.</summary>
        public static NSString NSUserNotificationDefaultSoundName { get; } = new NSString("DefaultSoundName");
        /// <summary>Heading, text, sound to play.</summary>
        public string Title, InformativeText, SoundName;
        /// <summary>When to deliver.</summary>
        public NSDate DeliveryDate;
    }

    /// <summary>Decides whether a notification is presented while the app is in front.</summary>
    public delegate bool UNCShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification);

    /// <summary>Notification center: a scheduled notification is printed.</summary>
    public class NSUserNotificationCenter : NSObject
    {
        /// <summary>The shared center.</summary>
        public static NSUserNotificationCenter DefaultUserNotificationCenter { get; } = new NSUserNotificationCenter();
        /// <summary>Raised when delivered or clicked (never here).</summary>
        public event EventHandler DidDeliverNotification, DidActivateNotification;
        /// <summary>Asked whether to present (inert).</summary>
        public UNCShouldPresentNotification ShouldPresentNotification;
        /// <summary>Prints <c>notification: title | text</c>.</summary>
        public void ScheduleNotification(NSUserNotification n)
        {
            Terminal.Print("notification: " + n.Title + " | " + n.InformativeText);
        }
    }
}
