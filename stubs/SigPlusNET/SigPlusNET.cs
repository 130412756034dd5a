// Stand-in for the Topaz signature pad control (Topaz.SigPlusNET), a device: a plain WinForms control that
// finds no tablet connected, so it holds no points and gives no signature image.
using System.Drawing;
using System.Windows.Forms;

namespace Topaz
{
    public class SigPlusNET : Control
    {
        private int _imageXSize = 1, _imageYSize = 1;

        public bool TabletConnectQuery() => false;
        public void ClearTablet() { }
        public void SetTabletState(int state) { }
        public int GetTabletState() => 0;
        public int NumberOfTabletPoints() => 0;
        public void SetImageXSize(int size) => _imageXSize = size;
        public void SetImageYSize(int size) => _imageYSize = size;
        public Image GetSigImage() => new Bitmap(_imageXSize, _imageYSize);
    }
}
