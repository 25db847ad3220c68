// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): vertex formats and the device
// resources a render batch keeps; written from this project's callers (see README, stubs/).
using System;

namespace Microsoft.DirectX.Direct3D
{
    public sealed class CustomVertex
    {
        private CustomVertex()
        {
        }

        /// <summary>
        /// A position with one pair of texture coordinates.
        /// </summary>
        public struct PositionTextured
        {
            public float X;
            public float Y;
            public float Z;
            public float Tu;
            public float Tv;

            public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
            {
                X = xvalue;
                Y = yvalue;
                Z = zvalue;
                Tu = u;
                Tv = v;
            }

            public PositionTextured(Vector3 pos, float u, float v)
                : this(pos.X, pos.Y, pos.Z, u, v)
            {
            }
        }

        /// <summary>
        /// A position with an ARGB colour.
        /// </summary>
        public struct PositionColored
        {
            public float X;
            public float Y;
            public float Z;
            public int Color;

            public PositionColored(float xvalue, float yvalue, float zvalue, int c)
            {
                X = xvalue;
                Y = yvalue;
                Z = zvalue;
                Color = c;
            }

            public PositionColored(Vector3 value, int c)
                : this(value.X, value.Y, value.Z, c)
            {
            }
        }
    }

    public class VertexBuffer : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    public class IndexBuffer : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    public class Texture : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
