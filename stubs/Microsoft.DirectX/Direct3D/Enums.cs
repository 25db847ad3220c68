// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): the enumerations the code names,
// with Direct3D 9's values; written from this project's callers (see README, stubs/).
using System;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType
    {
        Hardware = 1,
        Reference = 2,
        Software = 3
    }

    [Flags]
    public enum CreateFlags
    {
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40,
        MixedVertexProcessing = 0x80
    }

    public enum SwapEffect
    {
        Discard = 1,
        Flip = 2,
        Copy = 3
    }

    /// <summary>
    /// Surface formats that a back buffer can have.
    /// </summary>
    public enum Format
    {
        Unknown = 0,
        R8G8B8 = 20,
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        R5G6B5 = 23,
        X1R5G5B5 = 24,
        A1R5G5B5 = 25
    }

    public enum DepthFormat
    {
        Unknown = 0,
        D32 = 71,
        D24S8 = 75,
        D24X8 = 77,
        D16 = 80
    }

    public enum Cull
    {
        None = 1,
        Clockwise = 2,
        CounterClockwise = 3
    }

    public enum FillMode
    {
        Point = 1,
        WireFrame = 2,
        Solid = 3
    }

    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceAlpha = 5,
        InvSourceAlpha = 6
    }

    public enum Compare
    {
        GreaterEqual = 7,
        Always = 8
    }

    public enum LightType
    {
        Point = 1,
        Spot = 2,
        Directional = 3
    }

    public enum SamplerStageStates
    {
        AddressU = 1,
        AddressV = 2
    }

    [Flags]
    public enum ClearFlags
    {
        Target = 1,
        ZBuffer = 2,
        Stencil = 4
    }

    [Flags]
    public enum LockFlags
    {
        ReadOnly = 0x10
    }

    public enum ImageFileFormat
    {
        Bmp = 0,
        Jpg = 1,
        Png = 3,
        Dib = 6
    }
}
