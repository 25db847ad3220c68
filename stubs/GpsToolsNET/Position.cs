// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
namespace GpsToolsNET
{
    /// <summary>
    /// One location, read and written in the current Datum and Grid. Setting Latitude/Longitude or
    /// Easting/Northing places the location in the current datum and grid; changing Datum, Grid or
    /// Zone afterwards keeps the location and re-expresses it, so the values read next are in the
    /// new system (CoordinateSystem.CalculateEastNorth and Functions.projectToGrid rely on this).
    /// Zone reads the zone set, or else the grid's zone at the location ("" for a grid without
    /// zones); setting "" goes back to the zone at the location. A new Position is at latitude 0,
    /// longitude 0 on WGS_84 / UTM_NORTH.
    /// </summary>
    public class Position
    {
        Datum datum = Datum.WGS_84;
        Grid grid = Grid.UTM_NORTH;
        string zone;                    // zone set by the caller, null when none

        // The location is kept as geodetic coordinates in the current datum and/or as grid
        // coordinates in the current grid; whichever was set last is valid, the other is worked
        // out from it when read.
        bool geodeticValid = true;
        double latitude, longitude, height;
        bool gridValid;
        double easting, northing;
        string gridZone;                // zone easting/northing are in

        public Datum Datum
        {
            get { return datum; }
            set
            {
                if (value == datum)
                    return;
                CustomDatum from = CustomDatum.For(datum);
                CustomDatum to = CustomDatum.For(value);
                if (from != to)
                {
                    EnsureGeodetic();
                    CustomDatum.Transform(from, to, ref latitude, ref longitude, ref height);
                    gridValid = false;
                }
                datum = value;
            }
        }

        public Grid Grid
        {
            get { return grid; }
            set
            {
                if (value == grid)
                    return;
                EnsureGeodetic();
                grid = value;
                gridValid = false;
            }
        }

        public string Zone
        {
            get
            {
                if (!CustomGrid.IsZoned(grid))
                    return "";
                if (gridValid)
                    return gridZone;
                return CurrentZone();
            }
            set
            {
                string newZone = string.IsNullOrEmpty(value) ? null : value;
                if (CustomGrid.IsZoned(grid) && !(gridValid && newZone != null && newZone == gridZone))
                {
                    EnsureGeodetic();
                    gridValid = false;
                }
                zone = newZone;
            }
        }

        public double Latitude
        {
            get { EnsureGeodetic(); return latitude; }
            set { EnsureGeodetic(); latitude = value; height = 0; gridValid = false; }
        }

        public double Longitude
        {
            get { EnsureGeodetic(); return longitude; }
            set { EnsureGeodetic(); longitude = value; height = 0; gridValid = false; }
        }

        public double Easting
        {
            get { EnsureGrid(); return easting; }
            set { EnsureGrid(); easting = value; geodeticValid = false; }
        }

        public double Northing
        {
            get { EnsureGrid(); return northing; }
            set { EnsureGrid(); northing = value; geodeticValid = false; }
        }

        /// <summary>
        /// The current grid's definition in the current zone.
        /// </summary>
        public CustomGrid CustomGrid
        {
            get { return CustomGrid.For(grid, gridValid ? gridZone : CurrentZone()); }
        }

        /// <summary>
        /// The current datum's definition (ellipsoid and shift to WGS 84).
        /// </summary>
        public CustomDatum CustomDatum
        {
            get { return CustomDatum.For(datum); }
        }

        /// <summary>
        /// The zone set when it names a zone of the grid, or else the grid's zone at the location.
        /// </summary>
        string CurrentZone()
        {
            if (!CustomGrid.IsZoned(grid))
                return "";
            if (zone != null && CustomGrid.IsValidZone(grid, zone))
                return zone;
            EnsureGeodetic();
            return CustomGrid.ZoneAt(grid, latitude, longitude);
        }

        void EnsureGeodetic()
        {
            if (geodeticValid)
                return;
            CustomGrid.For(grid, gridZone).Inverse(CustomDatum.For(datum), easting, northing, out latitude, out longitude);
            height = 0;
            geodeticValid = true;
        }

        void EnsureGrid()
        {
            if (gridValid)
                return;
            EnsureGeodetic();
            gridZone = CurrentZone();
            CustomGrid.For(grid, gridZone).Forward(CustomDatum.For(datum), latitude, longitude, out easting, out northing);
            gridValid = true;
        }
    }
}
