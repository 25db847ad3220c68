using System.Collections.Generic;
using System.Drawing;

namespace TALVIDEX.Common.Render
{
    /// <summary>
    /// Something drawn by the 3D view: it builds its device buffers, draws them, and releases them.
    /// </summary>
    public interface IRenderable
    {
        bool RenderGroupsChanged { get; set; }
        List<IRenderGroup> GetRenderGroups();
        bool UpdateBuffers();
        bool Reset3D();
        bool Render();
        RectangleF GetBounds();
    }
}
