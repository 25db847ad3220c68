/*
 * Holds one remote command: a command name string plus an ordered list of name/value parameters.
 * CommandTypes gives the recognised command names as string constants, and GetParameter looks a
 * parameter up by name.
 */
using System.Collections.Generic;

namespace TALVIDEX.VRI
{
    public class RemoteCommand
    {
        public class Parameter
        {
            public string name;
            public string value;

            public Parameter(string n, string v)
            {
                name = n;
                value = v;
            }
        }

        /// <summary>
        /// Each value equals its constant's name, so a received command string can be compared
        /// directly against these.
        /// </summary>
        public static class CommandTypes
        {
            public const string UPDATE_SOFTWARE = "UPDATE_SOFTWARE";
            public const string FORCE_STATIC_UPDATE = "FORCE_STATIC_UPDATE";
            public const string SWITCH_PLAN = "SWITCH_PLAN";
            public const string SYNC_PLANS = "SYNC_PLANS";
            public const string CLEAR_SYNC_FLAGS = "CLEAR_SYNC_FLAGS";
            public const string DELETE_PLAN = "DELETE_PLAN";
            public const string LOG_LEVEL = "LOG_LEVEL";
            public const string SOFT_RESET = "SOFT_RESET";
            public const string HARD_RESET = "HARD_RESET";
            public const string SWITCH_PLAN_REVERSE = "SWITCH_PLAN_REVERSE";
            public const string CLEAR_REPORT_CACHE = "CLEAR_REPORT_CACHE";
            public const string REPORT_LEVEL = "REPORT_LEVEL";
            public const string ENABLE_SEPARATE_PLANS = "ENABLE_SEPARATE_PLANS";
            public const string UPLOAD_LOG_FILE = "UPLOAD_LOG_FILE";
        }

        /// <summary>
        /// Scans the whole list without stopping early, so when names repeat, the last match wins.
        /// It returns null when nothing matches or the list is empty.
        /// </summary>
        public Parameter GetParameter(string parameterName)
        {
            Parameter retval = null;
            foreach (Parameter p in parameters)
            {
                if (p.name == parameterName)
                    retval = p;
            }

            return retval;
        }

        public string command = "";
        /// <summary>
        /// Starts as an empty list so GetParameter can iterate a fresh instance. If the field is
        /// set to null, the foreach in GetParameter throws.
        /// </summary>
        public List<Parameter> parameters = new List<Parameter>();
    }
}
