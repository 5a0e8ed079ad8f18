/*
 * Stand-in for Xamarin.Mac: the terminal that takes the place of the screen, mouse and keyboard
 * (in place of the CoreFoundation run loop). It prints what a person would see as tagged lines
 * (window:, alert:, notification:, status item:, open:, say:, animate:, terminate) and runs the
 * commands read from standard input: menu, click, type, check, select, show, show menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace CoreFoundation
{
    /// <summary>The terminal: output lines, the command loop and the answers to alerts.</summary>
    public static class Terminal
    {
        /// <summary>Held while a command runs and while a line is printed.</summary>
        public static readonly object Lock = new object();
        static TextReader _in = Console.In;
        static readonly List<NSWindow> _windows = new List<NSWindow>();
        /// <summary>The status item whose menu the menu commands use.</summary>
        internal static NSStatusItem StatusItem;

        /// <summary>Sets standard input and output to UTF-8 (output flushed each line).</summary>
        internal static void Start()
        {
            var enc = new UTF8Encoding(false);
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), enc) { AutoFlush = true });
            _in = new StreamReader(Console.OpenStandardInput(), enc);
        }

        /// <summary>Prints one line.</summary>
        public static void Print(string line)
        {
            lock (Lock) { Console.Out.WriteLine(line); Console.Out.Flush(); }
        }

        /// <summary>Next command line (empty lines and # comments skipped); at the end of input
        /// the calling thread waits until the program terminates.</summary>
        static string ReadLine()
        {
            string line;
            while ((line = _in.ReadLine()) != null)
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) return line.Trim();
            Thread.Sleep(Timeout.Infinite);
            return null;
        }

        /// <summary>Prints an alert line and reads the button pressed (title or 1-based number); returns its index.</summary>
        internal static int Ask(string line, List<string> buttons)
        {
            Print(line);
            while (true)
            {
                string answer = ReadLine();
                int n;
                if (int.TryParse(answer, out n) && n >= 1 && n <= buttons.Count) return n - 1;
                int i = buttons.FindIndex(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
                if (i >= 0) return i;
                Print("? press one of: " + string.Join(", ", buttons));
            }
        }

        internal static void WindowShown(NSWindow w)
        {
            lock (Lock)
            {
                if (_windows.LastOrDefault() == w) return; // already in front
                _windows.Remove(w); _windows.Add(w); Print("window: " + Runtime.RegisteredName(w.GetType()) + " shown");
            }
        }

        internal static void WindowClosed(NSWindow w)
        {
            lock (Lock) { _windows.Remove(w); Print("window: " + Runtime.RegisteredName(w.GetType()) + " closed"); }
        }

        /// <summary>Runs the commands from standard input until the program terminates.</summary>
        internal static void Run()
        {
            while (true)
            {
                string line = ReadLine();
                lock (Lock)
                {
                    try { Execute(line); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            }
        }

        static void Execute(string line)
        {
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            var front = _windows.LastOrDefault();
            var views = front?.ContentView == null ? new List<NSView>() : Tree(front.ContentView).ToList();
            if (cmd == "show") { if (rest == "menu") ShowMenu(); else foreach (var v in views) ShowView(v); return; }
            if (cmd == "menu")
            {
                var item = Find(MenuItems(), rest);
                if (item == null) Print("? no menu item " + rest);
                else if (item.Enabled && !item.Hidden) Runtime.SendAction(item);
                return;
            }
            // The name is the shortest leading part that names a control; the rest is the argument.
            string[] words = rest.Split(' ');
            NSView control = null; string arg = "";
            if (cmd == "click") control = Find(views, rest);
            else
                for (int n = 1; n <= (cmd == "type" ? words.Length : words.Length - 1) && control == null; n++)
                {
                    control = Find(views, string.Join(" ", words.Take(n)));
                    arg = string.Join(" ", words.Skip(n));
                }
            if (control == null) { Print("? no control " + rest + (front == null ? " (no window)" : "")); return; }
            if (Hidden(control) || (control as NSControl)?.Enabled == false) return;
            var button = control as NSButton;
            switch (cmd)
            {
                case "click":
                    // A check button only flips between on and off; an AppKit checkbox that allows
                    // the mixed state also steps through mixed on a click.
                    if (button != null && button.Kind == "check") button.State = button.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
                    if (button != null && button.Kind == "radio") SetRadio(button);
                    Binding.Push(control); Runtime.SendAction(control);
                    break;
                case "check":
                    var state = arg == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
                    if (button == null || button.State == state) return;
                    if (button.Kind == "radio" && state == NSCellStateValue.On) SetRadio(button); else button.State = state;
                    Binding.Push(control); Runtime.SendAction(control);
                    break;
                case "type":
                    var field = control as NSTextField;
                    if (field == null) return;
                    field.StringValue = arg;
                    var combo = control as NSComboBox;
                    if (combo != null)
                    {
                        combo.SelectItem(combo.ItemTexts().FindIndex(t => string.Equals(t, arg, StringComparison.OrdinalIgnoreCase)));
                        combo.StringValue = arg;
                    }
                    Binding.Push(control); field.EndEditing();
                    break;
                case "select":
                    int index = int.Parse(arg);
                    if (control is NSComboBox) ((NSComboBox)control).SelectItem(index);
                    else if (control is NSPopUpButton) ((NSPopUpButton)control).SelectItem(index);
                    else if (control is NSTableView)
                    {
                        var table = (NSTableView)control;
                        if (table.Delegate == null || table.Delegate.ShouldSelectRow(table, index)) table.SelectRow(index, false);
                        return;
                    }
                    else if (control is NSTabView)
                    {
                        var tabs = (NSTabView)control;
                        tabs.SelectAt(index);
                        // Only the did-select delegate method is called here; AppKit, when the
                        // user picks a tab, also asks tabView:shouldSelectTabViewItem: and calls
                        // tabView:willSelectTabViewItem: first, so a delegate that would veto a
                        // tab cannot stop this selection.
                        Runtime.Invoke(tabs.Delegate, "tabView:didSelectTabViewItem:", tabs, tabs.Selected);
                        return;
                    }
                    Binding.Push(control); Runtime.SendAction(control);
                    break;
                default:
                    Print("? unknown command " + cmd);
                    break;
            }
        }

        /// <summary>Switches a radio button on and the others of its group (same superview and
        /// action) off, passing their new state to their bindings.</summary>
        static void SetRadio(NSButton b)
        {
            if (b.Superview != null)
                foreach (var o in b.Superview.Subviews.OfType<NSButton>())
                    if (o != b && o.Kind == "radio" && o.ActionSelector == b.ActionSelector) { o.State = NSCellStateValue.Off; Binding.Push(o); }
            b.State = NSCellStateValue.On;
        }

        static IEnumerable<NSView> Tree(NSView v)
        {
            yield return v;
            foreach (var c in v.Children) foreach (var d in Tree(c)) yield return d;
        }

        static bool Hidden(NSView v) { for (; v != null; v = v.Superview) if (v.Hidden) return true; return false; }

        static IEnumerable<NSMenuItem> MenuItems() { return StatusItem?.Menu?.Items.Where(i => !i.IsSeparator) ?? new NSMenuItem[0]; }

        static string Title(NSObject o)
        {
            return (o as NSMenuItem)?.Title ?? (o as NSButton)?.Title ?? (o as NSBox)?.Title;
        }

        /// <summary>Outlet name, else identifier, else title.</summary>
        static string Name(NSObject o)
        {
            return o.XibName ?? (o as NSView)?.Identifier ?? (o as NSMenuItem)?.Identifier ?? Title(o);
        }

        static T Find<T>(IEnumerable<T> items, string name) where T : NSObject
        {
            return items.FirstOrDefault(o => o.XibName == name)
                ?? items.FirstOrDefault(o => ((o as NSView)?.Identifier ?? (o as NSMenuItem)?.Identifier) == name)
                ?? items.FirstOrDefault(o => Title(o) == name);
        }

        static void ShowMenu()
        {
            foreach (var i in MenuItems())
                Print("  " + Name(i) + " = " + i.Title + (i.Enabled ? "" : " [disabled]") + (i.Hidden ? " [hidden]" : ""));
        }

        static void ShowView(NSView v)
        {
            string name = Name(v), value;
            var button = v as NSButton;
            if (v is NSPopUpButton) value = Choices(((NSPopUpButton)v).IndexOfSelectedItem, ((NSPopUpButton)v).Menu.Items.Select(i => i.Title).ToList());
            else if (button != null) value = button.Kind == "push" ? button.Title : button.State == NSCellStateValue.On ? "on" : "off";
            else if (v is NSComboBox) value = ((NSComboBox)v).StringValue + " | " + Choices(((NSComboBox)v).SelectedIndex, ((NSComboBox)v).ItemTexts());
            else if (v is NSSecureTextField) value = new string('*', ((NSTextField)v).StringValue.Length);
            else if (v is NSTextField) { value = ((NSTextField)v).StringValue; name = name ?? "label"; }
            else if (v is NSTextView) value = ((NSTextView)v).Value.Replace("\n", "\\n");
            else if (v is NSTabView) { var t = (NSTabView)v; value = Choices(t.Items.IndexOf(t.Selected), t.Items.Select(i => i.Label).ToList()); }
            else if (v is NSTableView) value = Choices(((NSTableView)v).SelectedRow, Rows((NSTableView)v));
            else if (name != null) value = "(" + v.GetType().Name + ")";
            else return;
            Print("  " + (name ?? v.GetType().Name) + " = " + value + ((v as NSControl)?.Enabled == false ? " [disabled]" : "") + (Hidden(v) ? " [hidden]" : ""));
        }

        static string Choices(nint selected, List<string> items)
        {
            return "#" + selected + " of [" + string.Join(", ", items) + "]";
        }

        static List<string> Rows(NSTableView table)
        {
            var rows = new List<string>();
            nint count = table.DataSource == null ? 0 : table.DataSource.GetRowCount(table);
            for (nint r = 0; r < count; r++)
            {
                var cell = RowView(table, r) as NSTableCellView;
                rows.Add(cell?.TextField?.StringValue ?? r.ToString());
            }
            return rows;
        }

        static NSView RowView(NSTableView table, nint row)
        {
            var d = table.Delegate;
            var m = d?.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(x => ((ExportAttribute)Attribute.GetCustomAttribute(x, typeof(ExportAttribute)))?.Selector == "tableView:viewForTableColumn:row:");
            return m?.Invoke(d, new object[] { table, table.Columns.FirstOrDefault(), row }) as NSView;
        }
    }
}
