// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the D3DX screen-space line; written
// from this project's callers (see README, stubs/).
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    public class Line
    {
        public Line(Device device)
        {
            Width = 1f;
        }

        public float Width { get; set; }

        /// <summary>
        /// The stand-in's device draws nothing, so neither does a line.
        /// </summary>
        public void Draw(Vector2[] vertexList, Color color)
        {
        }
    }

    public static class Geometry
    {
        public static float DegreeToRadian(float degree)
        {
            return (float)(degree * System.Math.PI / 180.0);
        }
    }
}
