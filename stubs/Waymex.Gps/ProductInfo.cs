// Stand-in for the Waymex GPS library (see README, stubs/): what a GPS device says it is; written
// from this project's callers.
namespace Waymex.Gps
{
    public class ProductInfo
    {
        public string ProductName { get; private set; }

        internal ProductInfo(string productName)
        {
            ProductName = productName;
        }
    }
}
