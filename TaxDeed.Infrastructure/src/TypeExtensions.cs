using System;
using System.Data.Entity.Core.Objects;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// type.GetObjectType() is ObjectContext.GetObjectType(type): the entity type behind a proxy
    /// type, so audit rows carry the entity's own name.
    /// </summary>
    internal static class TypeExtensions
    {
        public static Type GetObjectType(this Type type)
        {
            return ObjectContext.GetObjectType(type);
        }
    }
}
