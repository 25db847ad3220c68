// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the 4x4 matrix with real maths, row-vector
// convention and left-handed helpers as in D3DX; written from this project's callers (see README,
// stubs/).
using System;

namespace Microsoft.DirectX
{
    /// <summary>
    /// A row-major 4x4 matrix; a point (x, y, z, 1) is multiplied on the left, so the translation
    /// sits in M41..M43 and a*b applies a first, then b.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                Matrix m = new Matrix();
                m.M11 = 1;
                m.M22 = 1;
                m.M33 = 1;
                m.M44 = 1;
                return m;
            }
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            Matrix m;
            m.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            m.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            m.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            m.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            m.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            m.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            m.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            m.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            m.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            m.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            m.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            m.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            m.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            m.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            m.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            m.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return m;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return Multiply(a, b);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        /// <summary>
        /// Rotates by roll about z first, then by pitch about x, then by yaw about y (angles in
        /// radians, clockwise looking along the axis toward the origin).
        /// </summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            double cy = Math.Cos(yaw), sy = Math.Sin(yaw);
            double cp = Math.Cos(pitch), sp = Math.Sin(pitch);
            double cr = Math.Cos(roll), sr = Math.Sin(roll);
            // Rz(roll) * Rx(pitch) * Ry(yaw), multiplied out.
            Matrix m = Identity;
            m.M11 = (float)(cr * cy + sr * sp * sy);
            m.M12 = (float)(sr * cp);
            m.M13 = (float)(-cr * sy + sr * sp * cy);
            m.M21 = (float)(-sr * cy + cr * sp * sy);
            m.M22 = (float)(cr * cp);
            m.M23 = (float)(sr * sy + cr * sp * cy);
            m.M31 = (float)(cp * sy);
            m.M32 = (float)(-sp);
            m.M33 = (float)(cp * cy);
            return m;
        }

        /// <summary>
        /// Left-handed perspective projection: depth 0 at zn and 1 at zf, fovY the vertical field
        /// of view in radians and aspect width over height.
        /// </summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            double yScale = 1.0 / Math.Tan(fieldOfViewY / 2.0);
            double xScale = yScale / aspectRatio;
            Matrix m = new Matrix();
            m.M11 = (float)xScale;
            m.M22 = (float)yScale;
            m.M33 = zfarPlane / (zfarPlane - znearPlane);
            m.M34 = 1;
            m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
            return m;
        }

        /// <summary>
        /// Left-handed view matrix looking from cameraPosition toward cameraTarget.
        /// </summary>
        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 zaxis = Vector3.Normalize(cameraTarget - cameraPosition);
            Vector3 xaxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zaxis));
            Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
            Matrix m = Identity;
            m.M11 = xaxis.X;
            m.M12 = yaxis.X;
            m.M13 = zaxis.X;
            m.M21 = xaxis.Y;
            m.M22 = yaxis.Y;
            m.M23 = zaxis.Y;
            m.M31 = xaxis.Z;
            m.M32 = yaxis.Z;
            m.M33 = zaxis.Z;
            m.M41 = -Vector3.Dot(xaxis, cameraPosition);
            m.M42 = -Vector3.Dot(yaxis, cameraPosition);
            m.M43 = -Vector3.Dot(zaxis, cameraPosition);
            return m;
        }

        /// <summary>
        /// The inverse, worked in double precision by Gauss-Jordan elimination with partial
        /// pivoting; a singular matrix gives non-finite values.
        /// </summary>
        public static Matrix Invert(Matrix source)
        {
            double[,] a = source.ToArray();
            double[,] inv = Identity.ToArray();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                }
                if (pivot != col)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
                        t = inv[col, c]; inv[col, c] = inv[pivot, c]; inv[pivot, c] = t;
                    }
                }
                double d = a[col, col];
                for (int c = 0; c < 4; c++)
                {
                    a[col, c] /= d;
                    inv[col, c] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    if (f == 0) continue;
                    for (int c = 0; c < 4; c++)
                    {
                        a[r, c] -= f * a[col, c];
                        inv[r, c] -= f * inv[col, c];
                    }
                }
            }
            return FromArray(inv);
        }

        private double[,] ToArray()
        {
            return new double[,]
            {
                { M11, M12, M13, M14 },
                { M21, M22, M23, M24 },
                { M31, M32, M33, M34 },
                { M41, M42, M43, M44 }
            };
        }

        private static Matrix FromArray(double[,] a)
        {
            Matrix m;
            m.M11 = (float)a[0, 0]; m.M12 = (float)a[0, 1]; m.M13 = (float)a[0, 2]; m.M14 = (float)a[0, 3];
            m.M21 = (float)a[1, 0]; m.M22 = (float)a[1, 1]; m.M23 = (float)a[1, 2]; m.M24 = (float)a[1, 3];
            m.M31 = (float)a[2, 0]; m.M32 = (float)a[2, 1]; m.M33 = (float)a[2, 2]; m.M34 = (float)a[2, 3];
            m.M41 = (float)a[3, 0]; m.M42 = (float)a[3, 1]; m.M43 = (float)a[3, 2]; m.M44 = (float)a[3, 3];
            return m;
        }
    }
}
