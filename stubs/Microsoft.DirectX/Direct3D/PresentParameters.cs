// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): how a device presents; written from
// this project's callers (see README, stubs/).
namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// A back buffer width or height of 0 takes the render window's client size.
    /// </summary>
    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect = SwapEffect.Discard;
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat = Format.Unknown;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat = DepthFormat.Unknown;

        /// <summary>
        /// One "Name: value" line per setting.
        /// </summary>
        public override string ToString()
        {
            return "Windowed: " + Windowed + "\n"
                + "SwapEffect: " + SwapEffect + "\n"
                + "BackBufferWidth: " + BackBufferWidth + "\n"
                + "BackBufferHeight: " + BackBufferHeight + "\n"
                + "BackBufferFormat: " + BackBufferFormat + "\n"
                + "EnableAutoDepthStencil: " + EnableAutoDepthStencil + "\n"
                + "AutoDepthStencilFormat: " + AutoDepthStencilFormat + "\n";
        }
    }
}
