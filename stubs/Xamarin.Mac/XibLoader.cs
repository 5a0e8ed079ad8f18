/*
 * Stand-in for Xamarin.Mac: the xib loader of the stand-in (in place of the nib loading of
 * AppKit). It reads the part of Interface Builder's XML that the app's xibs use: creates the
 * objects, builds the view and menu trees, sets outlets, remembers actions, makes the bindings
 * and then calls AwakeFromNib (File's Owner last). It also reads Info.plist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AppKit;
using Foundation;

namespace ObjCRuntime
{
    /// <summary>Loads &lt;name&gt;.xib files from the bundle folder.</summary>
    internal static class XibLoader
    {
        static readonly Dictionary<string, Type> Elements = new Dictionary<string, Type>
        {
            { "window", typeof(NSWindow) }, { "view", typeof(NSView) }, { "customView", typeof(NSView) },
            { "button", typeof(NSButton) }, { "textField", typeof(NSTextField) }, { "secureTextField", typeof(NSSecureTextField) },
            { "comboBox", typeof(NSComboBox) }, { "popUpButton", typeof(NSPopUpButton) }, { "tabView", typeof(NSTabView) },
            { "tabViewItem", typeof(NSTabViewItem) }, { "tableView", typeof(NSTableView) }, { "tableColumn", typeof(NSTableColumn) },
            { "scrollView", typeof(NSScrollView) }, { "textView", typeof(NSTextView) }, { "imageView", typeof(NSImageView) },
            { "box", typeof(NSBox) }, { "menu", typeof(NSMenu) }, { "menuItem", typeof(NSMenuItem) }, { "customObject", null },
        };

        /// <summary>Loads a nib with the given File's Owner.</summary>
        internal static void Load(string name, NSObject owner)
        {
            // Reads the Interface Builder XML source (<name>.xib) from the bundle's resource
            // folder, unlike AppKit, which loads compiled .nib files, so the .xib files must be
            // shipped uncompiled for this stub.
            var doc = XDocument.Load(Path.Combine(NSBundle.MainBundle.ResourcePath, name + ".xib"));
            var ids = new Dictionary<string, NSObject> { { "-2", owner }, { "-1", owner }, { "-3", NSApplication.SharedApplication } };
            var created = new List<NSObject>();
            Build(doc.Root.Element("objects"), null, ids, created);
            foreach (var c in doc.Descendants("connections"))
            {
                var source = c.Ancestors().Select(a => Id(a, ids)).FirstOrDefault(o => o != null);
                if (source != null) foreach (var e in c.Elements()) Connect(source, e, ids);
            }
            foreach (var o in created) o.AwakeFromNib();
            owner.AwakeFromNib();
        }

        static NSObject Id(XElement e, Dictionary<string, NSObject> ids)
        {
            NSObject o;
            return ids.TryGetValue((string)e.Attribute("id") ?? "", out o) ? o : null;
        }

        static void Build(XElement el, NSObject parent, Dictionary<string, NSObject> ids, List<NSObject> created)
        {
            foreach (var e in el.Elements())
            {
                string id = (string)e.Attribute("id"), cls = (string)e.Attribute("customClass");
                Type type;
                if (id != null && id.StartsWith("-")) continue;
                if (!Elements.TryGetValue(e.Name.LocalName, out type)) { Build(e, parent, ids, created); continue; }
                if (cls != null) type = Runtime.FindType(cls) ?? type;
                if (type == null) { Console.Error.WriteLine("xib: unknown class " + cls); continue; }
                var o = Runtime.Create(type);
                if (id != null) ids[id] = o;
                created.Add(o);
                Configure(o, e);
                Attach(parent, o, (string)e.Attribute("key"));
                Build(e, o, ids, created);
            }
        }

        static void Configure(NSObject o, XElement e)
        {
            var cell = e.Elements().FirstOrDefault(c => (string)c.Attribute("key") == "cell");
            Func<string, string> a = n => (string)e.Attribute(n) ?? (string)cell?.Attribute(n);
            string title = a("title"), ident = (string)e.Attribute("identifier");
            bool hidden = a("hidden") == "YES", enabled = a("enabled") != "NO";
            var view = o as NSView;
            if (view != null) { view.Hidden = hidden; view.Identifier = ident; }
            if (o is NSControl) ((NSControl)o).Enabled = enabled;
            var button = o as NSButton;
            if (button != null)
            {
                button.Title = title;
                button.Kind = a("type") == "check" || a("type") == "radio" ? a("type") : "push";
                button.State = a("state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            else if (o is NSTextField) ((NSTextField)o).StringValue = title ?? "";
            if (o is NSComboBox) ((NSComboBox)o).Values.AddRange(e.Descendants("objectValues").Elements().Select(s => s.Value));
            if (o is NSBox) ((NSBox)o).Title = title;
            if (o is NSWindow)
            {
                var w = (NSWindow)o; w.Title = title;
                var r = e.Elements("rect").FirstOrDefault(x => (string)x.Attribute("key") == "contentRect");
                if (r != null) w.Frame = new CoreGraphics.CGRect((float)(double)r.Attribute("x"), (float)(double)r.Attribute("y"), (float)(double)r.Attribute("width"), (float)(double)r.Attribute("height"));
            }
            var item = o as NSMenuItem;
            if (item != null) { item.Title = title; item.Identifier = ident; item.Enabled = enabled; item.Hidden = hidden; item.IsSeparator = a("isSeparatorItem") == "YES"; }
            if (o is NSMenu) ((NSMenu)o).Title = title;
            if (o is NSTabViewItem) { ((NSTabViewItem)o).Label = a("label"); ((NSTabViewItem)o).Identifier = ident == null ? null : new NSString(ident); }
        }

        static void Attach(NSObject parent, NSObject o, string key)
        {
            var view = o as NSView;
            if (parent is NSWindow && view != null) ((NSWindow)parent).ContentView = view;
            else if (parent is NSScrollView && view != null && ((NSScrollView)parent).DocumentView == null) { ((NSScrollView)parent).DocumentView = view; view.Superview = (NSView)parent; }
            else if (parent is NSTabView && o is NSTabViewItem) ((NSTabView)parent).Add((NSTabViewItem)o);
            else if (parent is NSTabViewItem && view != null) { ((NSTabViewItem)parent).View = view; view.Superview = ((NSTabViewItem)parent).TabView; }
            else if (parent is NSView && view != null) ((NSView)parent).AddSubview(view);
            else if (parent is NSMenu && o is NSMenuItem) ((NSMenu)parent).AddItem((NSMenuItem)o);
            else if (parent is NSMenuItem && o is NSMenu) ((NSMenuItem)parent).Submenu = (NSMenu)o;
            else if (parent is NSPopUpButton && o is NSMenu) ((NSPopUpButton)parent).Menu = (NSMenu)o;
            else if (parent is NSTableView && o is NSTableColumn) ((NSTableView)parent).Columns.Add((NSTableColumn)o);
        }

        static void Connect(NSObject source, XElement c, Dictionary<string, NSObject> ids)
        {
            NSObject dest;
            ids.TryGetValue((string)c.Attribute("destination") ?? (string)c.Attribute("target") ?? "", out dest);
            switch (c.Name.LocalName)
            {
                case "outlet":
                    string prop = (string)c.Attribute("property");
                    Runtime.SetOutlet(source, prop, dest);
                    if (dest != null && dest.XibName == null && (dest is NSView || dest is NSMenuItem) && !(source is NSView || source is NSWindow || source is NSMenuItem))
                        dest.XibName = prop;
                    break;
                case "action":
                    source.ActionTarget = dest;
                    source.ActionSelector = (string)c.Attribute("selector");
                    break;
                case "binding":
                    // Only the negate-boolean transformer is honoured, found by searching the
                    // element's text; any other value transformer or binding option is ignored,
                    // unlike Cocoa bindings, which apply them.
                    if (dest != null) Binding.Add(source, (string)c.Attribute("name"), dest, (string)c.Attribute("keyPath"), c.ToString().Contains("NSNegateBoolean"));
                    break;
            }
        }

        /// <summary>Reads the top-level string/true/false/number values of an XML property list.</summary>
        internal static Dictionary<string, string> ReadPlist(string path)
        {
            var d = new Dictionary<string, string>();
            // Only XML property lists load here; Foundation also reads binary ones, but
            // XDocument.Load throws on those.
            var dict = XDocument.Load(path).Root.Element("dict");
            foreach (var k in dict.Elements("key"))
            {
                var v = k.ElementsAfterSelf().FirstOrDefault();
                // Nested arrays and dicts become the concatenated text of their children, unlike
                // Foundation, which keeps them as structured values.
                if (v != null) d[k.Value] = v.Name.LocalName == "true" || v.Name.LocalName == "false" ? v.Name.LocalName : v.Value;
            }
            return d;
        }
    }
}
