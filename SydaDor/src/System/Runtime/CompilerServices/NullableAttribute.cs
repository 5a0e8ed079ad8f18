/*
 * Internal attribute carrying nullability flags for classes, events, fields, generic parameters,
 * parameters, properties and return values.
 */
#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;
   
    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Event |
    AttributeTargets.Field |
    AttributeTargets.GenericParameter |
    AttributeTargets.Parameter |
    AttributeTargets.Property |
    AttributeTargets.ReturnValue,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte is wrapped in a one-element array, so NullableFlags is always an array;
        /// the array constructor keeps the array it is given.
        /// </summary>
        public NullableAttribute(byte value) => NullableFlags = new byte[] { value };
        public NullableAttribute(byte[] value) => NullableFlags = value;
    }
}
