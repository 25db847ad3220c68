/*
 * Holds a server's domain, protocol and two port numbers, which the constructor fills with
 * defaults, and compares instances by value on all four fields. GetHashCode adds the four field
 * hash codes, so instances that Equals calls equal get the same hash.
 */
using System;

namespace TALVIDEX.VRI
{
    public class JsonServer
    {
        public string domain { get; set; }
        public string vri_protocol { get; set; }
        public Int32 vri_port { get; set; }
        public Int32 rtu_port { get; set; }


        public JsonServer()
        {
            domain = "app.irrigation-cloud.example";
            vri_protocol = "https://";
            // Int32.Parse throws if the default constant is not a valid integer.
            vri_port = Int32.Parse(Constants.VRIPORT_DEFAULT);
            rtu_port = Constants.RTUSOCKETPORT_DEFAULT;
        }    

        public override int GetHashCode()
        {
            return domain.GetHashCode() + vri_protocol.GetHashCode() + vri_port.GetHashCode() + rtu_port.GetHashCode() ;
        }

        public override bool Equals(object obj)
        {
            // An object of any other type, or null, becomes null through as and so compares
            // unequal.
            return this.Equals(obj as JsonServer);
        }

        public bool Equals(JsonServer c)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(c, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, c))
            {
                return true;
            }

            if (this.domain != c.domain)
            {
                return false;
            }
            if (this.vri_protocol != c.vri_protocol)
            {
                return false;
            }
            if (this.vri_port != c.vri_port)
            {
                return false;
            }
            if (this.rtu_port != c.rtu_port)
            {
                return false;
            }

            return true;
        }
    }
}
