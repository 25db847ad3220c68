using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace LorviRex
{
    /// <summary>
    /// Makes the Direct3D device that draws onto a control, and keeps the settings it was made with.
    /// </summary>
    public class DXGraphics
    {
        /// <summary>
        /// How the current device was made.
        /// </summary>
        public class DeviceSettings
        {
            public int AdapterOrdinal;
            public DeviceType DeviceType;
            public CreateFlags BehaviorFlags;
            public PresentParameters PresentParameters;
        }

        private Device device;
        private DeviceSettings currentSettings = new DeviceSettings();

        public Device Device
        {
            get { return device; }
        }

        public DeviceSettings CurrentSettings
        {
            get { return currentSettings; }
        }

        /// <summary>
        /// Makes a device on the default adapter drawing onto control, with a back buffer of
        /// width x height and a 16-bit depth buffer. A device for printing has a back buffer in a
        /// known pixel format (X8R8G8B8) so it can be read back; on screen it takes the desktop's.
        /// Returns whether a device was made; when making it throws, Device stays null and the
        /// exception goes to the caller.
        /// </summary>
        public bool Initialize(bool windowed, Control control, int width, int height, bool printing)
        {
            PresentParameters pp = new PresentParameters();
            pp.Windowed = windowed;
            pp.SwapEffect = SwapEffect.Discard;
            pp.BackBufferWidth = width;
            pp.BackBufferHeight = height;
            pp.BackBufferFormat = printing ? Format.X8R8G8B8 : Format.Unknown;
            pp.EnableAutoDepthStencil = true;
            pp.AutoDepthStencilFormat = DepthFormat.D16;

            DeviceSettings settings = new DeviceSettings();
            settings.AdapterOrdinal = 0;
            settings.DeviceType = DeviceType.Hardware;
            settings.PresentParameters = pp;
            settings.BehaviorFlags = CreateFlags.HardwareVertexProcessing;
            currentSettings = settings;

            device = null;
            device = new Device(settings.AdapterOrdinal, settings.DeviceType, control, settings.BehaviorFlags, pp);
            return device != null;
        }
    }
}
