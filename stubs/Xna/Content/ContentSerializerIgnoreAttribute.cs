// Stand-in for XNA Framework 3.1 (not served by any registry): ContentSerializerIgnoreAttribute (a marker, read by nothing here).
using System;

namespace Microsoft.Xna.Framework.Content
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerIgnoreAttribute : Attribute { }
}
