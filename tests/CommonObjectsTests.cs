/*
 * Round-trips the GIS object model through its two stored forms. The first test fills a
 * FeatureCollection from GeoJSON and asks which feature is on top at given eastings and northings.
 * It then computes one feature's bounds, writes the collection with camel-case settings and reads
 * it back to compare by value. The second test writes a Point to XML under a comma-decimal culture
 * and reads it under the invariant culture, then checks how points and vectors are matched in
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;
using Xunit;

namespace Tests
{
    public class CommonObjectsTests
    {
        // Two overlapping squares; the second (on top) has a hole and is an Exclude area.
        private const string PlanJson =
            "{\"type\":\"FeatureCollection\",\"features\":[" +
            "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}," +
            "\"properties\":{\"type\":\"Allow\",\"name\":\"base\",\"application_depth\":12.5,\"application_percent\":80}}," +
            "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[5,5],[15,5],[15,15],[5,15],[5,5]],[[7,7],[9,7],[9,9],[7,9],[7,7]]]}," +
            "\"properties\":{\"type\":\"Exclude\",\"name\":\"pond\",\"application_depth\":0,\"application_percent\":0}}]}";

        [Fact]
        public void GeoJsonFeatureCollectionReadsFindsTopFeatureAndWritesBack()
        {
            FeatureCollection fc = new FeatureCollection();
            // PopulateObject fills the existing instance rather than constructing a new one, and
            // NullValueHandling.Ignore skips any nulls in the JSON, so the collection's own
            // defaults stay in place.
            JsonConvert.PopulateObject(PlanJson, fc, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            Assert.Equal(2, fc.features.Count);
            Assert.Equal(GeometryType.Polygon, fc.features[1].geometry.type);
            // The second feature has an outer ring and a hole, so the first dimension of the
            // rectangular coordinates array, the rings, is 2; both rings hold five positions,
            // which a rectangular array requires.
            Assert.Equal(2, fc.features[1].geometry.coordinates.GetLength(0));
            Assert.Equal(PolygonApplicationType.Exclude, fc.features[1].properties.type);
            Assert.Equal(12.5, fc.features[0].properties.application_depth);

            // Overlap: the later feature is on top; its hole shows the one below; outside: none.
            Assert.Equal(1, fc.GetTopFeature(6, 6));
            // (8, 8) lies inside the hole, which spans 7 to 9, of feature 1, so the hit falls
            // through to feature 0, whose square covers 0 to 10.
            Assert.Equal(0, fc.GetTopFeature(8, 8));
            Assert.Equal("base", fc.GetTopFeatureProperties(2, 2).name);
            // (12, 12) is only inside feature 1, while (20, 2) is outside both squares, which
            // gives -1 and null properties.
            Assert.Equal(1, fc.GetTopFeature(12, 12));
            Assert.Equal(-1, fc.GetTopFeature(20, 2));
            Assert.Null(fc.GetTopFeatureProperties(20, 2));

            fc.features[1].UpdateBounds();
            Assert.Equal(5, fc.features[1].bounds.minX);
            Assert.Equal(15, fc.features[1].bounds.maxY);
            // The centre easting is the midpoint of minX 5 and maxX 15, so 10.
            Assert.Equal(10, fc.features[1].bounds.centre.Easting);

            // Written as the plan writer does; GeoJSON names survive, bounds are not written.
            string json = JsonConvert.SerializeObject(fc, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Include
            });
            // Parsing into a JObject lets the test check names and values directly, whatever the
            // formatting.
            JObject o = JObject.Parse(json);
            Assert.Equal("FeatureCollection", (string)o["type"]);
            JToken f1 = o["features"][1];
            Assert.Equal("Feature", (string)f1["type"]);
            Assert.Equal("Polygon", (string)f1["geometry"]["type"]);
            Assert.Equal("Exclude", (string)f1["properties"]["type"]);
            Assert.Equal(80.0, (double)o["features"][0]["properties"]["application_percent"]);
            // [1][2][0] is the easting of the hole ring's third position, (9, 7), so 9.
            Assert.Equal(9.0, (double)f1["geometry"]["coordinates"][1][2][0]);
            Assert.Null(f1["bounds"]);
            Assert.Null(o["bounds"]);

            FeatureCollection back = new FeatureCollection();
            // Default settings are enough to read the camel-case output back.
            JsonConvert.PopulateObject(json, back);
            // Equals compares by value, and equal collections must also hash alike.
            Assert.True(fc.Equals(back));
            Assert.Equal(fc.GetHashCode(), back.GetHashCode());
            // Changing one hole coordinate in the copy from 9 to 9.5 must break equality, so the
            // comparison reaches down into the coordinate array.
            back.features[1].geometry.coordinates[1, 2, 0] = 9.5;
            Assert.False(fc.Equals(back));
        }

        [Fact]
        public void PointXmlRoundTripIsExactUnderAnyCulture()
        {
            // Values with many significant digits expose any precision lost in their text form.
            Point p = new Point(1754321.123456789, 5912345.987654321)
            {
                Latitude = -43.123456789012,
                Longitude = 172.987654321098,
                Altitude = 12.25,
                name = "pivot"
            };

            XmlDocument doc = new XmlDocument();
            XmlElement el = doc.CreateElement("pivotPosition");
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so a culture-dependent writer would produce
                // text that the invariant-culture reader below would misread.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                p.AppendToXmlDoc(doc, el);
                doc.AppendChild(el);
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Point q = new Point();
                q.LoadFromXML(doc.SelectSingleNode("pivotPosition"));

                Assert.Equal(p.Easting, q.Easting);
                Assert.Equal(p.Northing, q.Northing);
                Assert.Equal(p.Latitude, q.Latitude);
                Assert.Equal(p.Longitude, q.Longitude);
                Assert.Equal(p.Altitude, q.Altitude);
                Assert.Equal("pivot", q.Name);
            }
            finally
            {
                // Restoring the culture keeps the change from leaking into other tests on this
                // thread.
                Thread.CurrentThread.CurrentCulture = saved;
            }

            // Points are found by identity (editor lists), vectors by value (triangulator de-duplication).
            ArrayList pts = new ArrayList { p };
            // The default comparer calls Point's Equals, and a shallow copy with equal values is
            // not found, so Point matches by reference.
            Assert.DoesNotContain(p.ShallowCopy(), pts.ToArray());
            List<Vector2D> vs = new List<Vector2D> { new Vector2D(1, 2), new Vector2D(3, 4) };
            // IndexOf uses Vector2D's Equals, so a fresh (3, 4) matches the element at index 1.
            Assert.Equal(1, vs.IndexOf(new Vector2D(3, 4)));
        }
    }
}
