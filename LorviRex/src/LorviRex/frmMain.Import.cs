/*
 * Imports map data from files into the layer tree, choosing one reader by the file name's ending.
 * It handles shapefiles with optional DBF attributes, CSV/LOG survey logs, world-file images, GPX,
 * DGP, TSC, KML, GeoJSON plans, zipped VRI plans and VRL irrigator logs. mnuFileImportPts_Click
 * asks for files and passes each one, with the target folder node, to ImportFile. Each branch
 * builds point, polyline, polygon or image layers in di's coordinate system, stores most of them
 * through SaveToWorking and attaches a LayerTreeNode under the folder, sometimes recording it as
 * resultNode. At the end the result node, if any, is selected and zoomed to, and the 3D view is
 * repainted. Some readers write di.coordSystem.Zone while parsing, which changes how later points
 * are projected.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using MapTools;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Color = System.Drawing.Color;

using SocialExplorer.IO.FastDBF;

using TALVIDEX.Common;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using GpsToolsNET;
using TALVIDEX.Units;
using TALVIDEX.Common.GIS.GeoJSON;
using LorviRex.Layers;

using System.Xml;
using System.Xml.XPath;
using System.Linq;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;

namespace LorviRex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Picks a reader by the file name's ending and adds the layers it builds as children of
        /// topNode. Some tests lower-case the name (.shp, the image endings, .kml, .geojson, .vri,
        /// .vrl) and some do not (.csv, .log, .gpx, .dgp, .tsc). So "TRACK.GPX" matches no branch,
        /// and only the final repaint runs. resultNode holds the node to select and zoom to at the
        /// end. Branches that leave it null skip that step.
        /// </summary>
        private void ImportFile(Tree.LayerTreeNode topNode, string FileName)
        {
            Tree.LayerTreeNode resultNode = null;

            // When di.regLevel is 3, only names ending in .tfw, .jpw, .jgw or .tif get past this
            // check. Every other import returns here, before any file is opened and before the
            // repaint at the end.
            if (di.regLevel == 3)
            {
                if (!FileName.ToLower().EndsWith(".tfw") && !FileName.ToLower().EndsWith(".jpw") && !FileName.ToLower().EndsWith(".jgw") && !FileName.ToLower().EndsWith(".tif"))
                {
                    return;
                }
            }

            // The .shp geometry is read through ShapeLib handles and the matching .dbf, when
            // present, through DbfFile. Both are read by the same record index i, so attribute row
            // i describes shape i.
            if (FileName.ToLower().EndsWith(".shp"))
            {
                IntPtr hSHP = new IntPtr(0);
                int nShapeType = 0;
                int pnEntities = 0;
                ShapeLib.ShapeType tmp = ShapeLib.ShapeType.Point;
                // SHPGetInfo fills four values into each bounds array (X, Y, Z and M minimum and
                // maximum). The bounds are not read again in this method.
                double[] adfMinBound = new double[4];
                double[] adfMaxBound = new double[4];

                // check we have at least an index file for the shp
                if (File.Exists(FileName.Replace(".shp", ".shx")) == false)
                {
                    // Without the .shx index the shapefile is never opened. The user sees the
                    // localised message and nothing is imported or repainted.
                    MessageBox.Show(Localisation.frmMain_Directory);
                    return;
                }

                // SHPOpen returns a native handle that the geometry reads below go through.
                // SHPClose releases it after the layer is built.
                hSHP = ShapeLib.SHPOpen(FileName, "rb");
                // pnEntities receives the number of shapes, which bounds every read loop below.
                // tmp receives the shape type, which is turned into an int for the switch that
                // picks the layer kind.
                ShapeLib.SHPGetInfo(hSHP, ref pnEntities, ref tmp, adfMinBound, adfMaxBound);
                nShapeType = (int)tmp;

                FileInfo fi = new FileInfo(FileName);

                // The .dbf path swaps the extension on the full path, so "C:\maps\farm.shp" gives
                // "C:\maps\farm.dbf". Without that file, table stays null and every shape is
                // imported with default label, colour, time and rate.
                var fiDbf = new FileInfo(fi.FullName.Replace(fi.Extension, ".dbf"));
                DbfFile table = null;
                if (fiDbf.Exists)
                {
                    table = new DbfFile();
                    table.Open(fiDbf.FullName, FileMode.Open);
                }

                IntPtr p;
                int i, j;

                List<string> names = new List<string>();
                if (table != null)
                {
                    // Only rec.Header is used here. names gets every column name in header order,
                    // and the import dialog receives it to offer its attribute choices.
                    DbfRecord rec = new DbfRecord(table.Header);
                    table.Read(0, rec);
                    int num = table.Header.ColumnCount;
                    string[] props = new string[num];
                    for (int l = 0; l < num; l++)
                    {
                        names.Add(rec.Header[l].Name);
                    }
                }

                // True for Polygon, PolygonZ and PolygonM. The dialog receives it together with
                // the column names.
                bool polygonMode = (nShapeType == (int)ShapeLib.ShapeType.Polygon || nShapeType == (int)ShapeLib.ShapeType.PolygonZ || nShapeType == (int)ShapeLib.ShapeType.PolygonM);


                frmImportShape fImportShape = new frmImportShape(di, names, polygonMode);


                // Reading happens only after OK. The label column, VRI rate column, source datum
                // and grid, the hole flag and the depth unit chosen in the dialog are copied out
                // and used by the cases below.
                if (fImportShape.ShowDialog() == DialogResult.OK)
                {
                    string LabelAttribute = fImportShape.labelAttribute;
                    string vriAppAttribute = fImportShape.vriAppAttribute;
                    Datum sourceDatum = fImportShape.sourceDatum;
                    Grid sourceGrid = fImportShape.sourceGrid;
                    bool importHolesPolygons = fImportShape.importHolesPolygons;
                    UnitConverter.LengthType depthUnit = fImportShape.depthUnit;

                    // read the shapefile and create a point, polyline or polygon layer

                    switch (nShapeType)
                    {

                        case (int)ShapeLib.ShapeType.Point:
                        case (int)ShapeLib.ShapeType.PointZ:
                        case (int)ShapeLib.ShapeType.PointM:


                            // All point, PointZ and PointM records go into this one PointLayer.
                            LorviRex.Layers.PointLayer layer = new LorviRex.Layers.PointLayer(di);
                            // bluePlus is only the starting style. The Symbol switch below
                            // reassigns layer.style for the whole layer on every row it
                            // recognises, so the last such row decides the symbol of every point.
                            layer.style = PointLayer.styles.bluePlus;

                            // One DbfRecord is reused for every row and refilled by table.Read. It
                            // is null without a .dbf, and each use of it is guarded by table !=
                            // null.
                            var rec = table != null ? new DbfRecord(table.Header) : null;

                            // read each point and add them to the layer
                            for (i = 0; i < pnEntities; i++)
                            {
                                string RowLabel = "";
                                string RowDate = "";
                                string RowTime = "";
                                DateTime RowDateTime = default(DateTime);
                                string RowSymbol = "";
                                string RowColor = "";

                                // SHPReadObject returns a pointer to a native shape object.
                                // Marshal.PtrToStructure below copies its header (vertex count and
                                // array pointers) into pShape.
                                p = ShapeLib.SHPReadObject(hSHP, i);
                                ShapeLib.SHPObject pShape = new ShapeLib.SHPObject();

                                if (table != null)
                                {
                                    table.Read(i, rec);
                                    int num = table.Header.ColumnCount;
                                    string[] props = new string[num];
                                    for (int l = 0; l < num; l++)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        props[l] = rec.Header[l].Name;
                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Character)
                                        {
                                            // The label joins every Character column named
                                            // LabelAttribute, or whose name starts with text,
                                            // name, time or id in any case, each trimmed and
                                            // followed by a space. For example, NAME "Gate 1" and
                                            // ID "7" give "Gate 1 7 ", and the trailing space is
                                            // removed when the point is built.
                                            if (props[l] == LabelAttribute || props[l].ToLower().StartsWith("text") || props[l].ToLower().StartsWith("name") || props[l].ToLower().StartsWith("time") || props[l].ToLower().StartsWith("id"))
                                            {
                                                string tempStr = rec[l].Trim();
                                                RowLabel += tempStr + " ";
                                            }
                                        }

                                        // Date and Time are matched by exact, case-sensitive
                                        // column names, and the raw field is kept untrimmed. The
                                        // two are combined after the column loop.
                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Date")
                                        {
                                            RowDate = rec[l];
                                        }

                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Time")
                                        {
                                            RowTime = rec[l];
                                        }

                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Number && props[l] == "LON")
                                        {
                                            // A numeric LON column, when the display grid is
                                            // Universal or USNationalGrid, sets
                                            // di.coordSystem.Zone from that longitude. The zone is
                                            // shared state: it goes into the source
                                            // CoordinateSystem built for this row's vertices, it
                                            // affects every later row, and it stays set after the
                                            // import.
                                            if ((di.coordSystem.Grid == Grid.Universal) || (di.coordSystem.Grid == Grid.USNationalGrid))
                                            {
                                                di.coordSystem.Zone = Functions.getZone(Double.Parse(rec[l]), di.coordSystem);
                                            }
                                        }

                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Character)
                                        {
                                            // Symbol and Color are matched only as
                                            // "Symbol"/"symbol" and "Color"/"color". A later
                                            // matching column overwrites an earlier one.
                                            if (props[l] == "Symbol" || props[l] == "symbol")
                                            {
                                                RowSymbol = rec[l];
                                            }
                                        }

                                        if (rec.Header[l].ColumnType == DbfColumn.DbfColumnType.Character)
                                        {
                                            if (props[l] == "Color" || props[l] == "color")
                                            {
                                                RowColor = rec[l];
                                            }
                                        }
                                    }

                                    // The two fields are joined and parsed with the current
                                    // culture. Only the first eight characters of Time are used,
                                    // so "14:05:33.25" becomes "14:05:33". A Time shorter than
                                    // eight characters, or a date that will not parse, throws
                                    // inside the try and is swallowed, and RowDateTime stays
                                    // default(DateTime).
                                    if (RowTime != "" && RowDate != "")
                                    {
                                        try
                                        {
                                            RowDateTime = DateTime.Parse(RowDate + " " + RowTime.Substring(0, 8));
                                        }
                                        catch { }
                                    }
                                }

                                // Symbol matching is case-sensitive except for the two sprinkler
                                // spellings. An empty or unknown symbol leaves the style already
                                // on the layer unchanged.
                                switch (RowSymbol)
                                {
                                    case "circle":
                                        layer.style = PointLayer.styles.circle;
                                        break;

                                    case "sprinkler":
                                    case "Sprinkler":
                                        // These colour lookups take the first seven characters,
                                        // "#RRGGBB". Any alpha suffix is ignored. Colours not
                                        // listed, shorter or missing fall back to the default case.
                                        switch (RowColor.PadRight(7).Substring(0, 7))
                                        {
                                            case "#0000FF":
                                                layer.style = PointLayer.styles.SprinklerBlue;
                                                break;
                                            case "#00FF00":
                                                layer.style = PointLayer.styles.SprinklerGreen;
                                                break;
                                            case "#FFFF00":
                                                layer.style = PointLayer.styles.SprinklerYellow;
                                                break;
                                            case "#CCCCCC":
                                                layer.style = PointLayer.styles.SprinklerGrey;
                                                break;
                                            default:
                                                layer.style = PointLayer.styles.SprinklerGreen;
                                                break;
                                        }
                                        break;

                                    case "square":
                                        layer.style = PointLayer.styles.square;
                                        break;

                                    case "diamond":
                                    case "plus":
                                        // This uses the same seven-character colour lookup as the
                                        // sprinkler case. For diamond and plus, "#FFFF00" gives
                                        // bluePlus, and red and any unlisted colour give redPlus.
                                        switch (RowColor.PadRight(7).Substring(0, 7))
                                        {
                                            case "#0000FF":
                                                layer.style = PointLayer.styles.bluePlus;
                                                break;
                                            case "#00FF00":
                                                layer.style = PointLayer.styles.greenPlus;
                                                break;
                                            case "#FFFF00":
                                                layer.style = PointLayer.styles.bluePlus;
                                                break;
                                            case "#FF0000":
                                            default:
                                                layer.style = PointLayer.styles.redPlus;
                                                break;
                                        }
                                        break;

                                    case "cross":
                                        // For crosses, blue and any unlisted, short or missing
                                        // colour give blueCross.
                                        switch (RowColor.PadRight(7).Substring(0, 7))
                                        {
                                            case "#00FF00":
                                                layer.style = PointLayer.styles.greenCross;
                                                break;
                                            case "#FF0000":
                                                layer.style = PointLayer.styles.redCross;
                                                break;
                                            case "#FFFF00":
                                                layer.style = PointLayer.styles.yellowCross;
                                                break;
                                            case "#0000FF":
                                            default:
                                                layer.style = PointLayer.styles.blueCross;
                                                break;
                                        }
                                        break;

                                    case "triangle":
                                        layer.style = PointLayer.styles.triangle;
                                        break;

                                    case "star":
                                        layer.style = PointLayer.styles.star;
                                        break;

                                }

                                // The copy happens after the attribute handling. The vertex count
                                // and native array pointers in pShape are only valid from here on.
                                Marshal.PtrToStructure(p, pShape);

                                double[] x = new double[pShape.nVertices];
                                double[] y = new double[pShape.nVertices];
                                double[] z = new double[pShape.nVertices];
                                // Each Marshal.Copy reads nVertices doubles from its native array.
                                // Z is copied for plain Point shapes too and becomes the altitude.
                                Marshal.Copy(pShape.padfX, x, 0, pShape.nVertices);
                                Marshal.Copy(pShape.padfY, y, 0, pShape.nVertices);
                                Marshal.Copy(pShape.padfZ, z, 0, pShape.nVertices);

                                // Each vertex of the record becomes its own point. All the points
                                // from one record share that record's label and time.
                                for (j = 0; j < pShape.nVertices; j++)
                                {
                                    // A vertex whose X or Y is rejected by Functions.sensible is
                                    // dropped without a message, so the layer can hold fewer
                                    // points than the file has records.
                                    if (Functions.sensible(x[j]) && Functions.sensible(y[j]))
                                    {
                                        Point np = new Point();
                                        // The source system combines the datum and grid chosen in
                                        // the dialog with the current display zone. It is rebuilt
                                        // for every vertex, so a zone just changed by a LON column
                                        // is used.
                                        CoordinateSystem cs = new CoordinateSystem(sourceDatum, sourceGrid, di.coordSystem.Zone);
                                        // projectToGrid takes latitude first, so the shapefile Y
                                        // is passed as latitude and X as longitude. transformGrids
                                        // then moves the result from the source system into
                                        // di.coordSystem.
                                        np = Functions.projectToGrid(y[j], x[j], cs, di.version);

                                        np = Functions.transformGrids(np, cs, di.coordSystem, di.version);

                                        // The point added to the layer is a new Point. It carries
                                        // only easting, northing, the Z altitude, the label and
                                        // the time, and no other field of np.
                                        Point nnp = new Point();
                                        nnp.Easting = np.Easting;
                                        nnp.Northing = np.Northing;
                                        nnp.Altitude = z[j];

                                        RowLabel = RowLabel.TrimEnd(" ".ToCharArray());
                                        nnp.name = RowLabel;
                                        nnp.time = RowDateTime;

                                        layer.Add(nnp);
                                    }
                                }
                            }

                            // Path split on either slash, then the last piece split on dots,
                            // keeping the first part. "C:\maps\farm.north.shp" gives "farm", so
                            // the layer is named "farm (points)".
                            string[] cols = FileName.Split("\\/".ToCharArray());
                            cols = cols[cols.Length - 1].Split(".".ToCharArray());
                            layer.pointSize = 4;
                            layer.UpdateBuffers();

                            layer.Name = cols[0] + " (points)";

                            // SaveToWorking gets the parent layer's ID and the child count taken
                            // before AddChild, so the count does not yet include this new node.
                            SaveToWorking(layer, topNode.Layer.ID, topNode.Nodes.Count);
                            var node = new Tree.LayerTreeNode(layer);
                            topNode.AddChild(node);

                            resultNode = node;

                            break;

                        case (int)ShapeLib.ShapeType.Arc:
                        case (int)ShapeLib.ShapeType.ArcM:
                        case (int)ShapeLib.ShapeType.ArcZ:
                            // The arc case uses one layer-wide default: thickness 1, LightBlue and
                            // Normal display. Display switches to Individual as soon as any row
                            // gives a colour other than LightBlue.
                            var lineLayer = new PolylineLayer(di);
                            double lineThickness = 1;
                            Color lineColor = Color.LightBlue;
                            lineLayer.displayType = PolylineLayer.DisplayType.Normal;

                            var rec2 = table != null ? new DbfRecord(table.Header) : null;

                            // read each arc and add it to the layer
                            for (i = 0; i < pnEntities; i++)
                            {
                                p = ShapeLib.SHPReadObject(hSHP, i);
                                ShapeLib.SHPObject pShape = new ShapeLib.SHPObject();
                                string RowLabel = "";
                                string RowDate = "";
                                string RowTime = "";
                                DateTime RowDateTime = default(DateTime);
                                // Each polyline gets Gray unless its row has a usable Color, and
                                // alpha 255, which gives an opacity of 1.0.
                                Color RowLineColor = Color.Gray;
                                int RowAlpha = 255;

                                if (table != null)
                                {
                                    table.Read(i, rec2);
                                    int num = table.Header.ColumnCount;
                                    string[] props = new string[num];
                                    // Width defaults to 1.0 for each row and is replaced only by a
                                    // numeric column named exactly "Width".
                                    double lineWidthCM = 1.0;
                                    for (int l = 0; l < num; l++)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        props[l] = rec2.Header[l].Name;
                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Character)
                                        {
                                            // The label comes from a column named exactly "text"
                                            // or the chosen label column. If both exist, the later
                                            // column in the header wins.
                                            if (props[l] == "text" || props[l] == LabelAttribute)
                                            {
                                                RowLabel = rec2[l].Trim();
                                            }
                                        }

                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Number && props[l] == "Width")
                                        {
                                            // Double.Parse uses the current culture. A Width value
                                            // that does not parse throws, and nothing in this
                                            // branch catches it.
                                            lineWidthCM = Double.Parse(rec2[l]);
                                        }

                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Date")
                                        {
                                            try
                                            {
                                                RowDate = rec2[l].Trim();

                                            }
                                            catch (Exception)
                                            {


                                            }
                                        }

                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Time")
                                        {
                                            RowTime = rec2[l];
                                        }

                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Number && props[l] == "LON")
                                        {
                                            if ((di.coordSystem.Grid == Grid.Universal) || (di.coordSystem.Grid == Grid.USNationalGrid))
                                            {
                                                di.coordSystem.Zone = Functions.getZone(Double.Parse(rec2[l]), di.coordSystem);
                                            }
                                        }

                                        if (rec2.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Color")
                                        {
                                            string rowColor = rec2[l].Trim();
                                            // The Color must be "#RRGGBB" or "#RRGGBBAA".
                                            // Characters 1 to 6 are parsed as hex RGB, so
                                            // "#FF8000" gives 0xFF8000 = 16744448. With nine or
                                            // more characters, characters 7 and 8 give the alpha,
                                            // for example "80" gives 128.
                                            if (rowColor.Length >= 7 && rowColor[0] == '#')
                                            {
                                                long sarg = Convert.ToInt32(rowColor.Substring(1, 6).Trim(), 16);
                                                if (rowColor.Length >= 9)
                                                {
                                                    string tAlpha = rowColor.Substring(7, 2);
                                                    if (tAlpha.Length > 0)
                                                    {
                                                        RowAlpha = Convert.ToInt32(tAlpha, 16);
                                                    }
                                                }
                                                // 4278190080 is 0xFF000000. Adding it fills the top
                                                // byte, so after the int cast FromArgb sees an
                                                // opaque colour: 0xFF8000 becomes 0xFFFF8000. The
                                                // parsed alpha does not enter the colour. It only
                                                // sets the polyline's FillOpacity.
                                                sarg += 4278190080;
                                                string fc;
                                                // Colours.GetKnownColor gives a colour name for the
                                                // ARGB value or "". A name makes a named colour
                                                // through Color.FromName. Otherwise the raw ARGB
                                                // value is used.
                                                if ((fc = Colours.GetKnownColor((int)sarg)) != "")
                                                {
                                                    // Use colour name
                                                    RowLineColor = Color.FromName(fc);
                                                }
                                                else
                                                {
                                                    RowLineColor = Color.FromArgb((int)sarg);
                                                }
                                                // Comparing ToArgb values makes a named LightBlue
                                                // and an unnamed 0xFFADD8E6 count as equal, so only
                                                // a genuinely different colour switches the layer to
                                                // Individual display.
                                                if (RowLineColor.ToArgb() != Color.LightBlue.ToArgb())
                                                {
                                                    lineLayer.displayType = PolylineLayer.DisplayType.Individual;
                                                }
                                            }
                                        }
                                    }

                                    // The exact four-column Date/Time/Speed/Width layout turns the
                                    // layer colour Gold. lineThickness is then set from
                                    // lineWidthCM whatever the layout, so with a .dbf the final
                                    // layer thickness is the last row's Width, or 1.0 when there
                                    // is no Width column.
                                    if ((num == 4) && (props[0] == "Date") && (props[1] == "Time") && (props[2] == "Speed") && (props[3] == "Width"))
                                    {
                                        lineThickness = lineWidthCM;
                                        lineColor = Color.Gold;
                                    }
                                    lineThickness = lineWidthCM;

                                    // The same date and time combination as in the point case. A
                                    // failed parse leaves default(DateTime) on every vertex of
                                    // this arc.
                                    if (RowTime != "" && RowDate != "")
                                    {
                                        try
                                        {
                                            RowDateTime = DateTime.Parse(RowDate + " " + RowTime.Substring(0, 8));
                                        }
                                        catch { }
                                    }
                                }

                                Marshal.PtrToStructure(p, pShape);

                                // Records with no vertices add nothing. Further down, only arcs
                                // with at least two vertices become polylines.
                                if (pShape.nVertices > 0)
                                {
                                    Point[] pts = new Point[pShape.nVertices];

                                    for (j = 0; j < pShape.nVertices; j++)
                                    {
                                        pts[j] = new Point();
                                    }

                                    double[] x = new double[pShape.nVertices];
                                    double[] y = new double[pShape.nVertices];
                                    double[] z = new double[pShape.nVertices];
                                    Marshal.Copy(pShape.padfX, x, 0, pShape.nVertices);
                                    Marshal.Copy(pShape.padfY, y, 0, pShape.nVertices);
                                    Marshal.Copy(pShape.padfZ, z, 0, pShape.nVertices);

                                    // Vertices are projected as in the point case, but without the
                                    // Functions.sensible filter. Each vertex gets the Z altitude
                                    // and the row's time.
                                    for (j = 0; j < pShape.nVertices; j++)
                                    {
                                        CoordinateSystem cs = new CoordinateSystem(sourceDatum, sourceGrid, di.coordSystem.Zone);
                                        Point np = Functions.projectToGrid(y[j], x[j], cs, di.version);

                                        np = Functions.transformGrids(np, cs, di.coordSystem, di.version);

                                        pts[j].Easting = np.Easting;
                                        pts[j].Northing = np.Northing;
                                        pts[j].Altitude = z[j];
                                        pts[j].time = RowDateTime;
                                    }

                                    if (pts.Length > 1)
                                    {
                                        // Add appends, so the new polyline sits at PolylineCount -
                                        // 1. It is fetched, given the row colour and opacity, and
                                        // written back with SetPolyline. For example, alpha 128
                                        // gives 128 / 255.0 ≈ 0.502.
                                        lineLayer.Add(pts, false, RowLabel);

                                        Polyline pl = lineLayer.GetPolyline(lineLayer.PolylineCount - 1);
                                        pl.lineColor = RowLineColor;
                                        pl.FillOpacity = RowAlpha / 255.0;
                                        lineLayer.SetPolyline(lineLayer.PolylineCount - 1, pl);
                                    }
                                }
                            }

                            // The layer-wide size and colour are applied once, after all rows,
                            // from the values left by the last row read.
                            lineLayer.lineSize = (float)lineThickness;
                            lineLayer.lineColor = lineColor;

                            string[] cols2 = FileName.Split("\\/".ToCharArray());
                            cols2 = cols2[cols2.Length - 1].Split(".".ToCharArray());
                            lineLayer.Name = cols2[0] + " (Polylines)";
                            SaveToWorking(lineLayer, topNode.Layer.ID, topNode.Nodes.Count);
                            Tree.LayerTreeNode node_ = new Tree.LayerTreeNode(lineLayer);
                            topNode.AddChild(node_);
                            // Here UpdateBuffers runs after SaveToWorking and AddChild, while the
                            // point case runs it before saving.
                            lineLayer.UpdateBuffers();

                            resultNode = node_;
                            break;

                        case (int)ShapeLib.ShapeType.Polygon:
                        case (int)ShapeLib.ShapeType.PolygonZ:
                        case (int)ShapeLib.ShapeType.PolygonM:


                            // Each kept ring of each polygon record becomes a separate polygon in
                            // this layer. displayType collects whether any row set its own colour.
                            PolygonLayer layerP = new PolygonLayer(di);
                            PolygonLayer.DisplayType displayType = PolygonLayer.DisplayType.Normal;


                            var rec3 = table != null ? new DbfRecord(table.Header) : null;

                            // read each polygon and add it to the layer
                            for (i = 0; i < pnEntities; i++)
                            {
                                p = ShapeLib.SHPReadObject(hSHP, i);
                                ShapeLib.SHPObject pShape = new ShapeLib.SHPObject();

                                // Per-record defaults: LightGray, fully opaque, no label and an
                                // application rate of 0.
                                Color PolygonColor = Color.LightGray;
                                int RowAlpha = 255;

                                string RowLabel_ = "";

                                double rate = 0;

                                if (table != null)
                                {
                                    table.Read(i, rec3);
                                    int num = table.Header.ColumnCount;
                                    string[] props = new string[num];
                                    for (int l = 0; l < num; l++)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        props[l] = rec3.Header[l].Name;

                                        if (rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Number && props[l] == "LON")
                                        {
                                            if ((di.coordSystem.Grid == Grid.Universal) || (di.coordSystem.Grid == Grid.USNationalGrid))
                                            {
                                                di.coordSystem.Zone = Functions.getZone(Double.Parse(rec3[l]), di.coordSystem);
                                            }
                                        }

                                        if (rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Character || rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Number)
                                        {
                                            // The label may come from a Character or Number column
                                            // named "text" in any case, or the chosen label
                                            // column. The later match wins.
                                            if (props[l].ToLower() == "text" || props[l] == LabelAttribute)
                                            {
                                                RowLabel_ = rec3[l].Trim();
                                            }
                                        }

                                        if ((rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Character || rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Number) || (rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Float || rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Double))
                                        {
                                            // The rate column is the one chosen in the dialog and
                                            // may be Character, Number, Float or Double. A value
                                            // that TryParse rejects leaves rate at 0.
                                            if (props[l] == vriAppAttribute)
                                            {
                                                double appRateValue = 0;
                                                if (double.TryParse(rec3[l].Trim(), out appRateValue))
                                                {
                                                    // A Units object is given millimetres or inches as
                                                    // its small user unit, following the depth unit
                                                    // chosen in the dialog. getSystemValue then converts
                                                    // the parsed value from that unit.
                                                    UnitConverter.Units units = new UnitConverter.Units();
                                                    if (depthUnit == UnitConverter.LengthType.MM)
                                                    {
                                                        units.LengthSmallUserUnit = units.LengthMillimetres;
                                                    }
                                                    else
                                                    {
                                                        units.LengthSmallUserUnit = units.LengthInches;
                                                    }
                                                    // Still in mm
                                                    rate = units.getSystemValue(UnitConverter.UnitType.UserSmall, appRateValue);
                                                }
                                            }
                                        }

                                        if (rec3.Header[l].ColumnType == DbfColumn.DbfColumnType.Character && props[l] == "Color")
                                        {
                                            string rowColor = rec3[l].Trim();
                                            if (rowColor.Length >= 7 && rowColor[0] == '#')
                                            {
                                                // This is the same "#RRGGBB[AA]" parse as for arcs,
                                                // but the hex part is not trimmed. The alpha is read
                                                // only when its two characters are not blank.
                                                long sarg = Convert.ToInt32(rowColor.Substring(1, 6), 16);
                                                if (rowColor.Length >= 9 && rowColor.Substring(7, 2).Trim().Length > 0)
                                                {
                                                    RowAlpha = Convert.ToInt32(rowColor.Substring(7, 2), 16);
                                                }
                                                sarg += 4278190080;
                                                string fc;
                                                if ((fc = Colours.GetKnownColor((int)sarg)) != "")
                                                {
                                                    // Use colour name
                                                    PolygonColor = Color.FromName(fc);
                                                }
                                                else
                                                {
                                                    PolygonColor = Color.FromArgb((int)sarg);
                                                }
                                            }
                                            // This test runs for every Color column, even one that
                                            // was not parsed. Any row whose resulting colour
                                            // differs from LightGray switches the whole layer to
                                            // Individual display.
                                            if (PolygonColor.ToArgb() != Color.LightGray.ToArgb())
                                            {
                                                displayType = PolygonLayer.DisplayType.Individual;
                                            }
                                        }
                                    }
                                }

                                Marshal.PtrToStructure(p, pShape);

                                if (pShape.nVertices > 0)
                                {
                                    double[] tx = new double[pShape.nVertices];
                                    double[] ty = new double[pShape.nVertices];
                                    double[] tz = new double[pShape.nVertices];
                                    // paPartStart gives the index of the first vertex of each
                                    // ring, so pParts splits the single vertex array into rings.
                                    int[] pParts = new int[pShape.nParts];

                                    // read in the raw GPS points
                                    Marshal.Copy(pShape.padfX, tx, 0, pShape.nVertices);
                                    Marshal.Copy(pShape.padfY, ty, 0, pShape.nVertices);
                                    Marshal.Copy(pShape.padfZ, tz, 0, pShape.nVertices);
                                    Marshal.Copy(pShape.paPartStart, pParts, 0, pShape.nParts);

                                    for (int ring = 0; ring < pParts.Length; ring++)
                                    {
                                        int countoftemppts;
                                        // The last ring runs to the end of the array, and the
                                        // others run to the next start. With pParts {0, 5} and 12
                                        // vertices, ring 0 has 5 points and ring 1 has 7.
                                        if (ring == pParts.Length - 1)
                                        {
                                            countoftemppts = pShape.nVertices - pParts[ring];
                                        }
                                        else
                                        {
                                            countoftemppts = pParts[ring + 1] - pParts[ring];
                                        }

                                        Point[] temppts = new Point[countoftemppts];
                                        for (j = 0; j < countoftemppts; j++)
                                        {
                                            temppts[j] = new Point();
                                        }

                                        for (j = 0; j < countoftemppts; j++)
                                        {
                                            CoordinateSystem cs = new CoordinateSystem(sourceDatum, sourceGrid, di.coordSystem.Zone);
                                            // The vertex index is the ring's start plus j. Y is
                                            // passed as latitude and X as longitude, then the
                                            // point is moved into the display system as for
                                            // points.
                                            Point np = Functions.projectToGrid(ty[j + pParts[ring]], tx[j + pParts[ring]], cs, di.version);

                                            np = Functions.transformGrids(np, cs, di.coordSystem, di.version);

                                            temppts[j].Easting = np.Easting;
                                            temppts[j].Northing = np.Northing;
                                            temppts[j].Altitude = tz[j + pParts[ring]];
                                        }

                                        // A ring needs more than two points. It is kept only if it
                                        // is clockwise, which the shapefile format uses for outer
                                        // rings, or if the dialog asked to import holes. Kept
                                        // rings are added as polygons of their own, not as holes
                                        // in another polygon.
                                        if ((temppts.Length > 2) && (Functions.isRingClockwise(temppts) || importHolesPolygons))
                                        {
                                            // The new polygon is last in the layer. It gets the
                                            // record's label and colour, and then its opacity from
                                            // the alpha and its dValue from the converted
                                            // application rate.
                                            layerP.Add(temppts, null, false, -1, RowLabel_, true, PolygonColor, 0, 1);
                                            layerP.GetPolygon(layerP.PolygonCount - 1).FillOpacity = RowAlpha / 255.0;
                                            layerP.GetPolygon(layerP.PolygonCount - 1).dValue = rate;
                                        }
                                    }
                                }
                            }

                            layerP.lineSize = 1;
                            // The display order is sorted once, after every ring has been added
                            // and before the layer is named and saved.
                            layerP.sortPolygonDisplayOrder();

                            string[] cols3 = FileName.Split("\\/".ToCharArray());
                            cols3 = cols3[cols3.Length - 1].Split(".".ToCharArray());
                            layerP.Name = cols3[0] + " (Polygons)";
                            // displayType is applied only here, so one coloured row anywhere in
                            // the file makes the whole layer draw in Individual mode.
                            layerP.displayType = displayType;

                            SaveToWorking(layerP, topNode.Layer.ID, topNode.Nodes.Count);
                            Tree.LayerTreeNode nodeP = new Tree.LayerTreeNode(layerP);
                            topNode.AddChild(nodeP);
                            layerP.UpdateBuffers();

                            resultNode = nodeP;
                            break;

                        // Multipoint, multipatch, null and unknown shape types build no layer.
                        // resultNode stays null, so nothing is selected or zoomed to.
                        case (int)ShapeLib.ShapeType.MultiPoint:
                        case (int)ShapeLib.ShapeType.MultiPointZ:
                        case (int)ShapeLib.ShapeType.MultiPointM:

                            break;

                        case (int)ShapeLib.ShapeType.MultiPatch:
                            break;
                        case (int)ShapeLib.ShapeType.Null:
                            break;
                        default:
                            break;
                    }

                    // free up the shape file and the dbf file if we can
                    if (hSHP.ToInt64() != IntPtr.Zero.ToInt64())
                    {
                        ShapeLib.SHPClose(hSHP);
                    }
                    if (table != null)
                    {
                        if (table.FileName != "")
                        {
                            table.Close();
                        }
                    }
                }
            }
            else if (FileName.EndsWith(".csv") || FileName.EndsWith(".log"))
            {
                // CSV and LOG logs sort each point into a category layer by its two leading codes.
                // The water, bush, structure, building and fence categories also get a polyline
                // layer joining their points in reading order.
                Point np = new Point();

                LorviRex.Layers.PointLayer angleLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PointLayer gateLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PointLayer troughLayer = new LorviRex.Layers.PointLayer(di);

                LorviRex.Layers.PointLayer waterLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PolylineLayer waterLine = new LorviRex.Layers.PolylineLayer(di);
                bool foundWater = false;

                Point lastWaterNode = null;

                LorviRex.Layers.PointLayer bushLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PolylineLayer bushLine = new LorviRex.Layers.PolylineLayer(di);
                bool foundbush = false;

                Point lastBushNode = null;

                LorviRex.Layers.PointLayer structureLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PolylineLayer structureLine = new LorviRex.Layers.PolylineLayer(di);
                bool foundstructure = false;

                Point lastStructureNode = null;

                LorviRex.Layers.PointLayer buildingLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PolylineLayer buildingLine = new LorviRex.Layers.PolylineLayer(di);
                bool foundbuilding = false;

                Point lastBuildingNode = null;

                LorviRex.Layers.PointLayer fenceLayer = new LorviRex.Layers.PointLayer(di);
                LorviRex.Layers.PolylineLayer fenceLine = new LorviRex.Layers.PolylineLayer(di);

                // lastFenceNode starts as a new Point rather than null. It is the reference in the
                // distance test below even before any fence point has been read.
                Point lastFenceNode = new Point();

                try
                {
                    // The whole text is read up front. The validator and the custom dialog both
                    // work on this string, and the lines are split from it below.
                    var reader = File.OpenText(FileName);

                    var text = reader.ReadToEnd();
                    reader = File.OpenText(FileName);
                    var frmClsv = new frmCustomCSV(text, di);

                    // When validateCSV rejects the text, frmCustomCSV's dialog builds the layer
                    // instead. That layer replaces structureLayer, is saved and added as the
                    // result, and then structureLayer is set to null so the structure block after
                    // parsing skips it.
                    if (frmClsv.validateCSV(text) == false)
                    {
                        if (frmClsv.ShowDialog() == DialogResult.OK)
                        {
                            structureLayer = frmClsv.getLayer() as LorviRex.Layers.PointLayer;
                            structureLayer.PointType = LorviRex.Layers.PointLayer.styles.redPlus.ToString();
                            structureLayer.UpdateBuffers();
                            FileInfo lfi = new FileInfo(FileName);
                            structureLayer.Name = lfi.Name;

                            SaveToWorking(structureLayer, topNode.Layer.ID, topNode.Nodes.Count);
                            var node = new Tree.LayerTreeNode(structureLayer);
                            topNode.AddChild(node);
                            structureLayer = null;
                            resultNode = node;

                        }
                    }
                    else
                    {
                        string tl;
                        // Turning every "\n" into "\r" and then splitting with RemoveEmptyEntries
                        // handles CRLF, LF and CR endings alike, and drops blank lines.
                        string[] lines = text.Replace('\n', '\r').Split("\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        int count = lines.Length;
                        int drivingNodeIsOn = 0;

                        // Lines are taken from last to first. The category layers and their
                        // polylines therefore receive points in reverse file order.
                        while (count > 0)
                        {
                            np = new Point();

                            count--;
                            tl = lines[count];
                            //replace spaces to allow for manual entered data

                            tl = tl.Replace(" ", "");
                            string[] items = tl.Split(",".ToCharArray());
                            // A data line needs at least seven fields and a leading digit once
                            // spaces are removed. Header and comment lines fail the digit test and
                            // are skipped.
                            if (items.Length >= 7)
                            {
                                if (Char.IsNumber(tl[0]))
                                {
                                    // Field order: leading code, code, latitude, N/S, longitude,
                                    // E/W, altitude. Int32.Parse and Double.Parse throw on bad
                                    // text, which ends the whole read in the catch below.
                                    np.preident = Int32.Parse(items[0]);
                                    np.ident = Int32.Parse(items[1]);

                                    np.Latitude = Double.Parse(items[2]);
                                    np.isNorth = items[3].StartsWith("N");

                                    np.Longitude = Double.Parse(items[4]);
                                    np.isEast = items[5].StartsWith("E");

                                    np.Altitude = Double.Parse(items[6]);
                                    // Values whose text is two characters or fewer, such as 0 or
                                    // 5.5, are dropped, and the point is never projected or
                                    // stored.
                                    if (np.Latitude.ToString().Length > 2 && np.Longitude.ToString().Length > 2)
                                    {
                                        // Values below these limits are taken as degrees and
                                        // minutes run together. For example, latitude 4130.5 gives
                                        // int_part 41 and dec_part 30.5 / 60 ≈ 0.508333, so
                                        // 41.508333, which becomes negative unless the field after
                                        // it starts with N. Larger values are used as they are.
                                        if (Math.Abs(np.Latitude) < 10000 && Math.Abs(np.Longitude) < 100000)
                                        {
                                            // add strange new method for T8
                                            double int_part = Math.Floor(np.Latitude / 100);
                                            double dec_part = (np.Latitude - (int_part * 100)) / 60.0;
                                            np.Latitude = int_part + dec_part;
                                            if (!np.isNorth)
                                            {
                                                np.Latitude = -np.Latitude;
                                            }

                                            int_part = Math.Floor(np.Longitude / 100);
                                            dec_part = (np.Longitude - (int_part * 100)) / 60.0;
                                            np.Longitude = int_part + dec_part;
                                            if (!np.isEast)
                                            {
                                                np.Longitude = -np.Longitude;
                                            }
                                        }

                                        // CSV points are projected straight into the display
                                        // system. This branch has no source datum or grid step.
                                        Point newpos = Functions.projectToGrid(np.Latitude, np.Longitude, di.coordSystem, di.version);
                                        np.Easting = newpos.Easting;
                                        np.Northing = newpos.Northing;

                                        // The point is kept only when neither the previous fence
                                        // point's easting nor its northing exceeds this point's by
                                        // more than 1,000,000,000. A failing point is read but
                                        // stored nowhere.
                                        if (!((lastFenceNode.Easting - np.Easting > 1000000000) || (lastFenceNode.Northing - np.Northing > 1000000000)))
                                        {
                                            var preIdent = np.preident;
                                            switch (preIdent)
                                            {
                                                // Leading codes 129, 149 and 159 send the point only
                                                // to the gate, trough and angle point layers.
                                                // continue skips the second code, so these points
                                                // never join a polyline.
                                                case 129:
                                                    gateLayer.Add(np);
                                                    continue;

                                                case 149:
                                                    troughLayer.Add(np);
                                                    continue;

                                                case 159:
                                                    angleLayer.Add(np);
                                                    continue;

                                                default:
                                                    break;
                                            }

                                            var ident = np.ident;
                                            switch (ident)
                                            {
                                                case 133:
                                                    // Water points (code 133) follow a three-step
                                                    // pattern. The first is only remembered, the second
                                                    // starts a two-point polyline from the remembered
                                                    // point, and every later one extends that same
                                                    // polyline with AddToLast. All water points
                                                    // therefore form one line.
                                                    waterLayer.Add(np);
                                                    // water
                                                    if (!foundWater && lastWaterNode != null)
                                                    {
                                                        // The polyline gets new Point objects holding only
                                                        // easting, northing and altitude, not the Point
                                                        // objects held by the point layer.
                                                        Point[] pts = new Point[2];
                                                        pts[0] = new Point();
                                                        pts[1] = new Point();
                                                        pts[0].Easting = lastWaterNode.Easting;
                                                        pts[0].Northing = lastWaterNode.Northing;
                                                        pts[0].Altitude = lastWaterNode.Altitude;

                                                        pts[1].Easting = np.Easting;
                                                        pts[1].Northing = np.Northing;
                                                        pts[1].Altitude = np.Altitude;
                                                        waterLine.Add(pts);

                                                        foundWater = true;
                                                    }
                                                    else if (foundWater)
                                                    {
                                                        Point temp = new Point();
                                                        temp.Easting = np.Easting;
                                                        temp.Northing = np.Northing;
                                                        temp.Altitude = np.Altitude;
                                                        waterLine.AddToLast(temp);
                                                    }

                                                    lastWaterNode = np;
                                                    continue;

                                                case 132:
                                                    // Bush points (code 132) follow the same remember,
                                                    // start, extend pattern as water, with their own
                                                    // flag and last node.
                                                    bushLayer.Add(np);
                                                    // bush
                                                    if (!foundbush && lastBushNode != null)
                                                    {
                                                        Point[] pts = new Point[2];
                                                        pts[0] = new Point();
                                                        pts[1] = new Point();
                                                        pts[0].Easting = lastBushNode.Easting;
                                                        pts[0].Northing = lastBushNode.Northing;
                                                        pts[0].Altitude = lastBushNode.Altitude;

                                                        pts[1].Easting = np.Easting;
                                                        pts[1].Northing = np.Northing;
                                                        pts[1].Altitude = np.Altitude;
                                                        bushLine.Add(pts);

                                                        foundbush = true;
                                                    }
                                                    else if (foundbush)
                                                    {
                                                        Point temp = new Point();
                                                        temp.Easting = np.Easting;
                                                        temp.Northing = np.Northing;
                                                        temp.Altitude = np.Altitude;
                                                        bushLine.AddToLast(temp);
                                                    }

                                                    lastBushNode = np;
                                                    continue;

                                                case 131:
                                                    // Structure points (code 131) follow the same
                                                    // pattern. This layer and its line are later named
                                                    // "trackPoints" and "trackLines".
                                                    structureLayer.Add(np);
                                                    // structures
                                                    if (!foundstructure && lastStructureNode != null)
                                                    {
                                                        Point[] pts = new Point[2];
                                                        pts[0] = new Point();
                                                        pts[1] = new Point();
                                                        pts[0].Easting = lastStructureNode.Easting;
                                                        pts[0].Northing = lastStructureNode.Northing;
                                                        pts[0].Altitude = lastStructureNode.Altitude;

                                                        pts[1].Easting = np.Easting;
                                                        pts[1].Northing = np.Northing;
                                                        pts[1].Altitude = np.Altitude;
                                                        structureLine.Add(pts);

                                                        foundstructure = true;
                                                    }
                                                    else if (foundstructure)
                                                    {
                                                        Point temp = new Point();
                                                        temp.Easting = np.Easting;
                                                        temp.Northing = np.Northing;
                                                        temp.Altitude = np.Altitude;
                                                        structureLine.AddToLast(temp);
                                                    }

                                                    lastStructureNode = np;
                                                    continue;

                                                case 130:
                                                    // Building points (code 130) follow the same pattern
                                                    // with their own flag and last node.
                                                    buildingLayer.Add(np);
                                                    // buildings
                                                    if (!foundbuilding && lastBuildingNode != null)
                                                    {
                                                        Point[] pts = new Point[2];
                                                        pts[0] = new Point();
                                                        pts[1] = new Point();
                                                        pts[0].Easting = lastBuildingNode.Easting;
                                                        pts[0].Northing = lastBuildingNode.Northing;
                                                        pts[0].Altitude = lastBuildingNode.Altitude;

                                                        pts[1].Easting = np.Easting;
                                                        pts[1].Northing = np.Northing;
                                                        pts[1].Altitude = np.Altitude;
                                                        buildingLine.Add(pts);

                                                        foundbuilding = true;
                                                    }
                                                    else if (foundbuilding)
                                                    {
                                                        Point temp = new Point();
                                                        temp.Easting = np.Easting;
                                                        temp.Northing = np.Northing;
                                                        temp.Altitude = np.Altitude;
                                                        buildingLine.AddToLast(temp);
                                                    }

                                                    lastBuildingNode = np;
                                                    continue;

                                                default:

                                                    // Every other code counts as a fence point.
                                                    // drivingNodeIsOn counts them. At 0 the point is
                                                    // only remembered, at 1 it starts a two-point line
                                                    // from the previous fence point, and from 2 on each
                                                    // point extends that line.
                                                    fenceLayer.Add(np);
                                                    // fences
                                                    if (drivingNodeIsOn == 1)
                                                    {
                                                        Point[] lpts = new Point[2];
                                                        lpts[0] = new Point();
                                                        lpts[1] = new Point();
                                                        lpts[0].Easting = lastFenceNode.Easting;
                                                        lpts[0].Northing = lastFenceNode.Northing;
                                                        lpts[0].Altitude = lastFenceNode.Altitude;

                                                        lpts[1].Easting = np.Easting;
                                                        lpts[1].Northing = np.Northing;
                                                        lpts[1].Altitude = np.Altitude;
                                                        fenceLine.Add(lpts);
                                                    }
                                                    else if (drivingNodeIsOn > 1)
                                                    {
                                                        Point temp = new Point();
                                                        temp.Easting = np.Easting;
                                                        temp.Northing = np.Northing;
                                                        temp.Altitude = np.Altitude;
                                                        fenceLine.AddToLast(temp);
                                                    }

                                                    lastFenceNode = np;
                                                    // This counter rises only for fence points, so
                                                    // category points in between do not break the fence
                                                    // line.
                                                    drivingNodeIsOn++;
                                                    break;
                                            }



                                        }
                                    }
                                }
                            }
                        }

                        reader.Close();
                    }

                }
                catch (Exception)
                {

                }
                // Any exception while reading, parsing or running the dialog ends the loop early,
                // and the catch above swallows it. The layers filled up to that point are still
                // added by the blocks below. The layer names start with the file name, for example
                // "survey.csv fenceLines".
                FileInfo fileInfo = new FileInfo(FileName);


                // Each category layer is added only if it holds data, in this fixed order, which
                // is also the order of the new tree children. Among these, only the fence points
                // node becomes resultNode.
                if (fenceLine.PolylineCount > 0)
                {
                    fenceLine.lineSize = 0.8f;
                    fenceLine.lineColor = Color.Orange;
                    fenceLine.UpdateBuffers();
                    fenceLine.Name = fileInfo.Name + " fenceLines";
                    SaveToWorking(fenceLine, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(fenceLine));
                    fenceLine = null;
                }
                if (fenceLayer.PointCount > 0)
                {
                    fenceLayer.style = PointLayer.styles.circle;
                    fenceLayer.pointSize = 0.8f;
                    fenceLayer.UpdateBuffers();
                    fenceLayer.Name = fileInfo.Name + " fencePoints";
                    SaveToWorking(fenceLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    var node = new Tree.LayerTreeNode(fenceLayer);
                    topNode.AddChild(node);
                    fenceLayer = null;
                    resultNode = node;
                }
                if (waterLine.PolylineCount > 0)
                {
                    waterLine.lineSize = 0.8f;
                    waterLine.lineColor = Color.LightBlue;
                    waterLine.UpdateBuffers();
                    waterLine.Name = fileInfo.Name + " waterLines";
                    SaveToWorking(waterLine, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(waterLine));
                    waterLine = null;
                }
                if (waterLayer.PointCount > 0)
                {
                    waterLayer.style = PointLayer.styles.circle;
                    waterLayer.pointSize = 0.8f;
                    // Water points get the circle style and also a PointType string of triangle.
                    // Both properties are set on each styled category layer below.
                    waterLayer.PointType = PointLayer.styles.triangle.ToString();
                    waterLayer.UpdateBuffers();
                    waterLayer.Name = fileInfo.Name + " waterPoints";
                    SaveToWorking(waterLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(waterLayer));
                    waterLayer = null;
                }
                if (bushLine.PolylineCount > 0)
                {
                    bushLine.lineSize = 0.8f;
                    bushLine.lineColor = Color.LawnGreen;
                    bushLine.UpdateBuffers();
                    bushLine.Name = fileInfo.Name + " bushLines";
                    SaveToWorking(bushLine, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(bushLine));
                    bushLine = null;
                }
                if (bushLayer.PointCount > 0)
                {
                    bushLayer.style = PointLayer.styles.circle;
                    bushLayer.pointSize = 0.8f;
                    bushLayer.PointType = PointLayer.styles.tree.ToString();
                    bushLayer.UpdateBuffers();
                    bushLayer.Name = fileInfo.Name + " bushPoints";
                    SaveToWorking(bushLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(bushLayer));
                    bushLayer = null;
                }
                if (structureLine.PolylineCount > 0)
                {
                    structureLine.lineSize = 0.8f;
                    structureLine.lineColor = Color.Tan;
                    structureLine.UpdateBuffers();
                    structureLine.Name = fileInfo.Name + " trackLines";
                    SaveToWorking(structureLine, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(structureLine));
                    structureLine = null;
                }
                // This is the only null check among these blocks, because the custom-dialog path
                // sets structureLayer to null.
                if (structureLayer != null && structureLayer.PointCount > 0)
                {
                    structureLayer.style = PointLayer.styles.circle;
                    structureLayer.pointSize = 0.8f;
                    structureLayer.PointType = PointLayer.styles.star.ToString();
                    structureLayer.UpdateBuffers();
                    structureLayer.Name = fileInfo.Name + " trackPoints";
                    SaveToWorking(structureLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(structureLayer));
                    structureLayer = null;
                }
                if (buildingLine.PolylineCount > 0)
                {
                    buildingLine.lineSize = 0.8f;
                    buildingLine.lineColor = Color.Red;
                    buildingLine.UpdateBuffers();
                    buildingLine.Name = fileInfo.Name + " buildingLines";
                    SaveToWorking(buildingLine, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(buildingLine));
                    buildingLine = null;
                }
                if (buildingLayer.PointCount > 0)
                {
                    buildingLayer.style = PointLayer.styles.circle;
                    buildingLayer.pointSize = 0.8f;
                    buildingLayer.PointType = PointLayer.styles.square.ToString();
                    buildingLayer.UpdateBuffers();
                    buildingLayer.Name = fileInfo.Name + " buildingPoints";
                    SaveToWorking(buildingLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(buildingLayer));
                    buildingLayer = null;
                }

                // The three layers built from leading codes get cross and trough styles and larger
                // point sizes than the category layers.
                if (angleLayer.PointCount > 0)
                {
                    angleLayer.style = PointLayer.styles.blueCross;
                    angleLayer.pointSize = 2;
                    angleLayer.UpdateBuffers();
                    angleLayer.Name = fileInfo.Name + " Angle";
                    SaveToWorking(angleLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(angleLayer));
                    angleLayer = null;
                }
                if (gateLayer.PointCount > 0)
                {
                    gateLayer.style = PointLayer.styles.greenCross;
                    gateLayer.pointSize = 2;
                    gateLayer.UpdateBuffers();
                    gateLayer.Name = fileInfo.Name + " Gate";
                    SaveToWorking(gateLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(gateLayer));
                    gateLayer = null;
                }
                if (troughLayer.PointCount > 0)
                {
                    troughLayer.style = PointLayer.styles.trough;
                    troughLayer.pointSize = 4;
                    troughLayer.UpdateBuffers();
                    troughLayer.Name = fileInfo.Name + " Trough";
                    SaveToWorking(troughLayer, topNode.Layer.ID, topNode.Nodes.Count);
                    topNode.AddChild(new Tree.LayerTreeNode(troughLayer));
                    troughLayer = null;
                }
            }
            else if (FileName.ToLower().EndsWith(".tfw") || FileName.ToLower().EndsWith(".jpw") || FileName.ToLower().EndsWith(".jgw") || FileName.ToLower().EndsWith(".tif"))
            {
                try
                {
                    ImageLayer image = new ImageLayer(di);
                    // loadTFW gets the lower-cased full path for every one of the four endings.
                    // Any exception from loading, saving or zooming shows the localised image
                    // message instead.
                    image.loadTFW(FileName.ToLower());
                    image.UpdateBuffers();

                    string[] cols = FileName.Split("\\/".ToCharArray());
                    cols = cols[cols.Length - 1].Split(".".ToCharArray());
                    image.Name = cols[0];

                    SaveToWorking(image, topNode.Layer.ID, topNode.Nodes.Count);
                    var node = new Tree.LayerTreeNode(image);
                    topNode.AddChild(node);
                    // The image node is selected and zoomed to right away. resultNode stays null,
                    // so the selection step at the end of the method is skipped.
                    SelectTreeNode(node);
                    layerZoomLayer_Click(this, new EventArgs());
                }
                catch (Exception)
                {
                    MessageBox.Show(Localisation.frmMain_Image);
                }
            }
            else if (FileName.EndsWith(".gpx"))
            {
                GPX.gpxType theGPX = null;

                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(GPX.gpxType));
                StreamReader reader = new System.IO.StreamReader(FileName);
                string GPXStr = reader.ReadToEnd();
                reader.Close();

                // add a bit here that corrects version problems 
                GPXStr = GPXStr.Replace(".com/GPX/1/0", ".com/GPX/1/1");
                // Only a file whose header starts with the exact AFTrack 1.0 text gets its root
                // element replaced by a 1.1 root that declares the xsi and xsd prefixes. The "--"
                // to "-" replacement then applies to the whole text, not just the header.
                if (GPXStr.Contains("<gpx version=\"1.0\" creator=\"AFTrack\""))
                {
                    GPXStr = GPXStr.Replace("<gpx version=\"1.0\" creator=\"AFTrack\" xmlns=\"http://www.topografix.com/GPX/1/1\">", "<gpx xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" version=\"1.1\" creator=\"AFTrack\"  xmlns=\"http://www.topografix.com/GPX/1/1\">");
                    GPXStr = GPXStr.Replace("--", "-");
                }

                // The edited string is encoded as UTF-8 into a memory stream, so the serializer
                // reads the corrected text rather than the file on disk.
                MemoryStream GPXStrM = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(GPXStr));
                try
                {
                    theGPX = (GPX.gpxType)xmlSerializer.Deserialize(GPXStrM);
                }
                catch (System.Exception)
                {
                    // old invalid format optional support
                    theGPX = null;
                }

                // If deserialization failed, theGPX is null and the file adds nothing, with no
                // message.
                if (theGPX != null)
                {

                    if (theGPX.wpt != null)
                    {
                        PointLayer wayPointLayer = new PointLayer(di);
                        foreach (GPX.wptType wpt in theGPX.wpt)
                        {

                            Point np = new Point();
                            np.Latitude = (double)wpt.lat;
                            np.Longitude = (double)wpt.lon;
                            np.Altitude = (double)wpt.ele;
                            // Naming falls back from "name desc" to name, then cmt, then "".
                            // Parentheses and apostrophes are then removed from the name.
                            if (wpt.desc != null && wpt.name != null)
                            {
                                np.name = wpt.name + " " + wpt.desc;
                            }
                            else if (wpt.name != null)
                            {
                                np.name = wpt.name;
                            }
                            else if (wpt.cmt != null)
                            {
                                np.name = wpt.cmt;
                            }
                            else
                            {
                                np.name = "";
                            }

                            np.name = np.name.Replace("(", "");
                            np.name = np.name.Replace(")", "");
                            np.name = np.name.Replace("'", "");
                            // The point itself is passed to projectToGrid, and nothing is assigned
                            // from the call before the point is added to the layer.
                            Functions.projectToGrid(np, di.coordSystem, di.version);

                            wayPointLayer.Add(np);
                        }

                        string[] cols = FileName.Split("\\/".ToCharArray());
                        cols = cols[cols.Length - 1].Split(".".ToCharArray());
                        wayPointLayer.Name = cols[0] + " Wpts";
                        wayPointLayer.showNames = true;
                        wayPointLayer.UpdateBuffers();

                        SaveToWorking(wayPointLayer, topNode.Layer.ID, topNode.Nodes.Count);
                        var node = new Tree.LayerTreeNode(wayPointLayer);
                        topNode.AddChild(node);
                        resultNode = node;
                    }

                    if (theGPX.trk != null)
                    {
                        PolylineLayer polyLayer = new PolylineLayer(di);
                        string[] cols = FileName.Split("\\/".ToCharArray());
                        cols = cols[cols.Length - 1].Split(".".ToCharArray());
                        polyLayer.Name = cols[0] + " Trks";
                        polyLayer.showNames = true;
                        int batch = 0;

                        foreach (GPX.trkType trk in theGPX.trk)
                        {
                            // Each track segment becomes one polyline, labelled with the track's
                            // name. A segment's points are named with the same fallback as
                            // waypoints.
                            foreach (GPX.trksegType seg in trk.trkseg)
                            {

                                int i = 0;
                                Point[] np = new Point[seg.trkpt.Length];

                                foreach (GPX.wptType wpt in seg.trkpt)
                                {

                                    np[i] = new Point();
                                    np[i].Latitude = (double)wpt.lat;
                                    np[i].Longitude = (double)wpt.lon;
                                    np[i].Altitude = (double)wpt.ele;

                                    if (wpt.desc != null && wpt.name != null)
                                    {
                                        np[i].name = wpt.name + " " + wpt.desc;
                                    }
                                    else if (wpt.name != null)
                                    {
                                        np[i].name = wpt.name;
                                    }
                                    else if (wpt.cmt != null)
                                    {
                                        np[i].name = wpt.cmt;
                                    }
                                    else
                                    {
                                        np[i].name = "";
                                    }

                                    np[i].name = np[i].name.Replace("(", "");
                                    np[i].name = np[i].name.Replace(")", "");
                                    np[i].name = np[i].name.Replace("'", "");
                                    Functions.projectToGrid(np[i], di.coordSystem, di.version);

                                    i++;
                                }

                                // A missing track name becomes "" before it is passed to Add as
                                // the polyline's label.
                                if (trk.name == null)
                                {
                                    trk.name = "";
                                }
                                polyLayer.Add(np, false, trk.name);

                            }

                            // The size check runs after each whole track, not each segment. Once a
                            // layer passes 12000 points it is saved and added with a "_N" suffix,
                            // and a fresh layer with the base name takes the following tracks.
                            if (polyLayer.PointCount > 12000)
                            {
                                string layername = polyLayer.Name;
                                polyLayer.UpdateBuffers();
                                SaveToWorking(polyLayer, topNode.Layer.ID, topNode.Nodes.Count);

                                polyLayer.Name = polyLayer.Name + "_" + batch.ToString();
                                Tree.LayerTreeNode mynode = new Tree.LayerTreeNode(polyLayer);
                                topNode.AddChild(mynode);

                                batch = batch + 1;
                                polyLayer = new PolylineLayer(di);
                                polyLayer.Name = layername;
                                polyLayer.showNames = true;
                            }

                        }
                        polyLayer.UpdateBuffers();

                        // The last layer is always suffixed too, so a small file yields a single
                        // "walk Trks_0". This layer is added even when the last split left it
                        // empty. It does not become resultNode.
                        polyLayer.Name = polyLayer.Name + "_" + batch.ToString();

                        SaveToWorking(polyLayer, topNode.Layer.ID, topNode.Nodes.Count);

                        Tree.LayerTreeNode node = new Tree.LayerTreeNode(polyLayer);
                        topNode.AddChild(node);
                    }
                }
            }
            else if (FileName.EndsWith(".dgp"))
            {
                // open the file for reading 
                string TheLine;
                string[] items;
                Point np = new Point();
                Point tnp = new Point();
                System.IO.StreamReader reader;
                PointLayer pointLayer = new PointLayer(di);

                reader = System.IO.File.OpenText(FileName);
                while (reader.Peek() >= 0)
                {
                    np = new Point();

                    TheLine = reader.ReadLine();
                    items = TheLine.Split(",".ToCharArray());

                    // A DGP data line needs more than eight comma-separated fields and a leading
                    // digit: date, time, latitude, longitude and altitude come first.
                    if (items.Length > 8)
                    {
                        if (Char.IsNumber(TheLine[0]))
                        {
                            // The date is month/day/year and the time is hour:minute:second. Both
                            // are split into their parts here.
                            string[] date = items[0].Split("/".ToCharArray());
                            string[] time = items[1].Split(":".ToCharArray());

                            int timeHour = 0;
                            int timeMin = 0;
                            int timeSec = 0;
                            // An hour of 24 or more becomes 0, without any carry into the date.
                            if (int.Parse(time[0]) < 24)
                            {
                                timeHour = int.Parse(time[0]);
                            }

                            // A minute of 60 or more becomes 0 and adds one hour, wrapping 23 back
                            // to 0.
                            if (int.Parse(time[1]) < 60)
                            {
                                timeMin = int.Parse(time[1]);
                            }
                            else
                            {
                                timeMin = 0;
                                timeHour = timeHour + 1;
                                if (timeHour > 23)
                                {
                                    timeHour = 0;
                                }

                            }

                            // A second of 60 or more carries into the minute and then the hour.
                            // For example, 12:59:60 gives seconds 0, minute 60, which rolls to 0
                            // with hour 13.
                            if (int.Parse(time[2]) < 60)
                            {
                                timeSec = int.Parse(time[2]);
                            }
                            else
                            {
                                timeSec = 0;
                                timeMin = timeMin + 1;
                                if (timeMin > 59)
                                {
                                    timeMin = 0;
                                    timeHour = timeHour + 1;
                                    if (timeHour > 23)
                                    {
                                        timeHour = 0;
                                    }
                                }
                            }

                            // The DateTime constructor takes year, month, day, so date[2] is the
                            // year, date[0] the month and date[1] the day. "03/14/2021" gives
                            // March 14.
                            np.time = new DateTime(int.Parse(date[2]), int.Parse(date[0]), int.Parse(date[1]), timeHour, timeMin, timeSec);

                            np.Latitude = Double.Parse(items[2]);
                            np.Longitude = Double.Parse(items[3]);
                            np.Altitude = Double.Parse(items[4]);

                            // The same text-length test as in the CSV reader drops points whose
                            // latitude or longitude prints as two characters or fewer.
                            if (np.Latitude.ToString().Length > 2 && np.Longitude.ToString().Length > 2)
                            {
                                Point newpos = Functions.projectToGrid(np.Latitude, np.Longitude, di.coordSystem, di.version);
                                np.Easting = newpos.Easting;
                                np.Northing = newpos.Northing;

                                pointLayer.Add(np);
                            }
                        }
                    }
                }
                reader.Close();

                FileInfo fileInfo = new FileInfo(FileName);

                pointLayer.style = PointLayer.styles.circle;
                pointLayer.pointSize = 0.8f;
                pointLayer.UpdateBuffers();
                pointLayer.Name = fileInfo.Name + " Points";
                // The points layer is saved and added even when no line produced a point, and its
                // node becomes the result.
                SaveToWorking(pointLayer, topNode.Layer.ID, topNode.Nodes.Count);
                resultNode = new Tree.LayerTreeNode(pointLayer);
                topNode.AddChild(resultNode);
                pointLayer = null;
            }
            else if (FileName.EndsWith(".tsc"))
            {
                // open the file for reading 
                string[] items;
                Point np = new Point();
                Point tnp = new Point();
                System.IO.StreamReader reader;
                PointLayer pointLayer = new PointLayer(di);
                PolylineLayer polyLayer = new PolylineLayer(di);
                Point[] vpts = { };

                ArrayList polyList = new ArrayList();

                reader = System.IO.File.OpenText(FileName);

                int batch = 0;
                while (reader.Peek() >= 0)
                {
                    np = new Point();

                    items = reader.ReadLine().Split(",".ToCharArray());

                    // A TSC line needs at least four comma fields, and its second field (the
                    // longitude) must start with a digit or a minus sign.
                    if (items.Length > 3)
                    {
                        string latLon = items[1];
                        if (Char.IsNumber(latLon[0]) || latLon[0] == '-')
                        {

                            np.name = items[0];
                            // The third field is the latitude. Four or more space-separated parts
                            // are read as degrees, minutes, seconds and hemisphere: "41 30 15 S"
                            // gives 41 + 30/60 + 15/3600 ≈ 41.504167, negated to -41.504167.
                            string[] subItems = items[2].TrimStart(" ".ToCharArray()).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            if (subItems.Length > 3)
                            {
                                np.Latitude = Double.Parse(subItems[0]) + Double.Parse(subItems[1]) / 60.0 + Double.Parse(subItems[2]) / 3600.0;
                                if (subItems[3] == "S")
                                {
                                    np.Latitude = -np.Latitude;
                                }
                            }
                            else
                            {
                                // A single number strictly between -90 and 90 is a latitude.
                                // Anything else is stored as a grid northing.
                                double TextVal = Double.Parse(items[2]);
                                if (TextVal > -90 && TextVal < 90)
                                {
                                    np.Latitude = TextVal;
                                }
                                else
                                {
                                    np.Northing = TextVal;
                                }
                            }

                            subItems = items[1].TrimStart(" ".ToCharArray()).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            // The second field is read the same way for longitude, negated for
                            // "W". A plain number outside (-180, 180) is stored as a grid easting.
                            if (subItems.Length > 3)
                            {
                                np.Longitude = Double.Parse(subItems[0]) + Double.Parse(subItems[1]) / 60.0 + Double.Parse(subItems[2]) / 3600.0;
                                if (subItems[3] == "W")
                                {
                                    np.Longitude = -np.Longitude;
                                }
                            }
                            else
                            {
                                double TextVal = Double.Parse(items[1]);
                                if (TextVal > -180 && TextVal < 180)
                                {
                                    np.Longitude = TextVal;
                                }
                                else
                                {
                                    np.Easting = TextVal;
                                }
                            }

                            // If either grid value is still 0, easting and northing are computed
                            // from latitude and longitude. Otherwise both were given as grid
                            // values, and latitude and longitude are computed back from them.
                            if (np.Easting == 0 || np.Northing == 0)
                            {
                                di.coordSystem.CalculateEastNorth(np);
                            }
                            else
                            {
                                di.coordSystem.RecalcLatLonWGS84(np);
                            }

                            double tryingDouble;

                            // The fourth field is the altitude when it parses. Otherwise it
                            // replaces the point's name, and a fifth field, when present and
                            // numeric, gives the altitude.
                            if (Double.TryParse(items[3], out tryingDouble))
                            {
                                np.Altitude = tryingDouble;
                            }
                            else
                            {
                                np.name = items[3];
                                if (items.Length > 4 && Double.TryParse(items[4], out tryingDouble))
                                {
                                    np.Altitude = tryingDouble;
                                }
                            }


                            pointLayer.Add(np);
                            polyList.Add(np);

                            // polyList passes 12000 on the 12001st point. The points layer and a
                            // track line over exactly those points are saved with suffix "_N". The
                            // list is then cleared, so the next track line starts at the following
                            // point and no segment joins two batches.
                            if (polyList.Count > 12000)
                            {
                                FileInfo sourceFile = new FileInfo(FileName);

                                pointLayer.style = PointLayer.styles.bluePlus;
                                pointLayer.pointSize = 0.8f;
                                pointLayer.UpdateBuffers();
                                pointLayer.Name = sourceFile.Name + " Points_" + batch.ToString();
                                SaveToWorking(pointLayer, topNode.Layer.ID, topNode.Nodes.Count);
                                topNode.AddChild(new Tree.LayerTreeNode(pointLayer));
                                pointLayer = new PointLayer(di);

                                polyLayer.lineSize = 2;
                                polyLayer.lineColor = Color.LightGray;
                                vpts = (Point[])polyList.ToArray(typeof(Point));
                                polyLayer.Add(vpts);
                                polyLayer.UpdateBuffers();
                                polyLayer.Name = sourceFile.Name + " TrackLine_" + batch.ToString();
                                SaveToWorking(polyLayer, topNode.Layer.ID, topNode.Nodes.Count);
                                topNode.AddChild(new Tree.LayerTreeNode(polyLayer));

                                batch++;
                                polyLayer = new PolylineLayer(di);
                                polyList.Clear();
                            }
                        }
                    }
                }
                reader.Close();

                FileInfo fileInfo = new FileInfo(FileName);

                pointLayer.style = PointLayer.styles.bluePlus;
                pointLayer.pointSize = 0.8f;
                pointLayer.UpdateBuffers();
                pointLayer.Name = fileInfo.Name + " Points";

                SaveToWorking(pointLayer, topNode.Layer.ID, topNode.Nodes.Count);

                if (batch != 0)
                {
                    pointLayer.Name = pointLayer.Name + "_" + batch.ToString();
                }

                var node = new Tree.LayerTreeNode(pointLayer);
                topNode.AddChild(node);
                pointLayer = null;
                resultNode = node;

                // The track line over the remaining points is always added. It is not the result
                // node; the tail points layer is.
                polyLayer.lineSize = 2;
                polyLayer.lineColor = Color.LightGray;
                vpts = (Point[])polyList.ToArray(typeof(Point));
                polyLayer.Add(vpts);
                polyLayer.UpdateBuffers();
                polyLayer.Name = fileInfo.Name + " TrackLine";

                SaveToWorking(polyLayer, topNode.Layer.ID, topNode.Nodes.Count);

                if (batch != 0)
                {
                    polyLayer.Name = polyLayer.Name + "_" + batch.ToString();
                }
                topNode.AddChild(new Tree.LayerTreeNode(polyLayer));
                polyLayer = null;


            }
            else if (FileName.ToLower().EndsWith(".kml"))
            {
                KMLImport.KmlType kmlFile = null;

                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(KMLImport.KmlType));
                TextReader reader = new StreamReader(FileName);
                string kmlText = reader.ReadToEnd();
                reader.Close();

                // add a bit here that corrects version problems 
                kmlText = kmlText.Replace(".com/kml/1.0", ".com/kml/2.1");
                kmlText = kmlText.Replace(".com/kml/2.0", ".com/kml/2.1");
                kmlText = kmlText.Replace("/kml/2.2", "/kml/2.1");
                kmlText = kmlText.Replace("http://www.opengis.net/kml/", "http://earth.google.com/kml/");
                kmlText = kmlText.Replace("<kml>", "<kml xmlns=\"http://earth.google.com/kml/2.1\">");

                MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(kmlText));

                try
                {
                    kmlFile = (KMLImport.KmlType)xmlSerializer.Deserialize(ms);
                }
                catch (System.Exception)
                {
                    // the KML is not valid!!!
                    kmlFile = null;
                }
                reader.Close();

                // Invalid KML adds nothing. Otherwise RecursiveAddKML gets the folder node and
                // three empty layers by ref to fill, and the view zooms directly because
                // resultNode stays null.
                if (kmlFile != null)
                {
                    PolygonLayer polyLayer = new PolygonLayer(di);
                    PolylineLayer lineLayer = new PolylineLayer(di);
                    PointLayer ptLayer = new PointLayer(di);
                    RecursiveAddKML(ref topNode, kmlFile.Item, ref polyLayer, ref lineLayer, ref ptLayer);
                    layerZoomLayer_Click(this, null);
                }

            }
            else if (FileName.ToLower().EndsWith(".geojson"))
            {

                FileInfo FI = new FileInfo(FileName);
                // The plan is loaded from the folder that holds the chosen file, not from the file
                // path itself.
                JsonApplicationPlan applicationPlan = new JsonApplicationPlan(FI.Directory);
                applicationPlan.Load();
                PolygonLayer polyLayer = new PolygonLayer(di);
                foreach (Feature feature in ((FeatureCollection)applicationPlan.plan).features)
                {
                    List<Point> ppoints = new List<Point>();
                    // Only the first ring, index 0 of the first dimension, is read. The second
                    // dimension counts vertices, and a third component, when present, is the
                    // altitude. The coordinates are used as easting and northing without
                    // projection.
                    for (int i = 0; i < feature.geometry.coordinates.GetLength(1); i++)
                    {
                        Point p = new Point();
                        p.Easting = feature.geometry.coordinates[0, i, 0];
                        p.Northing = feature.geometry.coordinates[0, i, 1];
                        if (feature.geometry.coordinates.GetLength(2) > 2)
                            p.Altitude = feature.geometry.coordinates[0, i, 2];
                        ppoints.Add(p);
                    }
                    polyLayer.Add(ppoints.ToArray());
                    Polygon Temp = polyLayer.GetPolygon(polyLayer.PolygonCount - 1);
                    // A percent-based plan stores application_percent in dValue. Any other
                    // application type stores application_depth.
                    if (applicationPlan.ApplicationType == ApplicationType.VRI_Percent_Based)
                    {
                        Temp.dValue = feature.properties.application_percent;
                    }
                    else
                    {
                        Temp.dValue = feature.properties.application_depth;
                    }

                }
                polyLayer.UpdateBuffers();
                polyLayer.Name = FI.Name;

                SaveToWorking(polyLayer, topNode.Layer.ID, topNode.Nodes.Count);
                var node = new Tree.LayerTreeNode(polyLayer);
                topNode.AddChild(node);
                resultNode = node;
            }
            else if (FileName.ToLower().EndsWith(".vri"))
            {
                FileInfo FI = new FileInfo(FileName);
                // The .vri file is a zip archive. It is extracted into a newly named folder under
                // the temp path, and the plan is loaded from that folder.
                string outputdir = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
                Utilities.ExtractZipFile(FileName, outputdir, "");
                JsonApplicationPlan applicationPlan = new JsonApplicationPlan(new DirectoryInfo(outputdir));
                applicationPlan.Load();
                PolygonLayer polyLayer = new PolygonLayer(di);
                foreach (Feature feature in ((FeatureCollection)applicationPlan.plan).features)
                {
                    List<Point> ppoints = new List<Point>();
                    for (int i = 0; i < feature.geometry.coordinates.GetLength(1); i++)
                    {
                        Point p = new Point();
                        p.Easting = feature.geometry.coordinates[0, i, 0];
                        p.Northing = feature.geometry.coordinates[0, i, 1];
                        if(feature.geometry.coordinates.GetLength(2) > 2) { 
                            p.Altitude = feature.geometry.coordinates[0, i, 2];
                        }
                        ppoints.Add(p);
                    }
                    polyLayer.Add(ppoints.ToArray());
                    Polygon Temp = polyLayer.GetPolygon(polyLayer.PolygonCount - 1);
                    if (applicationPlan.ApplicationType == ApplicationType.VRI_Percent_Based)
                    {
                        Temp.dValue = feature.properties.application_percent;
                    }
                    else
                    {
                        Temp.dValue = feature.properties.application_depth;
                    }
                    // After the rate is stored, Void polygons get dValue -10 and NonApply polygons
                    // get -1, replacing the rate.
                    if (feature.properties.type == PolygonApplicationType.Void)
                    {
                        Temp.dValue = -10;
                    }
                    if (feature.properties.type == PolygonApplicationType.NonApply)
                    {
                        Temp.dValue = -1;
                    }
                }
                polyLayer.UpdateBuffers();
                polyLayer.Name = FI.Name;

                var node = new Tree.LayerTreeNode(polyLayer);
                topNode.AddChild(node);
                resultNode = node;
            }
            else if (FileName.ToLower().EndsWith(".vrl"))
            {

                string[] items;
                PointLayer angleLayer = new PointLayer(di);
                PointLayer resultLayer = new PointLayer(di);
                PointLayer nodeLayer = new PointLayer(di);
                List<Point> pts = new List<Point>();
                IrrigatorLayer irLayer = null;

                // The user picks the irrigator layer whose node distances place the log's nodes.
                // With no layer selected, irLayer stays null and nodes are placed every 10 units
                // from A.
                SelectLayer dlg = new SelectLayer(topNode, new Layer.Type[] { Layer.Type.IrrigatorLayer }, "Please select the Irrigator Layer to use with this log file");
                dlg.ShowDialog();
                if (dlg.selectedLayers.Count > 0)
                {
                    irLayer = (IrrigatorLayer)dlg.selectedLayers[0];
                }

                // open the file for reading 
                System.IO.StreamReader reader = System.IO.File.OpenText(FileName);

                // lastp and newp hold the latest A and B positions from an ABpos line, batchValue
                // the value from the latest State line, and batch stays 0.
                int batch = 0;
                Point lastp = new Point();
                Point newp = new Point();
                List<bool> nodes = new List<bool>();
                int batchValue = 0;
                while (reader.Peek() >= 0)
                {
                    items = reader.ReadLine().Split(" ".ToCharArray());

                    if (items.Length > 3 && items[0] != "" && items[1] != "")
                    {

                        // Every line of four or more fields must start with "yyyy-MM-dd
                        // HH:mm:ss.fff" in the invariant culture. A line that does not match
                        // throws out of ImportFile, since nothing here catches it.
                        DateTime newTime = DateTime.ParseExact(items[0] + " " + items[1], "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

                        if (items[2].StartsWith("Mode"))
                        {
                            if (items.Length > 5)
                            {
                                var typeString = items[2].Split(":".ToCharArray());
                                var aorbString = items[3].Split(":/".ToCharArray());
                                var onString = items[4].Split(":".ToCharArray());
                                var aorbString2 = items[5].Split(":".ToCharArray());
                                var pauserState = double.Parse(aorbString[1]) / double.Parse(aorbString[2]);
                                var pausedState = onString[1] == "True";
                                var completeState = aorbString2[1] == "True";
                            }


                        }
                        else if (items[2].StartsWith("Nd"))
                        {
                            // we have found the data with the nodes on
                            nodes = new List<bool>();
                            // After the Nd tag, each "Y," or "N," token is one node, counted from
                            // 1 in index. Any other token is skipped without advancing index.
                            int index = 1;
                            for (int i = 3; i < items.Length; i++)
                            {
                                if (items[i] == "Y,")
                                {
                                    nodes.Add(true);
                                    // A node is placed only after a State value above 0 and an
                                    // ABpos line with non-zero eastings. It is interpolated along
                                    // A to B at the irrigator node's DistanceFromA, or at index *
                                    // 10 without one, so the third node gives 30.
                                    if (batchValue > 0 && (newp.Easting != 0 && lastp.Easting != 0))
                                    {
                                        double dist = 10;
                                        if (irLayer != null && index <= irLayer.GetIrrigator(0).nodes.Count)
                                        {
                                            dist = irLayer.GetIrrigator(0).nodes[index - 1].DistanceFromA;
                                        }
                                        else
                                        {
                                            dist = index * 10;
                                        }
                                        nodeLayer.AddPoint(Functions.interpolate(lastp, newp, dist), false);
                                    }
                                    index++;
                                }
                                else if (items[i] == "N,")
                                {
                                    nodes.Add(false);

                                    if (batchValue > 0 && (newp.Easting != 0 && lastp.Easting != 0))
                                    {
                                        double dist = 10;
                                        if (irLayer != null && index <= irLayer.GetIrrigator(0).nodes.Count)
                                        {
                                            dist = irLayer.GetIrrigator(0).nodes[index - 1].DistanceFromA;
                                        }
                                        else
                                        {
                                            dist = index * 10;
                                        }
                                        // Nodes marked "N," go to resultLayer, which is later
                                        // named "bad Nodes". Nodes marked "Y," go to nodeLayer.
                                        Point p = Functions.interpolate(lastp, newp, dist);
                                        resultLayer.AddPoint(p, false);
                                    }
                                    index++;
                                }
                            }
                        }
                        else if (items[2].StartsWith("State"))
                        {
                            if (items.Length > 3) { 
                                // A State line "State: x:n" stores n as batchValue. It must be an
                                // integer, or int.Parse throws.
                                batchValue = int.Parse(items[3].Split(":".ToCharArray())[1]);
                            }
                        }
                        else if (items[3].StartsWith("Rcvd"))
                        {
                        }
                        else if (items[2].StartsWith("SprinklerValues"))
                        {
                        }
                        else if (items[3].StartsWith("ABpos") && items.Length > 7)
                        {
                            Point A = new Point();
                            Point B = new Point();

                            var nA = items[4].Split(":".ToCharArray());
                            double outputValue;

                            var nB = items[5].Split(":".ToCharArray());

                            var eA = items[6].Split(":".ToCharArray());
                            var eB = items[7].Split(":".ToCharArray());

                            // The four "key:value" fields after ABpos are read in order into
                            // A.Easting, A.Northing, B.Easting and B.Northing. A value that does
                            // not parse becomes 0, and a zero easting then stops node placement.
                            double.TryParse(nA[1], out outputValue);
                            A.Easting = outputValue;
                            double.TryParse(nB[1], out outputValue);
                            A.Northing = outputValue;

                            double.TryParse(eA[1], out outputValue);
                            B.Easting = outputValue;
                            double.TryParse(eB[1], out outputValue);
                            B.Northing = outputValue;

                            lastp = A;
                            newp = B;

                            // Only B is kept as a marker, named with the current batchValue and
                            // the line's time.
                            B.name = batchValue + " " + newTime.ToLongTimeString();
                            pts.Add(B);
                        }
                    }



                }
                reader.Close();

                FileInfo fileInfo = new FileInfo(FileName);
                foreach (Point p in pts)
                {
                    angleLayer.AddPoint(p, false);
                }

                angleLayer.style = PointLayer.styles.bluePlus;
                angleLayer.pointSize = 0.8f;
                angleLayer.UpdateBuffers();
                angleLayer.Name = fileInfo.Name + " B Points";

                SaveToWorking(angleLayer, topNode.Layer.ID, topNode.Nodes.Count);

                if (batch != 0)
                {
                    angleLayer.Name = angleLayer.Name + "_" + batch.ToString();
                }

                var node = new Tree.LayerTreeNode(angleLayer);
                topNode.AddChild(node);
                angleLayer = null;

                resultLayer.style = PointLayer.styles.circle;
                resultLayer.pointSize = 2;
                resultLayer.UpdateBuffers();
                resultLayer.Name = fileInfo.Name + "bad Nodes";
                node = new Tree.LayerTreeNode(resultLayer);
                topNode.AddChild(node);
                resultLayer = null;

                nodeLayer.style = PointLayer.styles.SprinklerGreen;
                nodeLayer.pointSize = 1.5;
                nodeLayer.UpdateBuffers();
                nodeLayer.Name = fileInfo.Name + "Good Nodes";
                node = new Tree.LayerTreeNode(nodeLayer);
                topNode.AddChild(node);
                nodeLayer = null;
                resultNode = node;
            }

            // Select and zoom only when a branch recorded a result node. The repaint runs after
            // every call, even for unrecognised files.
            if (resultNode != null)
            {
                SelectTreeNode(resultNode);
                layerZoomLayer_Click(this, null);
            }

            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Imports the chosen files, each by ImportFile, into the selected folder (or the folder of
        /// the selected layer, else the top farm).
        /// </summary>
        private void mnuFileImportPts_Click(object sender, EventArgs e)
        {
            // With no folder node to import into, the file dialog is never shown.
            Tree.LayerTreeNode parent = GetFolderNode();
            if (parent == null)
                return;
            openDlg.Multiselect = true;
            // The filter lists every ending ImportFile handles, in one entry whose label comes
            // from Localisation.
            openDlg.Filter = Localisation.frmMain_Import + " (*.shp, *.csv, *.log, *.tfw, *.jgw, *.jpw, *.tif, *.gpx, *.dgp, *.tsc, *.kml, *.geojson, *.vri, *.vrl)"
                + "|*.shp;*.csv;*.log;*.tfw;*.jgw;*.jpw;*.tif;*.gpx;*.dgp;*.tsc;*.kml;*.geojson;*.vri;*.vrl";
            if (openDlg.ShowDialog() != DialogResult.OK)
                return;
            // Each file is imported on its own into the same folder, so each one ends with its own
            // selection, zoom and repaint.
            foreach (string fileName in openDlg.FileNames)
                ImportFile(parent, fileName);
        }
    }
}
