/*
 * Checks two things. First, the localiser attributes turn resource keys into the display name,
 * category and description that TypeDescriptor reports for a property, whether or not the class
 * derives from GlobalisedObject. Second, the unit converter converts between units, formats values
 * in the chosen user units, and keeps those choices through an XML save and load.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Units;
using Xunit;

namespace Tests
{
    public class LocaliserUnitsTests
    {
        /// <summary>
        /// East carries all three localiser attributes and Plain carries none, so the test can
        /// contrast a localised property with an untouched one.
        /// </summary>
        public class GridObject : GlobalisedObject
        {
            [GlobalCategory("GCA_Position"), GlobalProperty("Point_GPA_Easting"), GlobalDescription("Point_GDA_Easting")]
            public double East { get; set; }

            public int Plain { get; set; }
        }

        // Not a GlobalisedObject, like TALVIDEX.VRI's Irrigator: the attributes alone localise it.
        public class PlainObject
        {
            /// <summary>
            /// Each attribute looks up its own key, with no link to the property's name: the
            /// GlobalProperty key yields the display name "Polygon Layer", and the description key
            /// yields "Hostname".
            /// </summary>
            [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Hostname"), GlobalProperty("frmMain_PolygonLayer")]
            public string Hostname { get; set; }
        }

        [Fact]
        public void PropertyGridTextsComeFromTheResources()
        {
            GridObject o = new GridObject();
            // The BrowsableAttribute.Yes filter is the one a property grid applies. Both
            // properties pass it because neither is marked non-browsable.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(o, new Attribute[] { BrowsableAttribute.Yes });
            PropertyDescriptor east = props["East"];
            Assert.Equal("Easting", east.DisplayName);
            Assert.Equal("Position", east.Category);
            Assert.Equal("Easting", east.Description);
            // The localised descriptor still reads and writes the real property underneath.
            east.SetValue(o, 12.5);
            Assert.Equal(12.5, o.East);
            Assert.Equal("Plain", props["Plain"].DisplayName);
            // A property with no category attribute falls into the framework's default category.
            Assert.Equal(CategoryAttribute.Default.Category, props["Plain"].Category);

            PropertyDescriptor host = TypeDescriptor.GetProperties(new PlainObject())["Hostname"];
            Assert.Equal("Polygon Layer", host.DisplayName);
            Assert.Equal("General", host.Category);
            Assert.Equal("Hostname", host.Description);
        }

        [Fact]
        public void UnitsConvertAndShowUserValues()
        {
            UnitConverter.Units u = UnitConverter.Units.Instance;
            // Convert takes the source unit first, then the target unit: 100 ft gives 30.48 m.
            Assert.Equal(30.48, UnitConverter.Units.Convert(u.LengthFeet, u.LengthMetres, 100), 9);
            Assert.Equal(2.471053815, UnitConverter.Units.Convert(u.AreaHectares, u.AreaAcres, 1), 9);
            // 100 °C gives 212 °F. This shows the conversion applies an offset as well as a
            // factor.
            Assert.Equal(212, UnitConverter.Units.Convert(u.DegreesCelsius, u.DegreesFahrenheit, 100), 9);
            Assert.Equal(37.854117840, UnitConverter.Units.Convert(u.FlowGPM, u.FlowLPM, 10), 9);
            // Converting 100 bar to kPa and back must return 100.
            Assert.Equal(100, UnitConverter.Units.Convert(u.PressureKPa, u.PressureBar, UnitConverter.Units.Convert(u.PressureBar, u.PressureKPa, 100)), 9);

            UnitConverter.Units units = new UnitConverter.Units();
            // ToString("F2") builds the expected number with the current culture's decimal
            // separator, so the test holds in any locale.
            Assert.Equal((2.5).ToString("F2") + " m", units.getUserValueString(UnitConverter.UnitType.Distance, 2.5, 2));
            units.LengthUserUnit = units.LengthFeet;
            units.LengthSmallUserUnit = units.LengthInches;
            // 3.048 m shown in feet at one decimal is "10.0 ft".
            Assert.Equal((10.0).ToString("F1") + " ft", units.getUserValueString(UnitConverter.UnitType.Distance, 3.048, 1));
            // getSystemValue converts the other way: 10 user feet gives 3.048 m.
            Assert.Equal(3.048, units.getSystemValue(UnitConverter.UnitType.Distance, 10), 9);
            // UserSmall uses LengthSmallUserUnit, so 1 in comes back as 25.4 system units.
            Assert.Equal(25.4, units.getSystemValue(UnitConverter.UnitType.UserSmall, 1), 9);
            // DEPTH is also shown in the small user unit: 25.4 gives "1.00 in".
            Assert.Equal((1.0).ToString("F2") + " in", units.getUserValueString(UnitConverter.UnitType.DEPTH, 25.4, 2));

            // The choices survive the StateMachine's save and load.
            XmlDocument doc = new XmlDocument();
            XmlElement state = doc.CreateElement("stateData");
            doc.AppendChild(state);
            // AppendData writes a "units" element under the given parent, which is the path that
            // LoadFromXML is given below.
            units.AppendData(doc, state);
            UnitConverter.Units loaded = new UnitConverter.Units();
            loaded.LoadFromXML(doc.SelectSingleNode("stateData/units"));
            // Assert.Same shows that loading resolves to the very unit objects another Units
            // holds, not to equal copies.
            Assert.Same(units.LengthFeet, loaded.LengthUserUnit);
            Assert.Same(units.LengthInches, loaded.LengthSmallUserUnit);
            // The area unit was never changed, so its default, hectares, comes back.
            Assert.Same(units.AreaHectares, loaded.AreaUserUnit);
        }
    }
}
