// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the state a device holds
// (transforms, render states, lights, viewport, capabilities); written from this project's callers
// (see README, stubs/).
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// World, view and projection matrices; all start as the identity.
    /// </summary>
    public class Transforms
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        internal Transforms()
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }
    }

    /// <summary>
    /// Render states, starting at Direct3D 9's defaults.
    /// </summary>
    public class RenderStates
    {
        public Color Ambient { get; set; }
        public bool Lighting { get; set; }
        public bool ZBufferEnable { get; set; }
        public bool DitherEnable { get; set; }
        public bool Clipping { get; set; }
        public bool SpecularEnable { get; set; }
        public bool AntiAliasedLineEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public Cull CullMode { get; set; }
        public FillMode FillMode { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public int ReferenceAlpha { get; set; }
        public Compare AlphaFunction { get; set; }
        public float PointSize { get; set; }

        internal RenderStates(bool depthBuffer)
        {
            Ambient = Color.FromArgb(0);
            Lighting = true;
            ZBufferEnable = depthBuffer;
            Clipping = true;
            CullMode = Cull.CounterClockwise;
            FillMode = FillMode.Solid;
            SourceBlend = Blend.One;
            DestinationBlend = Blend.Zero;
            AlphaFunction = Compare.Always;
            PointSize = 1f;
        }
    }

    public class Light
    {
        public LightType Type { get; set; }
        public Vector3 Position { get; set; }
        public Color Diffuse { get; set; }
        public Color Specular { get; set; }
        public float Attenuation0 { get; set; }
        public float Attenuation1 { get; set; }
        public float Range { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Commits the light to the device; the stand-in keeps its values here and draws nothing
        /// with them.
        /// </summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// The device's lights by index; a light is made the first time its index is read, and the
    /// same object is returned after that.
    /// </summary>
    public class LightsCollection
    {
        private readonly Dictionary<int, Light> lights = new Dictionary<int, Light>();

        internal LightsCollection()
        {
        }

        public Light this[int index]
        {
            get
            {
                Light l;
                if (!lights.TryGetValue(index, out l))
                {
                    l = new Light();
                    lights.Add(index, l);
                }
                return l;
            }
        }
    }

    /// <summary>
    /// The render area in back-buffer pixels and its depth range.
    /// </summary>
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinZ { get; set; }
        public float MaxZ { get; set; }
    }

    /// <summary>
    /// Limits the stand-in reports: those of a common Direct3D 9 graphics card.
    /// </summary>
    public struct Caps
    {
        public int MaxPrimitiveCount { get { return 0xFFFFF; } }
        public int MaxVertexIndex { get { return 0xFFFFFF; } }
    }
}
