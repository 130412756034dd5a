// Stands in, under Mono only, for the WPF base types (WindowsBase) that the imaging code names in its
// signatures; Mono has no WPF. Plain values.
namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Int32Rect
    {
        public static Int32Rect Empty { get { return new Int32Rect(); } }
    }
}
