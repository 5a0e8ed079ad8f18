/*
 * Empty internal marker attribute; warnings are disabled for this file.
 */
#pragma warning disable
namespace Microsoft.CodeAnalysis
{
    using Attribute = System.Attribute;
   
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}
