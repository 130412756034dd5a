/*
 * Serializable containers for saved printer configuration. PrinterSetup holds one printer's name,
 * notes, paper size, resolution, orientation, duplex options and a byte array, and PrintSettings
 * pairs a version string with an untyped list of setups.
 */
using System;
using System.Collections;
using System.Drawing.Printing;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Printing
{
    [Serializable()]
    public class PrinterSetup
    {
        public string PrinterNotes = "";
        public PaperSize PaperSize;
        public PrinterResolution PrintQuality;
        public bool Landscape;
        public bool CanDuplex;
        public Duplex DSided;
        public string NameOfPrinter = "";
        public byte[] Devmodearray;

        public PrinterSetup()
        { }
    }

    [Serializable()]
    public class PrintSettings
    {
        public string strVersion = "";
        public ArrayList alPrinterSetup = new ArrayList();

        public PrintSettings()
        { }
    }
}
