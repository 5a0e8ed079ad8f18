/*
 * Stand-in for Xamarin.Mac: AppKit's windows, window controllers, views and controls as plain
 * objects with the members SydaDor calls (settings that only change the look are plain fields).
 * Showing a window (or bringing a visible one to the front) or closing it prints
 * "window: <class> shown|closed"; nothing is drawn. A window controller made with a nib name
 * loads <name>.xib the first time its Window is used.
 */
using System;
using System.Collections.Generic;
using CoreFoundation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
#pragma warning disable 0067

namespace AppKit
{
    /// <summary>Base of views, windows and controllers.</summary>
    public class NSResponder : NSObject
    {
        /// <summary>Whether it takes keyboard focus.</summary>
        public virtual bool AcceptsFirstResponder() { return false; }
    }

    /// <summary>Resizing behaviour.</summary>
    [Flags]
    public enum NSViewResizingMask { NotSizable = 0, WidthSizable = 2 }

    /// <summary>A view in a window's tree.</summary>
    public class NSView : NSResponder
    {
        internal readonly List<NSView> Subviews = new List<NSView>();
        internal NSWindow OwnWindow;
        /// <summary>Inert settings: position, tool tip, key loop, tag, resizing, accessibility.</summary>
        public CGRect Frame; public string ToolTip; public NSView NextKeyView; public nint Tag;
        /// <summary>Inert settings: resizing and accessibility.</summary>
        public NSViewResizingMask AutoresizingMask; public bool AccessibilityEnabled; public string AccessibilityValueDescription;
        /// <summary>Plain view.</summary>
        public NSView() { }
        /// <summary>View with a frame.</summary>
        public NSView(CGRect frame) { Frame = frame; }
        /// <summary>The view it lies in.</summary>
        public NSView Superview { get; internal set; }
        /// <summary>The window it lies in.</summary>
        public NSWindow Window { get { return OwnWindow ?? Superview?.Window; } }
        /// <summary>Hidden (with its subviews).</summary>
        public bool Hidden { get; set; }
        /// <summary>Identifier (from the xib).</summary>
        public string Identifier { get; set; }
        /// <summary>Adds a subview.</summary>
        public void AddSubview(NSView view) { view.Superview = this; Subviews.Add(view); }
        /// <summary>Views shown inside this one.</summary>
        internal virtual IEnumerable<NSView> Children { get { return Subviews; } }
    }

    /// <summary>A control: enabled state, string value and an action.</summary>
    public class NSControl : NSView
    {
        /// <summary>Plain control.</summary>
        public NSControl() { }
        /// <summary>Control with a frame.</summary>
        public NSControl(CGRect frame) : base(frame) { }
        /// <summary>Takes input.</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>Text value.</summary>
        public string StringValue { get; set; } = "";
    }

    /// <summary>Button states.</summary>
    public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }

    /// <summary>A push button, checkbox ("check") or radio button ("radio").</summary>
    public class NSButton : NSControl
    {
        internal string Kind = "push";
        /// <summary>Title.</summary>
        public string Title { get; set; }
        /// <summary>On/off state of a checkbox or radio button.</summary>
        public NSCellStateValue State { get; set; }
    }

    /// <summary>A pop-up button; its menu items are the choices.</summary>
    public class NSPopUpButton : NSButton
    {
        /// <summary>The choices.</summary>
        public NSMenu Menu { get; set; } = new NSMenu();
        /// <summary>Selected choice, -1 for none.</summary>
        public nint IndexOfSelectedItem { get; private set; } = -1;
        /// <summary>Title of the selected choice.</summary>
        public string TitleOfSelectedItem { get { return IndexOfSelectedItem >= 0 && IndexOfSelectedItem < Menu.Items.Count ? Menu.Items[(int)IndexOfSelectedItem].Title : null; } }
        /// <summary>Selects a choice.</summary>
        public void SelectItem(nint index) { IndexOfSelectedItem = index; }
    }

    /// <summary>A text field.</summary>
    public class NSTextField : NSControl
    {
        /// <summary>Inert look settings.</summary>
        public NSColor BackgroundColor; public bool Bordered, Selectable, Editable = true;
        /// <summary>Plain field.</summary>
        public NSTextField() { }
        /// <summary>Field with a frame.</summary>
        public NSTextField(CGRect frame) : base(frame) { }
        /// <summary>Raised when typing into the field ends.</summary>
        public event EventHandler EditingEnded;
        internal void EndEditing() { EditingEnded?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>A password field.</summary>
    public class NSSecureTextField : NSTextField { }

    /// <summary>A combo box; with UsesDataSource its items come from DataSource.</summary>
    public class NSComboBox : NSTextField
    {
        internal readonly List<string> Values = new List<string>();
        /// <summary>Height of an item (inert).</summary>
        public nfloat ItemHeight;
        /// <summary>Combo box for a native handle, from a xib, or with a frame.</summary>
        public NSComboBox(IntPtr handle) { }
        /// <summary>Combo box from a xib.</summary>
        public NSComboBox(NSCoder coder) { }
        /// <summary>Combo box with a frame.</summary>
        public NSComboBox(CGRect frame) : base(frame) { }
        /// <summary>Items come from DataSource.</summary>
        public bool UsesDataSource { get; set; }
        /// <summary>Source of the items.</summary>
        public NSComboBoxDataSource DataSource { get; set; }
        /// <summary>Selected item, -1 for none.</summary>
        public nint SelectedIndex { get; private set; } = -1;
        /// <summary>Selects an item and shows its text.</summary>
        public void SelectItem(nint index)
        {
            var items = ItemTexts();
            SelectedIndex = index >= 0 && index < items.Count ? index : (nint)(-1);
            if (SelectedIndex >= 0) StringValue = items[(int)index];
        }
        /// <summary>The item texts (from the data source or the xib).</summary>
        internal List<string> ItemTexts()
        {
            if (!UsesDataSource || DataSource == null) return new List<string>(Values);
            var list = new List<string>();
            for (nint i = 0; i < DataSource.ItemCount(this); i++) list.Add(DataSource.ObjectValueForItem(this, i)?.ToString());
            return list;
        }
    }

    /// <summary>Base of combo box data sources.</summary>
    public class NSComboBoxDataSource : NSObject
    {
        /// <summary>Number of items.</summary>
        public virtual nint ItemCount(NSComboBox comboBox) { return 0; }
        /// <summary>Item at an index.</summary>
        public virtual NSObject ObjectValueForItem(NSComboBox comboBox, nint index) { return null; }
        /// <summary>Index of an item text.</summary>
        public virtual nint IndexOfItem(NSComboBox comboBox, string value) { return -1; }
        /// <summary>Completion of typed text.</summary>
        public virtual string CompletedString(NSComboBox comboBox, string uncompletedString) { return null; }
    }

    /// <summary>An image view.</summary>
    public class NSImageView : NSControl
    {
        /// <summary>The image.</summary>
        public NSImage Image;
        /// <summary>Plain image view.</summary>
        public NSImageView() { }
        /// <summary>Image view with a frame.</summary>
        public NSImageView(CGRect frame) : base(frame) { }
    }

    /// <summary>A text view.</summary>
    public class NSTextView : NSView
    {
        /// <summary>The text.</summary>
        public string Value { get; set; } = "";
    }

    /// <summary>A box with a title.</summary>
    public class NSBox : NSView
    {
        /// <summary>Title.</summary>
        public string Title { get; set; }
    }

    /// <summary>A scroll view around a document view.</summary>
    public class NSScrollView : NSView
    {
        /// <summary>The scrolled view.</summary>
        public NSView DocumentView { get; set; }
        internal override IEnumerable<NSView> Children
        {
            get { foreach (var v in Subviews) yield return v; if (DocumentView != null && !Subviews.Contains(DocumentView)) yield return DocumentView; }
        }
    }

    /// <summary>A tab view.</summary>
    public class NSTabView : NSView
    {
        internal readonly List<NSTabViewItem> Items = new List<NSTabViewItem>();
        /// <summary>Delegate; gets tabView:didSelectTabViewItem: after a selection.</summary>
        public NSObject Delegate { get; set; }
        /// <summary>The selected tab.</summary>
        public NSTabViewItem Selected { get; private set; }
        /// <summary>Adds a tab.</summary>
        public void Add(NSTabViewItem item) { item.TabView = this; Items.Add(item); if (Selected == null) Selected = item; }
        /// <summary>Selects a tab by index.</summary>
        public void SelectAt(nint index) { Selected = Items[(int)index]; }
        internal override IEnumerable<NSView> Children
        {
            get { foreach (var v in Subviews) yield return v; foreach (var t in Items) if (t.View != null) yield return t.View; }
        }
    }

    /// <summary>Marks a tab view delegate.</summary>
    public interface INSTabViewDelegate { }

    /// <summary>One tab.</summary>
    public class NSTabViewItem : NSObject
    {
        /// <summary>Tab label.</summary>
        public string Label { get; set; }
        /// <summary>Identifier.</summary>
        public NSObject Identifier { get; set; }
        /// <summary>The tab's view.</summary>
        public NSView View { get; set; }
        /// <summary>The tab view holding it.</summary>
        public NSTabView TabView { get; internal set; }
    }

    /// <summary>A column of a table.</summary>
    public class NSTableColumn : NSObject { }

    /// <summary>A table cell view.</summary>
    public class NSTableCellView : NSView
    {
        /// <summary>Its image view.</summary>
        public NSImageView ImageView { get; set; }
        /// <summary>Its text field.</summary>
        public NSTextField TextField { get; set; }
    }

    /// <summary>A table; rows come from DataSource and the delegate's tableView:viewForTableColumn:row:.</summary>
    public class NSTableView : NSControl
    {
        internal readonly List<NSTableColumn> Columns = new List<NSTableColumn>();
        /// <summary>Row count source.</summary>
        public NSTableViewDataSource DataSource { get; set; }
        /// <summary>Delegate making the row views.</summary>
        public NSTableViewDelegate Delegate { get; set; }
        /// <summary>Selected row, -1 for none.</summary>
        public nint SelectedRow { get; private set; } = -1;
        /// <summary>Reloads the rows (they are asked for when shown).</summary>
        public void ReloadData() { }
        /// <summary>Selects a row.</summary>
        public void SelectRow(nint row, bool byExtendingSelection) { SelectedRow = row; }
        /// <summary>A reusable view (none are kept here).</summary>
        public NSView MakeView(string identifier, NSObject owner) { return null; }
    }

    /// <summary>Base of table data sources.</summary>
    public class NSTableViewDataSource : NSObject
    {
        /// <summary>Number of rows.</summary>
        public virtual nint GetRowCount(NSTableView tableView) { return 0; }
    }

    /// <summary>Base of table delegates.</summary>
    public class NSTableViewDelegate : NSObject
    {
        /// <summary>Asked before a row is selected.</summary>
        public virtual bool ShouldSelectRow(NSTableView tableView, nint row) { return true; }
        /// <summary>Type-to-select match.</summary>
        public virtual nint GetNextTypeSelectMatch(NSTableView tableView, nint startRow, nint endRow, string searchString) { return -1; }
        /// <summary>Asked before columns are reordered.</summary>
        public virtual bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex) { return false; }
    }

    /// <summary>Window levels.</summary>
    public enum NSWindowLevel : long { Normal = 0, PopUpMenu = 101 }

    /// <summary>Window behaviour across spaces.</summary>
    [Flags]
    public enum NSWindowCollectionBehavior : ulong { Default = 0, CanJoinAllSpaces = 1, Transient = 8, FullScreenAuxiliary = 256 }

    /// <summary>A window. Shown prints "window: class shown", Close "window: class closed".</summary>
    public class NSWindow : NSResponder
    {
        NSView _content;
        NSWindow _animating;
        /// <summary>Inert settings: behaviour across spaces and level.</summary>
        public NSWindowCollectionBehavior CollectionBehavior; public NSWindowLevel Level;
        /// <summary>Plain window.</summary>
        public NSWindow() { }
        /// <summary>Window for a native handle.</summary>
        public NSWindow(IntPtr handle) { }
        /// <summary>Window from a xib.</summary>
        public NSWindow(NSCoder coder) { }
        /// <summary>Title.</summary>
        public string Title { get; set; }
        /// <summary>Position and size.</summary>
        public CGRect Frame { get; set; } = new CGRect(0, 0, 480, 270);
        /// <summary>The view tree.</summary>
        public NSView ContentView { get { return _content; } set { _content = value; if (value != null) value.OwnWindow = this; } }
        /// <summary>On screen.</summary>
        public bool IsVisible { get; private set; }
        /// <summary>Animations by key (frameOrigin is used).</summary>
        public NSDictionary Animations { get; set; }
        /// <summary>Proxy whose SetFrameOrigin animates.</summary>
        public NSObject Animator { get { return new NSWindow { _animating = this }; } }
        /// <summary>Moves the window; through Animator with a frameOrigin animation it prints "animate: class".</summary>
        public void SetFrameOrigin(CGPoint origin)
        {
            var w = _animating ?? this;
            if (_animating != null && w.Animations != null && w.Animations.Items.ContainsKey("frameOrigin"))
                Terminal.Print("animate: " + Runtime.RegisteredName(w.GetType()));
            var f = w.Frame; f.Location = origin; w.Frame = f;
        }
        /// <summary>Shows the window (a visible one comes to the front) and makes it key.</summary>
        public void MakeKeyAndOrderFront(NSObject sender) { Show(); }
        /// <summary>Shows the window; a visible one comes to the front.</summary>
        public void OrderFront(NSObject sender) { Show(); }
        /// <summary>Shows the window; a visible one comes to the front.</summary>
        public void OrderFrontRegardless() { Show(); }
        /// <summary>Gives focus to a responder.</summary>
        public bool MakeFirstResponder(NSResponder responder) { return true; }
        /// <summary>Closes the window.</summary>
        public void Close() { if (IsVisible) { IsVisible = false; Terminal.WindowClosed(this); } }
        void Show() { IsVisible = true; Terminal.WindowShown(this); }
    }

    /// <summary>Window controller; with a nib name it loads the xib when Window is first used.</summary>
    public class NSWindowController : NSResponder
    {
        readonly string _nibName;
        NSWindow _window;
        bool _loaded;
        /// <summary>Controller for a native handle.</summary>
        public NSWindowController(IntPtr handle) { }
        /// <summary>Controller from a xib.</summary>
        public NSWindowController(NSCoder coder) { }
        /// <summary>Controller of the window in &lt;windowNibName&gt;.xib.</summary>
        public NSWindowController(string windowNibName) { _nibName = windowNibName; }
        /// <summary>The window; loads the nib (File's Owner = this controller) on first use.</summary>
        public virtual NSWindow Window
        {
            get
            {
                if (_window == null && _nibName != null && !_loaded) { _loaded = true; XibLoader.Load(_nibName, this); }
                return _window;
            }
            set { _window = value; }
        }
        /// <summary>Shows the window.</summary>
        public virtual void ShowWindow(NSObject sender) { Window?.MakeKeyAndOrderFront(sender); }
    }
}
