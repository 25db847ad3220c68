using System;

namespace Triangulator.Geometry
{
    /// <summary>Class used to represent an edge</summary>
    public class Edge : IEquatable<Edge>
    {
        /// <summary>First point index</summary>
        public int p1;
        /// <summary>Second point index</summary>
        public int p2;

        /// <summary>
        /// Constructor for an edge given the indices of two points from the point set
        /// </summary>
        /// <param name="point1">Index of first point from point set</param>
        /// <param name="point2">Index of second point from point set</param>
        public Edge(int point1, int point2)
        {
            // Indices refer to the point list passed to Triangulate, which during the run includes
            // the three super-triangle corners.
            p1 = point1;
            p2 = point2;
        }

        /// <summary>
        /// Default (null) constructor
        /// </summary>
        public Edge() : this(0, 0) { }

        #region IEquatable<Edge> Members

        /// <summary>
        /// Method to test edge equality
        /// </summary>
        /// <remarks>
        /// Because we are not using directed edges, edge (p1, p2) matches (p2, p1)
        /// </remarks>
        /// <returns>
        /// True if the edges have the same points, both ways
        /// </returns>
        public bool Equals(Edge other)
        {
            // Edges are undirected, so (3,7) equals (7,3). Only this typed overload compares
            // indices; Equals(object) and GetHashCode are inherited unchanged. A null argument
            // throws NullReferenceException.
            return p1 == other.p2 && p2 == other.p1 || p1 == other.p1 && p2 == other.p2;
        }

        #endregion
    }

    /// <summary>Class used to represent a two-dimensional point</summary>
    public class Point
    {
        /// <summary>X-ordinate</summary>
        protected double _X;
        /// <summary>
        /// The X-ordinate
        /// </summary>
        public double X { get { return _X; } set { _X = value; } }
        /// <summary>Y-ordinate</summary>
        protected double _Y;
        /// <summary>
        /// The Y-ordinate
        /// </summary>
        public double Y { get { return _Y; } set { _Y = value; } }
        /// <summary>
        /// Constructor to create a point given an X- and Y-ordinate
        /// </summary>
        /// <param name="x">X-ordinate</param>
        /// <param name="y">Y-ordinate</param>
        public Point(double x, double y)
        {
            // Coordinates stay mutable after construction. Changing one moves the point for every
            // triangle that indexes it.
            _X = x;
            _Y = y;
        }

        /// <summary>
        /// Testing of 2D equality of points
        /// </summary>
        /// <remarks>
        /// This test is based on X- and Y-ordinates only
        /// </remarks>
        /// <returns>
        /// True if the X- and Y-ordinates are equal
        /// </returns>
        public bool Equals2D(Point other)
        {
            // Exact comparison with no tolerance, so 0.1+0.2 does not equal 0.3.
            return this.X == other.X && this.Y == other.Y;
        }
    }

    /// <summary>The type-safe atribute-wrapping class</summary>
    /// <typeparam name="T">Type of the attribute object</typeparam>
    public class Point<T> : Point
    {
        /// <summary>
        /// Triangulate never reads the attribute. Because a Point&lt;T&gt; is a Point, it can be
        /// passed in, and the attribute stays on the same object afterwards.
        /// </summary>
        private T _attr;
        /// <summary>Constructor to create a point given an X- and Y-ordinate and an attribute of type T</summary>
        /// <remarks>The type of the attribute is infered</remarks>
        /// <param name="x">X-ordinate</param>
        /// <param name="y">Y-ordinate</param>
        /// <param name="attribute">The attribute of the point</param>
        public Point(double x,double y,T attribute)
            : base(x,y)
        {
            _attr = attribute;
        }

        /// <summary>Constructor to create a point given an X- and Y-ordinate</summary>
        /// <param name="x">X-ordinate</param>
        /// <param name="y">Y-ordinate</param>
        public Point(double x, double y)
            : this(x,y,default(T))
        {
            
        }
        /// <summary>Property to setor get the attribute</summary>
        public T Attribute { get { return _attr; } set { _attr = value; } }
    }

    /// <summary>
    /// Structure to represent a triangle face using 0-based vertex indices
    /// </summary>
    /// <remarks>
    /// The class is implemented as a struct since they are more efficient for storing collections
    /// </remarks>
    public struct Triangle
    {
        /// <summary>First point index</summary>
        public int p1;
        /// <summary>Second point index</summary>
        public int p2;
        /// <summary>Third point index</summary>
        public int p3;

        /// <summary>
        /// Constructor to create a triangle given its vertex indices
        /// </summary>
        /// <param name="point1">First vertex index</param>
        /// <param name="point2">Second vertex index</param>
        /// <param name="point3">Third vertex index</param>
        public Triangle(int point1, int point2, int point3)
        {
            // Vertex order is not normalised, so the same face can appear with its indices in any
            // rotation or winding.
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }
    }
}
