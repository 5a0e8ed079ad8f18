/*
 * Stand-in for Xamarin.Mac: the runtime side of the stand-in in place of the Objective-C runtime:
 * the registry of [Register]ed classes, creating objects for xibs, setting outlets, sending
 * actions to [Action]/[Export] methods, key paths through [Export] names, and the xib bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppKit;
using Foundation;

namespace ObjCRuntime
{
    /// <summary>Class registry, object creation, outlets, actions and key paths.</summary>
    public static class Runtime
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static Dictionary<string, Type> _types;

        /// <summary>The class registered under a name (or a stand-in AppKit/Foundation class of that name).</summary>
        public static Type FindType(string name)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                        if (reg != null) _types[reg.Name] = t;
                        else if (t.Assembly == typeof(Runtime).Assembly && (t.Namespace == "AppKit" || t.Namespace == "Foundation") && !_types.ContainsKey(t.Name)) _types[t.Name] = t;
                    }
                }
            }
            Type found;
            return _types.TryGetValue(name, out found) ? found : null;
        }

        /// <summary>The [Register] name of a class, else its name.</summary>
        public static string RegisteredName(Type t)
        {
            return t.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? t.Name;
        }

        /// <summary>Creates an object: parameterless constructor, else (NSCoder), else (IntPtr).</summary>
        internal static NSObject Create(Type t)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var c = t.GetConstructor(flags, null, Type.EmptyTypes, null);
            if (c != null) return (NSObject)c.Invoke(null);
            c = t.GetConstructor(flags, null, new[] { typeof(NSCoder) }, null);
            if (c != null) return (NSObject)c.Invoke(new object[] { new NSCoder() });
            return (NSObject)t.GetConstructor(flags, null, new[] { typeof(IntPtr) }, null).Invoke(new object[] { IntPtr.Zero });
        }

        static IEnumerable<Type> Hierarchy(Type t) { for (; t != null; t = t.BaseType) yield return t; }

        /// <summary>Sets an outlet: the property or field of that name (any visibility, case
        /// ignored if no exact match) that can take the value.</summary>
        internal static void SetOutlet(object target, string name, object value)
        {
            foreach (var ignoreCase in new[] { false, true })
                foreach (var t in Hierarchy(target.GetType()))
                {
                    var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                    // When no exact name fits, a name differing only in case is accepted on the
                    // second pass; outlet connection in Cocoa goes through key-value coding, which
                    // matches the name exactly.
                    var p = t.GetProperties(All).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && x.CanWrite && (value == null || x.PropertyType.IsInstanceOfType(value)));
                    if (p != null) { p.SetValue(target, value); return; }
                    var f = t.GetFields(All).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && (value == null || x.FieldType.IsInstanceOfType(value)));
                    if (f != null) { f.SetValue(target, value); return; }
                }
            Console.Error.WriteLine("xib: no outlet " + name + " on " + target.GetType().Name);
        }

        /// <summary>Calls the method exported (or [Action]) under a selector; false if none.</summary>
        internal static bool Invoke(object target, string selector, params object[] args)
        {
            if (target == null) return false;
            foreach (var t in Hierarchy(target.GetType()))
                foreach (var m in t.GetMethods(All))
                {
                    if (m.GetCustomAttribute<ActionAttribute>()?.Selector != selector && m.GetCustomAttribute<ExportAttribute>()?.Selector != selector) continue;
                    var ps = m.GetParameters();
                    try { m.Invoke(target, args.Take(ps.Length).ToArray()); }
                    catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
                    return true;
                }
            return false;
        }

        /// <summary>Sends a control's or menu item's action to its target.</summary>
        internal static void SendAction(NSObject sender)
        {
            // A null ActionTarget makes Invoke return false, so the action is only reported on
            // standard error; AppKit would instead send a nil-targeted action up the responder
            // chain to the first object that implements the selector.
            if (sender.ActionSelector != null && !Invoke(sender.ActionTarget, sender.ActionSelector, sender))
                Console.Error.WriteLine("no action " + sender.ActionSelector + " on " + sender.ActionTarget);
        }

        static PropertyInfo Key(object o, string key)
        {
            foreach (var t in Hierarchy(o.GetType()))
            {
                var p = t.GetProperties(All).FirstOrDefault(x => x.GetCustomAttribute<ExportAttribute>()?.Selector == key)
                    ?? t.GetProperties(All).FirstOrDefault(x => x.Name == key);
                if (p != null) return p;
            }
            return null;
        }

        /// <summary>Walks a key path to its last object and property; false if a step is missing.</summary>
        internal static bool Resolve(object o, string keyPath, out object owner, out PropertyInfo prop)
        {
            owner = null; prop = null;
            var keys = keyPath.Split('.');
            for (int i = 0; i < keys.Length; i++)
            {
                if (o == null) return false;
                var p = Key(o, keys[i]);
                if (p == null) return false;
                if (i == keys.Length - 1) { owner = o; prop = p; return true; }
                o = p.GetValue(o);
            }
            return false;
        }
    }

    /// <summary>A xib binding of a control to a key path (value, selectedIndex, hidden, enabled).</summary>
    internal class Binding
    {
        static readonly List<Binding> _all = new List<Binding>();
        static bool _refreshing;
        NSObject _control, _target; string _name, _keyPath; bool _negate;

        /// <summary>Makes the binding live and fills the control at once.</summary>
        internal static void Add(NSObject control, string name, NSObject target, string keyPath, bool negate)
        {
            var b = new Binding { _control = control, _name = name, _target = target, _keyPath = keyPath, _negate = negate };
            _all.Add(b);
            b.Pull();
        }

        /// <summary>Fills every bound control from its model again.</summary>
        internal static void RefreshAll()
        {
            // Every live binding is pulled again whichever key changed, and a DidChangeValue
            // raised during a refresh is dropped by the _refreshing guard; Cocoa bindings instead
            // observe each bound key path and update only the bindings whose key changed.
            if (_refreshing) return;
            _refreshing = true;
            try { foreach (var b in _all.ToArray()) b.Pull(); } finally { _refreshing = false; }
        }

        /// <summary>Pushes the user's input in a control into the bound model keys.</summary>
        internal static void Push(NSObject control)
        {
            foreach (var b in _all.Where(x => x._control == control && (x._name == "value" || x._name == "selectedIndex")).ToArray())
            {
                object owner; PropertyInfo p;
                if (!Runtime.Resolve(b._target, b._keyPath, out owner, out p) || !p.CanWrite) continue;
                var t = p.PropertyType;
                object v; nint index = -1; string text = (control as NSControl)?.StringValue;
                var button = control as NSButton;
                if (control is NSComboBox) index = ((NSComboBox)control).SelectedIndex;
                if (control is NSPopUpButton) { index = ((NSPopUpButton)control).IndexOfSelectedItem; text = ((NSPopUpButton)control).TitleOfSelectedItem; }
                if (button != null && button.Kind != "push" && !(control is NSPopUpButton)) v = button.State == NSCellStateValue.On;
                else if (index >= 0 && (b._name == "selectedIndex" || t != typeof(string))) v = (long)index;
                else v = text;
                try
                {
                    if (t == typeof(bool) && !(v is bool)) v = Convert.ToInt64(v) != 0;
                    else if (t != typeof(bool) && v is bool) v = (bool)v ? 1 : 0;
                    p.SetValue(owner, Convert.ChangeType(v, t));
                }
                catch (Exception e) { Console.Error.WriteLine("binding " + b._keyPath + ": " + (e.InnerException ?? e).Message); }
            }
        }

        void Pull()
        {
            object owner; PropertyInfo p; object v;
            if (!Runtime.Resolve(_target, _keyPath, out owner, out p)) return;
            try { v = p.GetValue(owner); } catch { return; }
            bool isNumber = v != null && !(v is string) && !(v is bool) && v is IConvertible;
            bool flag = v is bool ? (bool)v : isNumber ? Convert.ToInt64(v) != 0 : v != null;
            var view = _control as NSView;
            switch (_name)
            {
                case "hidden": if (view != null) view.Hidden = flag ^ _negate; return;
                case "enabled": if (_control is NSControl) ((NSControl)_control).Enabled = flag ^ _negate; return;
                case "selectedIndex": SetIndex(isNumber ? Convert.ToInt64(v) : -1); return;
                case "value": break;
                default: return;
            }
            var button = _control as NSButton;
            if (button != null && button.Kind != "push" && !(button is NSPopUpButton)) button.State = flag ? NSCellStateValue.On : NSCellStateValue.Off;
            else if (isNumber && (_control is NSComboBox || _control is NSPopUpButton)) SetIndex(Convert.ToInt64(v));
            else if (_control is NSPopUpButton) SetIndex(((NSPopUpButton)_control).Menu.Items.FindIndex(i => i.Title == v?.ToString()));
            else if (_control is NSControl) ((NSControl)_control).StringValue = v?.ToString() ?? "";
            else if (_control is NSTextView) ((NSTextView)_control).Value = v?.ToString() ?? "";
        }

        void SetIndex(long i)
        {
            if (_control is NSComboBox) ((NSComboBox)_control).SelectItem((nint)i);
            if (_control is NSPopUpButton) ((NSPopUpButton)_control).SelectItem((nint)i);
        }
    }
}
