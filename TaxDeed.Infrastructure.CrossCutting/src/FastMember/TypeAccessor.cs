using System;
using System.Text;
using System.Xml;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember
{
    /// <summary>
    /// Reads and writes members by name; hands on to the FastMember package.
    /// </summary>
    public class TypeAccessor
    {
        private readonly global::FastMember.TypeAccessor _accessor;

        private TypeAccessor(global::FastMember.TypeAccessor accessor) { _accessor = accessor; }

        public static TypeAccessor Create(Type type) { return new TypeAccessor(global::FastMember.TypeAccessor.Create(type)); }

        public object this[object target, string name]
        {
            get { return _accessor[target, name]; }
            set { _accessor[target, name] = value; }
        }

        public global::FastMember.MemberSet GetMembers() { return _accessor.GetMembers(); }
    }

    public static class FastSerialize
    {
        /// <summary>
        /// Audit text: &lt;typeName&gt; holding one element per simple member (value types and strings), as the
        /// audit window reads it back; collections and related entities are left out.
        /// </summary>
        public static string SerializeObject(object entity, string typeName, TypeAccessor accessor)
        {
            var sb = new StringBuilder();
            using (var xw = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                xw.WriteStartElement(typeName);
                foreach (var member in accessor.GetMembers())
                {
                    Type t = Nullable.GetUnderlyingType(member.Type) ?? member.Type;
                    if (!(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid)))
                        continue;
                    object value;
                    // A getter that needs related records the object lacks (a copy without its
                    // status list, say) is written empty, like a null, so the old and the new
                    // value keep the same elements.
                    try { value = accessor[entity, member.Name]; }
                    catch (Exception) { value = null; }
                    xw.WriteElementString(member.Name, value == null ? "" : (value is DateTime d ? d.ToString("s") : value.ToString()));
                }
                xw.WriteEndElement();
            }
            return sb.ToString();
        }
    }
}
