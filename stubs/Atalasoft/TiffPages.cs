// Part of the Atalasoft stand-in: writes a System.Drawing bitmap as a TIFF with BitMiracle.LibTiff.NET, since
// Mono's libgdiplus cannot write Group 4.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BitMiracle.LibTiff.Classic;

namespace StandIn
{
    internal static class TiffPages
    {
        /// <summary>A bitonal page is thresholded and saved Group 4, others RGB with LZW; tags are (id, value) pairs.</summary>
        internal static byte[] Write(Bitmap page, bool bitonal, IList<KeyValuePair<int, object>> tags)
        {
            var ms = new MemoryStream();
            using (var tif = Tiff.ClientOpen("mem", "w", ms, new TiffStream()))
            {
                int w = page.Width, h = page.Height;
                tif.SetField(TiffTag.IMAGEWIDTH, w);
                tif.SetField(TiffTag.IMAGELENGTH, h);
                tif.SetField(TiffTag.XRESOLUTION, (double)page.HorizontalResolution);
                tif.SetField(TiffTag.YRESOLUTION, (double)page.VerticalResolution);
                tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tif.SetField(TiffTag.ROWSPERSTRIP, h);
                tif.SetField(TiffTag.SAMPLESPERPIXEL, bitonal ? 1 : 3);
                tif.SetField(TiffTag.BITSPERSAMPLE, bitonal ? 1 : 8);
                tif.SetField(TiffTag.PHOTOMETRIC, bitonal ? Photometric.MINISWHITE : Photometric.RGB);
                tif.SetField(TiffTag.COMPRESSION, bitonal ? Compression.CCITTFAX4 : Compression.LZW);
                if (tags != null)
                    foreach (var tag in tags)
                        tif.SetField((TiffTag)tag.Key, tag.Value);
                using (var bmp = new Bitmap(w, h))
                {
                    using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.White); g.DrawImage(page, 0, 0, w, h); }
                    var data = bmp.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var argb = new byte[data.Stride * h];
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, argb, 0, argb.Length);
                    bmp.UnlockBits(data);
                    var row = new byte[bitonal ? (w + 7) / 8 : w * 3];
                    for (int y = 0; y < h; y++)
                    {
                        System.Array.Clear(row, 0, row.Length);
                        for (int x = 0; x < w; x++)
                        {
                            int i = y * data.Stride + x * 4;
                            if (!bitonal) { row[x * 3] = argb[i + 2]; row[x * 3 + 1] = argb[i + 1]; row[x * 3 + 2] = argb[i]; }
                            else if (argb[i] + argb[i + 1] + argb[i + 2] < 384) row[x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                        tif.WriteScanline(row, y);
                    }
                }
                tif.WriteDirectory();
            }
            return ms.ToArray();
        }
    }
}
