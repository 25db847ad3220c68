// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): a 2D vector; written from this project's
// callers (see README, stubs/).
namespace Microsoft.DirectX
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float valueX, float valueY)
        {
            X = valueX;
            Y = valueY;
        }
    }
}
