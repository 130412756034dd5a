/*
 * Turns a DataTable into XML bytes that include its schema, and reads such bytes back into a new
 * table.
 */
using System.Data;
using System.IO;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer
{
    /// <summary>A DataTable as bytes and back: its XML with the schema.</summary>
    public static class DataTableConverter
    {
        public static byte[] ConvertDataTableToByteArray(DataTable dt)
        {
            // WriteXml needs a table name, so an unnamed table, the caller's own, is named "Table"
            // first.
            if (string.IsNullOrEmpty(dt.TableName)) dt.TableName = "Table";
            using (var ms = new MemoryStream())
            {
                dt.WriteXml(ms, XmlWriteMode.WriteSchema);
                return ms.ToArray();
            }
        }

        public static DataTable ConvertByteArrayToDataTable(byte[] data)
        {
            var dt = new DataTable();
            // ReadXml takes the columns and their types from the schema written alongside the
            // rows.
            using (var ms = new MemoryStream(data)) dt.ReadXml(ms);
            return dt;
        }
    }
}
