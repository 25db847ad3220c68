using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Xml;

using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// The map's key (legend): a framed list, its north-west corner at the layer's one point, of
    /// the layers of keyFolder (and its folders) that show in the key. Each row is KeySize map
    /// units high: the title, then one row per layer, where the layer draws its own symbol at the
    /// place setKeyProperties gives it and the key writes the layer's name, then the lines of
    /// ExtraText. The extra text is kept as the name of the key's point.
    /// </summary>
    public class KeyLayer : AnchoredLayer
    {
        /// <summary>
        /// The folder whose layers are listed; set by whoever puts the key into a folder.
        /// </summary>
        public FolderLayer keyFolder;

        private List<Layer> entries = new List<Layer>();
        private double keySize = 1;
        private Color borderColour = Color.Black;
        private double borderRadius = 0;
        private double borderThickness = 0.1;
        private Color textColour = Color.Black;

        public KeyLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.KeyLayer_Key;
            RectangleF view = ViewRectangle();
            points.Add(new Point(view.Left + view.Width / 20, view.Bottom - view.Height / 20));
            keySize = view.Height / 30;
            borderThickness = keySize / 10;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.KeyLayer; }
        }

        public override string XMLDocName
        {
            get { return "KeyLayer"; }
        }

        protected override bool FixedPoints
        {
            get { return true; }
        }

        #region Localised Properties

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("keyLayer_GPA_KeySize")]
        [GlobalDescription("keyLayer_GDA_KeySize")]
        public double KeySize
        {
            get { return keySize; }
            set { keySize = value; Changed(); UpdateKey(); }
        }

        [GlobalCategory("keyLayer_GCA_ExtraTextClickBelow")]
        [GlobalProperty("keyLayer_GPA_ExtraText")]
        [GlobalDescription("keyLayer_GDA_ExtraText")]
        public string ExtraText
        {
            get { return points.Count > 0 && points[0].name != null ? points[0].name : ""; }
            set
            {
                if (points.Count > 0)
                    points[0].name = value;
                Changed();
            }
        }

        /// <summary>
        /// Setting it true lists the folder's layers again; it always reads false.
        /// </summary>
        [GlobalCategory("keyLayer_GCA_Reset")]
        [GlobalProperty("keyLayer_GPA_ResetTheKey")]
        [GlobalDescription("keyLayer_GDA_ResetKey")]
        public bool ResetTheKey
        {
            get { return false; }
            set
            {
                if (value)
                    SetLayer();
            }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("keyLayer_GPA_BorderColour")]
        [GlobalDescription("keyLayer_GDA_BorderColor")]
        public Color BorderColour
        {
            get { return borderColour; }
            set { borderColour = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("keyLayer_GPA_BorderCornerRadius")]
        [GlobalDescription("keyLayer_GDA_KeyBorderRadius")]
        public double BorderCornerRadius
        {
            get { return borderRadius; }
            set { borderRadius = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("keyLayer_GPA_BorderThickness")]
        [GlobalDescription("keyLayer_GDA_KeyBorderThickness")]
        public double BorderThickness
        {
            get { return borderThickness; }
            set { borderThickness = value; Changed(); }
        }

        [GlobalCategory("GCA_Text")]
        [GlobalProperty("keyLayer_GPA_TextColour")]
        [GlobalDescription("keyLayer_GDA_TextColor")]
        public Color TextColour
        {
            get { return textColour; }
            set { textColour = value; Changed(); }
        }

        #endregion

        /// <summary>
        /// Lists again the layers of keyFolder and its folders that show in the key (in tree
        /// order), and places their symbols. Without a folder the list stays as it is.
        /// </summary>
        public void SetLayer()
        {
            if (keyFolder != null)
            {
                entries.Clear();
                AddEntries(keyFolder);
            }
            UpdateKey();
        }

        private void AddEntries(FolderLayer folder)
        {
            foreach (Layer child in folder.Children)
            {
                if (child != this && child.ShowInKey && child.SupportsKey)
                    entries.Add(child);
                if (child is FolderLayer)
                    AddEntries((FolderLayer)child);
            }
        }

        /// <summary>
        /// Gives each listed layer the place of its symbol in its row (after the key has moved or
        /// been resized) and rebuilds its buffers.
        /// </summary>
        public void UpdateKey()
        {
            if (points.Count == 0)
                return;
            for (int i = 0; i < entries.Count; i++)
            {
                double rowSouth = points[0].Northing - keySize * (i + 2.5);
                if (entries[i].setKeyProperties(points[0].Easting + keySize, rowSouth + keySize / 2, 0, keySize * 0.8))
                    entries[i].UpdateBuffers();
            }
        }

        /// <summary>
        /// The text of each row: the title, the listed layers' names and the extra text's lines.
        /// </summary>
        private List<string> Rows()
        {
            List<string> rows = new List<string>();
            rows.Add(Name);
            foreach (Layer entry in entries)
                rows.Add(entry.Name);
            if (ExtraText.Length > 0)
                rows.AddRange(ExtraText.Replace("\r", "").Split('\n'));
            return rows;
        }

        /// <summary>
        /// Half a row of margin round the rows; names start two rows in, after the symbols.
        /// </summary>
        public override RectangleF GetBounds()
        {
            if (points.Count == 0)
                return RectangleF.Empty;
            List<string> rows = Rows();
            double width = 0;
            for (int i = 0; i < rows.Count; i++)
                width = Math.Max(width, TextWidth(rows[i], keySize * 0.8) + (i == 0 || i > entries.Count ? 0 : 1.5 * keySize));
            double height = keySize * (rows.Count + 1);
            return new RectangleF((float)points[0].Easting, (float)(points[0].Northing - height), (float)(width + keySize), (float)height);
        }

        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            if (points.Count == 0)
                return groups;
            RectangleF frame = GetBounds();
            RenderGroup g = new RenderGroup();
            AddFrame(g, frame.Left, frame.Top, frame.Right, frame.Bottom, borderRadius, borderThickness, borderColour);
            groups.Add(g);
            List<string> rows = Rows();
            for (int i = 0; i < rows.Count; i++)
            {
                double e = points[0].Easting + keySize / 2 + (i == 0 || i > entries.Count ? 0 : 1.5 * keySize);
                double rowSouth = points[0].Northing - keySize * (i + 1.5);
                groups.Add(TextGroup(rows[i], e, rowSouth + keySize * 0.1, 0, keySize * 0.8));
            }
            return groups;
        }

        public override bool Select(double X, double Y, double Z)
        {
            RectangleF r = GetBounds();
            return points.Count > 0 && X >= r.Left && X <= r.Right && Y >= r.Top && Y <= r.Bottom;
        }

        /// <summary>
        /// The symbols move with the key.
        /// </summary>
        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            base.MoveLayer(Xoff, Yoff, AltOff);
            UpdateKey();
            return true;
        }

        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
            AppendFrame(doc, element, "KeySize", keySize, borderColour, borderRadius, borderThickness, textColour);
        }

        protected override void LoadProperties(XmlNode node)
        {
            LoadFrame(node, "KeySize", ref keySize, ref borderColour, ref borderRadius, ref borderThickness, ref textColour);
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
            AddFrameColumns(columns, keySize, borderColour, borderRadius, borderThickness, textColour);
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
            LoadFrameColumns(rw, out keySize, out borderColour, out borderRadius, out borderThickness, out textColour);
        }
    }
}
