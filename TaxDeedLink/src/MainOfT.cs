using System.Collections.Generic;

namespace TaxDeedLink
{
    /// <summary>
    /// Lookup tables of the records system, read through its global service.
    /// </summary>
    internal static class Main<T>
    {
        public static List<T> GetAll()
        {
            return Main.Instance().GlobalService.GetAll<T>();
        }

        public static T GetById(long id)
        {
            return Main.Instance().GlobalService.GetById<T>(id);
        }
    }
}
