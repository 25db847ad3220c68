// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): a 3D vector with real maths, including the
// D3DX screen projection and its inverse used for picking; written from this project's callers (see
// README, stubs/).
using System;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float valueX, float valueY, float valueZ)
        {
            X = valueX;
            Y = valueY;
            Z = valueZ;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3 operator *(Vector3 left, float right)
        {
            return new Vector3(left.X * right, left.Y * right, left.Z * right);
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public static float Dot(Vector3 left, Vector3 right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        public static Vector3 Cross(Vector3 left, Vector3 right)
        {
            return new Vector3(
                left.Y * right.Z - left.Z * right.Y,
                left.Z * right.X - left.X * right.Z,
                left.X * right.Y - left.Y * right.X);
        }

        public static Vector3 Normalize(Vector3 source)
        {
            float l = source.Length();
            return new Vector3(source.X / l, source.Y / l, source.Z / l);
        }

        /// <summary>
        /// Transforms the point (x, y, z, 1) by the matrix and divides by the resulting w.
        /// </summary>
        public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
        {
            Matrix m = sourceMatrix;
            double x = source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + m.M41;
            double y = source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + m.M42;
            double z = source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + m.M43;
            double w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            return new Vector3((float)(x / w), (float)(y / w), (float)(z / w));
        }

        /// <summary>
        /// World point to screen: x and y in viewport pixels (y down), z in the viewport's depth
        /// range. viewport is a Direct3D.Viewport.
        /// </summary>
        public static Vector3 Project(Vector3 v, object viewport, Matrix projection, Matrix view, Matrix world)
        {
            Viewport vp = (Viewport)viewport;
            Vector3 c = TransformCoordinate(v, world * view * projection);
            return new Vector3(
                vp.X + (1 + c.X) * vp.Width / 2,
                vp.Y + (1 - c.Y) * vp.Height / 2,
                vp.MinZ + c.Z * (vp.MaxZ - vp.MinZ));
        }

        /// <summary>
        /// Screen point (x, y in viewport pixels, z in the depth range) back to world space: the
        /// inverse of Project.
        /// </summary>
        public static Vector3 Unproject(Vector3 v, object viewport, Matrix projection, Matrix view, Matrix world)
        {
            Viewport vp = (Viewport)viewport;
            Vector3 c = new Vector3(
                (v.X - vp.X) * 2 / vp.Width - 1,
                1 - (v.Y - vp.Y) * 2 / vp.Height,
                (v.Z - vp.MinZ) / (vp.MaxZ - vp.MinZ));
            return TransformCoordinate(c, Matrix.Invert(world * view * projection));
        }
    }
}
