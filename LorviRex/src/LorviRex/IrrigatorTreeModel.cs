using System;
using System.Collections;
using Aga.Controls.Tree;
using TALVIDEX.VRI;
using Node = TALVIDEX.VRI.Node;

namespace LorviRex
{
	/// <summary>
	/// The tree of an irrigator for its dialog: the irrigator, its nodes, their sprinkler groups and
	/// the groups' sprinklers. The items are the irrigator's own objects, so the tree shows their
	/// Text and the property grid edits the selected one in place.
	/// </summary>
	public class IrrigatorTreeModel : ITreeModel
	{
		private Irrigator ir;

		/// <summary>
		/// The items show their own Text, so the device info (units) is not needed.
		/// </summary>
		public IrrigatorTreeModel(Irrigator irrigator, DeviceInfo devInf)
		{
			ir = irrigator;
		}

		public IEnumerable GetChildren(TreePath treePath)
		{
			object item = treePath.LastNode;
			if (treePath.IsEmpty())
				return new object[] { ir };
			if (item is Irrigator)
				return ((Irrigator)item).nodes;
			if (item is Node)
				return ((Node)item).GetSprinklers();
			if (item is SprinklerGroup)
				return ((SprinklerGroup)item).sprinklers;
			return new object[0];
		}

		public bool IsLeaf(TreePath treePath)
		{
			return treePath.LastNode is SprinklerGeneric;
		}

		// The dialog makes a new model whenever the irrigator changes, so these are never raised.
		public event EventHandler<TreeModelEventArgs> NodesChanged { add { } remove { } }
		public event EventHandler<TreeModelEventArgs> NodesInserted { add { } remove { } }
		public event EventHandler<TreeModelEventArgs> NodesRemoved { add { } remove { } }
		public event EventHandler<TreePathEventArgs> StructureChanged { add { } remove { } }
	}
}
