// Stand-in for the Topaz signature pad control (Topaz.SigPlusNET), a device: a plain WinForms control that
// finds no tablet connected, so it holds no points and gives no signature image.
using System.Drawing;
using System.Windows.Forms;

namespace Topaz
{
    public class SigPlusNET : Control
    {
        public bool TabletConnectQuery() => false;
        public void ClearTablet() { }
        public void SetTabletState(int state) { }
        public int NumberOfTabletPoints() => 0;
        public void SetImageXSize(int size) { }
        public void SetImageYSize(int size) { }
        public Image GetSigImage() => null;
    }
}
