using System.Configuration;
using Dalvaza.ServiceAgents;

namespace TaxDeedLink
{
    /// <summary>
    /// Started by the client as TaxDeedLink.exe "&lt;file&gt;#&lt;lookup&gt;"; the result is exchanged through files only.
    /// </summary>
    internal static class Program
    {
        static void Main(string[] args)
        {
            DalvazaConnection connection = new DalvazaConnection { FriendlyConnectionName = ConfigurationManager.AppSettings["Connection"] };
            TaxDeedLink.Main.Instance().SetActiveConnection(TaxDeedLink.Main.Instance().Logon(connection).ToXML());
            TaxDeedLink.Main.GetImage(args[0]);
        }
    }
}
