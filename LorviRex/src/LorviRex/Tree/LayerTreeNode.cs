using System.Drawing;
using Aga.Controls.Tree;
using LorviRex.Layers;

namespace LorviRex.Tree
{
    /// <summary>
    /// A node of the layer tree holding its Layer. The tree's columns read Checked (the layer's
    /// visibility), Icon and Text (the layer's name) by name; setting them changes the layer and
    /// redraws the node. Children added through AddChild/InsertChild also join the layer's
    /// children when the layer is a folder, so they are saved with it.
    /// </summary>
    public class LayerTreeNode : Node
    {
        private Layer layer;

        public LayerTreeNode(Layer layer)
        {
            this.layer = layer;
        }

        public Layer Layer
        {
            get { return layer; }
            set
            {
                layer = value;
                NotifyModel();
            }
        }

        public bool Checked
        {
            get { return layer != null && layer.Visible; }
            set
            {
                if (layer != null && layer.Visible != value)
                {
                    layer.Visible = value;
                    NotifyModel();
                }
            }
        }

        public Image Icon
        {
            get { return layer == null ? null : layer.Icon; }
        }

        public override string Text
        {
            get { return layer == null ? "" : layer.Name; }
            set
            {
                if (layer != null && layer.Name != value)
                {
                    layer.Name = value;
                    NotifyModel();
                }
            }
        }

        public void AddChild(LayerTreeNode child)
        {
            Nodes.Add(child);
            if (layer is FolderLayer)
                ((FolderLayer)layer).AddChild(child.Layer);
        }

        public void InsertChild(int index, LayerTreeNode child)
        {
            Nodes.Insert(index, child);
            if (layer is FolderLayer)
                ((FolderLayer)layer).InsertChild(index, child.Layer);
        }
    }
}
