// Replacement of the Windows library System.Management (WMI) (see README, stubs/): a WMI class and
// its instances, answered from the Linux host; written from this project's callers.
namespace System.Management
{
    /// <summary>
    /// The classes answered are those of ManagementObjectSearcher; any other has no instances here.
    /// </summary>
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string className)
        {
            this.className = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            return ManagementObjectSearcher.Objects(this.className, ManagementObjectSearcher.Instances(this.className));
        }
    }
}
