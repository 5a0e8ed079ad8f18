/*
 * Stand-in for Xamarin.Mac: the native-sized number structs System.nint and System.nfloat (64-bit
 * sizes) with the conversions and operators SydaDor uses. The value field is named v, as Mono's
 * JIT expects of these two structs in an assembly named Xamarin.Mac.
 */
namespace System
{
    /// <summary>Native-sized signed integer: implicit from int, explicit to int, implicit to long.</summary>
    public struct nint
    {
        readonly long v;
        /// <summary>Wraps a 64-bit value.</summary>
        public nint(long value) { v = value; }
        /// <summary>Widens an int.</summary>
        public static implicit operator nint(int i) { return new nint(i); }
        /// <summary>Narrows a long.</summary>
        public static explicit operator nint(long l) { return new nint(l); }
        /// <summary>Widens to long.</summary>
        public static implicit operator long(nint n) { return n.v; }
        /// <summary>Narrows to int.</summary>
        public static explicit operator int(nint n) { return (int)n.v; }
        /// <summary>Sum.</summary>
        public static nint operator +(nint a, nint b) { return new nint(a.v + b.v); }
        /// <summary>Difference.</summary>
        public static nint operator -(nint a, nint b) { return new nint(a.v - b.v); }
        /// <summary>Next value.</summary>
        public static nint operator ++(nint a) { return new nint(a.v + 1); }
        /// <summary>Equal values.</summary>
        public static bool operator ==(nint a, nint b) { return a.v == b.v; }
        /// <summary>Different values.</summary>
        public static bool operator !=(nint a, nint b) { return a.v != b.v; }
        /// <summary>Less than.</summary>
        public static bool operator <(nint a, nint b) { return a.v < b.v; }
        /// <summary>Greater than.</summary>
        public static bool operator >(nint a, nint b) { return a.v > b.v; }
        /// <summary>Less or equal.</summary>
        public static bool operator <=(nint a, nint b) { return a.v <= b.v; }
        /// <summary>Greater or equal.</summary>
        public static bool operator >=(nint a, nint b) { return a.v >= b.v; }
        /// <summary>Same value.</summary>
        public override bool Equals(object o) { return o is nint && ((nint)o).v == v; }
        /// <summary>Hash of the value.</summary>
        public override int GetHashCode() { return v.GetHashCode(); }
        /// <summary>The value as text.</summary>
        public override string ToString() { return v.ToString(); }
    }

    /// <summary>Native-sized floating point number: implicit from float, implicit to double.</summary>
    public struct nfloat
    {
        readonly double v;
        /// <summary>Wraps a double.</summary>
        public nfloat(double value) { v = value; }
        /// <summary>Widens a float.</summary>
        public static implicit operator nfloat(float f) { return new nfloat(f); }
        /// <summary>Narrows a double.</summary>
        public static explicit operator nfloat(double d) { return new nfloat(d); }
        /// <summary>Widens to double.</summary>
        public static implicit operator double(nfloat n) { return n.v; }
        /// <summary>Sum.</summary>
        public static nfloat operator +(nfloat a, nfloat b) { return new nfloat(a.v + b.v); }
        /// <summary>Difference.</summary>
        public static nfloat operator -(nfloat a, nfloat b) { return new nfloat(a.v - b.v); }
        /// <summary>Product.</summary>
        public static nfloat operator *(nfloat a, nfloat b) { return new nfloat(a.v * b.v); }
        /// <summary>The value as text.</summary>
        public override string ToString() { return v.ToString(Globalization.CultureInfo.InvariantCulture); }
    }
}
