/*
 * Internal attribute carrying one nullability byte, Flag, for a class, delegate, interface, method
 * or struct; it is allowed once per target and is not inherited.
 */
#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Delegate |
    AttributeTargets.Interface |
    AttributeTargets.Method |
    AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte value) => Flag = value;
    }
}
