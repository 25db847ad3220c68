using System;
using System.Xml;

namespace TALVIDEX.Units
{
    /// <summary>
    /// Units of measure: the choices the options form stores, the unit descriptors with their
    /// conversion factors, and the user's selection of units (Units) that turns system values into
    /// user text and back.
    /// </summary>
    public class UnitConverter
    {
        public enum AreaType { atHectare, atAcre, atSquareMetre }

        /// <summary>
        /// Length choices: ltMetre/ltFoot for the options form; MM and INCH name the unit of an
        /// imported application depth.
        /// </summary>
        public enum LengthType { ltMetre, ltFoot, MM, INCH }

        public enum TemperatureType { ttCelsius, ttFahrenheit }

        public enum FlowType { ftLitresSecond, ftLitresMinute, ftCubicMetresSecond, ftGallonsMinute }

        public enum PressureType { ptKPA, ptBar, ptPSI }

        public enum SpeedType { stMetresSecond, stFeetMinute, stKilometresHour, stMilesHour }

        /// <summary>
        /// Kind of a system value, which fixes its system unit and the user unit it is shown in:
        /// Distance metres (LengthUserUnit); DEPTH, MillimetresPerHectare and UserSmall millimetres
        /// (LengthSmallUserUnit); Discharge litres per minute (FlowUserUnit).
        /// </summary>
        public enum UnitType { Distance, DEPTH, MillimetresPerHectare, Discharge, UserSmall }

        /// <summary>
        /// One unit of measure. A value v in this unit is v * Factor + Offset in the base unit of
        /// its quantity (metre, square metre, degree Celsius, cubic metre per second, kilopascal,
        /// metre per second).
        /// </summary>
        public class Unit
        {
            private string name;
            private string symbol;
            private double factor;
            private double offset;

            public Unit(string name, string symbol, double factor, double offset)
            {
                this.name = name;
                this.symbol = symbol;
                this.factor = factor;
                this.offset = offset;
            }

            /// <summary>
            /// Name under which the unit is saved.
            /// </summary>
            public string Name
            {
                get { return name; }
            }

            /// <summary>
            /// Text shown after a value, e.g. "m", "ft", "ha", "ac".
            /// </summary>
            public string Symbol
            {
                get { return symbol; }
            }

            public double Offset
            {
                get { return offset; }
            }

            public double ToBase(double value)
            {
                return value * factor + offset;
            }

            public double FromBase(double value)
            {
                return (value - offset) / factor;
            }

            public override string ToString()
            {
                return symbol;
            }
        }

        /// <summary>
        /// The units on offer and the user's choice for each quantity (metric until set otherwise).
        /// </summary>
        public class Units
        {
            private static readonly Unit areaHectares = new Unit("Hectares", "ha", 10000.0, 0.0);
            private static readonly Unit areaAcres = new Unit("Acres", "ac", 4046.8564224, 0.0);
            private static readonly Unit areaSquareMetres = new Unit("SquareMetres", "m\u00B2", 1.0, 0.0);

            private static readonly Unit lengthMetres = new Unit("Metres", "m", 1.0, 0.0);
            private static readonly Unit lengthFeet = new Unit("Feet", "ft", 0.3048, 0.0);
            private static readonly Unit lengthInches = new Unit("Inches", "in", 0.0254, 0.0);
            private static readonly Unit lengthMillimetres = new Unit("Millimetres", "mm", 0.001, 0.0);

            private static readonly Unit degreesCelsius = new Unit("DegreesCelsius", "\u00B0C", 1.0, 0.0);
            private static readonly Unit degreesFahrenheit = new Unit("DegreesFahrenheit", "\u00B0F", 5.0 / 9.0, -32.0 * 5.0 / 9.0);

            private static readonly Unit flowLPS = new Unit("LitresPerSecond", "L/s", 0.001, 0.0);
            private static readonly Unit flowLPM = new Unit("LitresPerMinute", "L/min", 0.001 / 60.0, 0.0);
            private static readonly Unit flowM3S = new Unit("CubicMetresPerSecond", "m\u00B3/s", 1.0, 0.0);
            // US gallon (3.785411784 L) per minute.
            private static readonly Unit flowGPM = new Unit("GallonsPerMinute", "gpm", 0.003785411784 / 60.0, 0.0);

            private static readonly Unit pressureKPa = new Unit("Kilopascals", "kPa", 1.0, 0.0);
            private static readonly Unit pressureBar = new Unit("Bar", "bar", 100.0, 0.0);
            private static readonly Unit pressurePSI = new Unit("PoundsPerSquareInch", "psi", 6.894757293168, 0.0);

            private static readonly Unit speedMPS = new Unit("MetresPerSecond", "m/s", 1.0, 0.0);
            private static readonly Unit speedFPM = new Unit("FeetPerMinute", "ft/min", 0.3048 / 60.0, 0.0);
            private static readonly Unit speedKPH = new Unit("KilometresPerHour", "km/h", 1000.0 / 3600.0, 0.0);
            private static readonly Unit speedMPH = new Unit("MilesPerHour", "mph", 1609.344 / 3600.0, 0.0);

            private static readonly Unit[] allUnits = new Unit[]
            {
                areaHectares, areaAcres, areaSquareMetres,
                lengthMetres, lengthFeet, lengthInches, lengthMillimetres,
                degreesCelsius, degreesFahrenheit,
                flowLPS, flowLPM, flowM3S, flowGPM,
                pressureKPa, pressureBar, pressurePSI,
                speedMPS, speedFPM, speedKPH, speedMPH
            };

            private static Units instance = new Units();

            /// <summary>
            /// Shared set, for conversions that do not depend on a user's choice.
            /// </summary>
            public static Units Instance
            {
                get { return instance; }
            }

            public Unit AreaUserUnit = areaHectares;
            public Unit LengthUserUnit = lengthMetres;
            public Unit LengthSmallUserUnit = lengthMillimetres;
            public Unit TemperatureUserUnit = degreesCelsius;
            public Unit FlowUserUnit = flowLPS;
            public Unit PressureUserUnit = pressureKPa;
            public Unit SpeedUserUnit = speedMPS;

            public Unit AreaHectares { get { return areaHectares; } }
            public Unit AreaAcres { get { return areaAcres; } }
            public Unit AreaSquareMetres { get { return areaSquareMetres; } }
            public Unit LengthMetres { get { return lengthMetres; } }
            public Unit LengthFeet { get { return lengthFeet; } }
            public Unit LengthInches { get { return lengthInches; } }
            public Unit LengthMillimetres { get { return lengthMillimetres; } }
            public Unit DegreesCelsius { get { return degreesCelsius; } }
            public Unit DegreesFahrenheit { get { return degreesFahrenheit; } }
            public Unit FlowLPS { get { return flowLPS; } }
            public Unit FlowLPM { get { return flowLPM; } }
            public Unit FlowM3S { get { return flowM3S; } }
            public Unit FlowGPM { get { return flowGPM; } }
            public Unit PressureKPa { get { return pressureKPa; } }
            public Unit PressureBar { get { return pressureBar; } }
            public Unit PressurePSI { get { return pressurePSI; } }
            public Unit SpeedMPS { get { return speedMPS; } }
            public Unit SpeedFPM { get { return speedFPM; } }
            public Unit SpeedKPH { get { return speedKPH; } }
            public Unit SpeedMPH { get { return speedMPH; } }

            /// <summary>
            /// A value in unit 'from' expressed in unit 'to' (both of the same quantity).
            /// </summary>
            public static double Convert(Unit from, Unit to, double value)
            {
                return to.FromBase(from.ToBase(value));
            }

            /// <summary>
            /// A system value in the user's unit, rounded to the given decimals and followed by
            /// the unit's symbol, e.g. "12.50 m".
            /// </summary>
            public string getUserValueString(UnitType type, double systemValue, int decimals)
            {
                Unit user = GetUserUnit(type);
                double v = Convert(GetSystemUnit(type), user, systemValue);
                return v.ToString("F" + decimals) + " " + user.Symbol;
            }

            /// <summary>
            /// A value entered in the user's unit, in the system unit of the type.
            /// </summary>
            public double getSystemValue(UnitType type, double userValue)
            {
                return Convert(GetUserUnit(type), GetSystemUnit(type), userValue);
            }

            private static Unit GetSystemUnit(UnitType type)
            {
                switch (type)
                {
                    case UnitType.Distance:
                        return lengthMetres;
                    case UnitType.Discharge:
                        return flowLPM;
                    default:
                        return lengthMillimetres;
                }
            }

            private Unit GetUserUnit(UnitType type)
            {
                switch (type)
                {
                    case UnitType.Distance:
                        return LengthUserUnit;
                    case UnitType.Discharge:
                        return FlowUserUnit;
                    default:
                        return LengthSmallUserUnit;
                }
            }

            /// <summary>
            /// Writes the user's choices as a "units" element under parent.
            /// </summary>
            public void AppendData(XmlDocument doc, XmlElement parent)
            {
                XmlElement ourElement = doc.CreateElement("units");
                AppendUnit(doc, ourElement, "area", AreaUserUnit);
                AppendUnit(doc, ourElement, "length", LengthUserUnit);
                AppendUnit(doc, ourElement, "lengthSmall", LengthSmallUserUnit);
                AppendUnit(doc, ourElement, "temperature", TemperatureUserUnit);
                AppendUnit(doc, ourElement, "flow", FlowUserUnit);
                AppendUnit(doc, ourElement, "pressure", PressureUserUnit);
                AppendUnit(doc, ourElement, "speed", SpeedUserUnit);
                parent.AppendChild(ourElement);
            }

            /// <summary>
            /// Reads the choices written by AppendData from the "units" element; a missing or
            /// unknown entry leaves that choice unchanged.
            /// </summary>
            public void LoadFromXML(XmlNode node)
            {
                AreaUserUnit = LoadUnit(node, "area", AreaUserUnit);
                LengthUserUnit = LoadUnit(node, "length", LengthUserUnit);
                LengthSmallUserUnit = LoadUnit(node, "lengthSmall", LengthSmallUserUnit);
                TemperatureUserUnit = LoadUnit(node, "temperature", TemperatureUserUnit);
                FlowUserUnit = LoadUnit(node, "flow", FlowUserUnit);
                PressureUserUnit = LoadUnit(node, "pressure", PressureUserUnit);
                SpeedUserUnit = LoadUnit(node, "speed", SpeedUserUnit);
            }

            private static void AppendUnit(XmlDocument doc, XmlElement parent, string name, Unit unit)
            {
                XmlElement child = doc.CreateElement(name);
                child.InnerText = unit.Name;
                parent.AppendChild(child);
            }

            private static Unit LoadUnit(XmlNode node, string name, Unit current)
            {
                XmlNode child = node.SelectSingleNode(name);
                if (child != null)
                {
                    foreach (Unit u in allUnits)
                    {
                        if (u.Name == child.InnerText) return u;
                    }
                }
                return current;
            }
        }
    }
}
