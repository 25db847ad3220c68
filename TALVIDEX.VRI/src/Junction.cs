/*
 * Plain data holder for a junction's position, distance, bearing and type; span starts at -1.
 */
namespace TALVIDEX.VRI
{
    public class Junction
    {
        public TALVIDEX.Common.GIS.Objects.Point position;
        public double distance;
        public double bearing;
        public JunctionType type;
        public int span = -1;

        public Junction()
        {
        }
    }
}
