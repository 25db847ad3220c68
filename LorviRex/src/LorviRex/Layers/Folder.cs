using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Data.SQLite;
using System.Xml;

using TALVIDEX.Common.Render;
using LorviRex.SQL;

namespace LorviRex.Layers
{
    /// <summary>
    /// A folder of layers inside a farm (XML element "Folder"). It has no geometry of its own:
    /// its children draw and edit themselves through their own tree nodes. Its bounds are those of
    /// its children together, moving it moves them, and in the working database it is a row of the
    /// layers table with the farm column holding its parent's ID.
    /// </summary>
    public class Folder : FolderLayer
    {
        public Folder(DeviceInfo dinfo) : base(dinfo)
        {
            Name = "Folder";
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.FolderLayer; }
        }

        public override string XMLDocName
        {
            get { return "Folder"; }
        }

        /// <summary>
        /// Nothing of its own to draw.
        /// </summary>
        public override List<IRenderGroup> GetRenderGroups()
        {
            return new List<IRenderGroup>();
        }

        /// <summary>
        /// A folder has no points, so there is nothing to undo; its children keep their own undo.
        /// </summary>
        public override void AddUndo()
        {
        }

        public override void RemoveUndo()
        {
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// Appends the folder's element (with its children) under parent.
        /// </summary>
        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        /// <summary>
        /// A folder is never shown in the key.
        /// </summary>
        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            return false;
        }

        /// <summary>
        /// Writes (or rewrites) the folder's row in the layers table; unless layerOnly, its
        /// children are saved too, under its ID in their order. False when no working database is
        /// open or a statement fails.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            this.parentID = parentID;
            this.ord = ord;
            bool ok = mapSQL.execSQL(di.workingConnection,
                "INSERT OR REPLACE INTO layers (ID, type, farm, name, visible, ord) VALUES (@ID, @type, @farm, @name, @visible, @ord);",
                new SQLiteParameter("@ID", ID),
                new SQLiteParameter("@type", (int)LayerType),
                new SQLiteParameter("@farm", parentID),
                new SQLiteParameter("@name", Name),
                new SQLiteParameter("@visible", Visible.ToString()),
                new SQLiteParameter("@ord", ord));
            if (ok && !layerOnly)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    if (!Children[i].SaveSQL(ID, false, i))
                        ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Reads the folder's own values from its layers row (its children are rows of their own).
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            ID = Convert.ToDecimal(rw["ID"]);
            parentID = Convert.ToDecimal(rw["farm"]);
            Name = rw["name"].ToString();
            Visible = bool.Parse(rw["visible"].ToString());
            ord = Convert.ToInt32(rw["ord"]);
            return true;
        }

        /// <summary>
        /// Removes the folder's row and, through them, its children's.
        /// </summary>
        public override bool RemoveSQL()
        {
            bool ok = true;
            foreach (Layer child in Children)
            {
                if (!child.RemoveSQL())
                    ok = false;
            }
            if (!mapSQL.execSQL(di.workingConnection, "DELETE FROM layers WHERE ID=@ID;", new SQLiteParameter("@ID", ID)))
                ok = false;
            return ok;
        }

        /// <summary>
        /// No buffers of its own; the children's are updated through their tree nodes.
        /// </summary>
        public override bool UpdateBuffers()
        {
            return true;
        }

        public override bool Reset3D()
        {
            return true;
        }

        public override bool Render()
        {
            return true;
        }

        /// <summary>
        /// The children's bounds together; empty when no child has any.
        /// </summary>
        public override RectangleF GetBounds()
        {
            RectangleF bounds = RectangleF.Empty;
            foreach (Layer child in Children)
            {
                RectangleF r = child.GetBounds();
                if (r.IsEmpty)
                    continue;
                bounds = bounds.IsEmpty ? r : RectangleF.Union(bounds, r);
            }
            return bounds;
        }

        /// <summary>
        /// A folder itself is never picked on the map.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// -1: a folder takes no points.
        /// </summary>
        public override int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            return -1;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            return false;
        }

        /// <summary>
        /// Moves every child by the offsets.
        /// </summary>
        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            bool ok = true;
            foreach (Layer child in Children)
            {
                if (!child.MoveLayer(Xoff, Yoff, AltOff))
                    ok = false;
            }
            return ok;
        }

        public override bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt)
        {
            return false;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            return -1;
        }

        /// <summary>
        /// null: a folder has no points.
        /// </summary>
        public override TALVIDEX.Common.GIS.Objects.Point GetPoint(int index)
        {
            return null;
        }

        /// <summary>
        /// No points to clear; the children stay.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
