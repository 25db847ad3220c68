/*
 * Holds one drawable batch: CPU-side lists of textured or colored vertices and 16-bit indices,
 * next to the Direct3D vertex buffer, index buffer, two textures and their counts.
 */
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.Common.Render
{
    public class RenderGroup : IRenderGroup
    {
        //DrawTextured
        public List<CustomVertex.PositionTextured> texVertices = new List<CustomVertex.PositionTextured>();
        public VertexBuffer vb;
        public int vertexCount;
        //Vertex buffer, colors, other
        public List<CustomVertex.PositionColored> colVertices = new List<CustomVertex.PositionColored>();

        public List<short> indices = new List<short>();
        public IndexBuffer ib;
        public int indexCount;
        public Texture tex;
        public Texture texL;
        public int triCount;

        /// <summary>
        /// Disposes each Direct3D object only if it was created; the three lists are left
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            if (vb != null) vb.Dispose();
            if (ib != null) ib.Dispose();
            if (tex != null) tex.Dispose();
            if (texL != null) texL.Dispose();
        }
    }
}
