// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the exceptions the code catches
// and throws; written from this project's callers (see README, stubs/).
namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// The device was lost (another program took the display) and cannot be reset yet.
    /// </summary>
    public class DeviceLostException : DirectXException
    {
        public DeviceLostException()
        {
        }
    }

    /// <summary>
    /// The device was lost and can now be reset.
    /// </summary>
    public class DeviceNotResetException : DirectXException
    {
        public DeviceNotResetException()
        {
        }
    }

    public class Direct3DXException : DirectXException
    {
        public Direct3DXException(string message)
            : base(message)
        {
        }
    }
}
