// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Diagnostics): the DirectX diagnostics
// container; written from this project's callers (see README, stubs/).
namespace Microsoft.DirectX.Diagnostics
{
    /// <summary>
    /// Handed to the DirectX report writer; there is no DirectX installation here to describe.
    /// </summary>
    public class Container
    {
        public Container(bool getWhqlInfo)
        {
        }
    }
}
