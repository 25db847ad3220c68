/*
 * Keeps a zipped JSON definition file in step with a StateMachine. A Definition is built from the
 * state machine and compared with the definition.json entry in the file. The file is written when
 * it is missing, unreadable or different, and the version number is raised when needed.
 * LoadDefinitionFile goes the other way and applies the stored definition to the state machine.
 * All three methods take the same static lock, so within one process a check, load or save never
 * overlaps another. CheckUpdateDefinitionFile calls SaveDefinitionFile while holding that lock,
 * which works because C# locks are re-entrant on the same thread.
 */
using System;
using System.Text;
using TALVIDEX.Common.GIS.Objects;
using System.Linq;
using System.IO;
using TALVIDEX.Common;
using TALVIDEX.Units;


namespace TALVIDEX.VRI
{
    public class DefinitionManager
    {
        private static object definitionWriteLock = new object();

        /// <summary>
        /// Returns true when it wrote, or tried to write, the file because it was absent or
        /// differed. Returns false when the file already matches, the directory is missing, or an
        /// exception was logged.
        /// </summary>
        public static bool CheckUpdateDefinitionFile(StateMachine stateMachine, string definitionPath)
        {
            try
            {
                lock (definitionWriteLock)
                {
                    Definition def = new Definition();
                    def.LoadFromStateMachine(stateMachine);

                    FileInfo fInfo = new FileInfo(definitionPath);
                    // A missing file is created only if its directory exists. The result of
                    // SaveDefinitionFile is not checked here, so true comes back even if that
                    // write fails.
                    if (!fInfo.Exists)
                    {
                        if (!fInfo.Directory.Exists)
                        {
                            return false;
                        }
                        SaveDefinitionFile(stateMachine, fInfo.FullName);
                        return true;
                    }

                    string defJson = "";

                    byte[] defZip = Utilities.GetZippedFileContents(definitionPath, "definition.json");

                    if (defZip != null && defZip.Length > 0)
                    {
                        // Encoding.ASCII turns any byte above 0x7F into '?', so the comparison
                        // sees non-ASCII text in the stored JSON as question marks.
                        defJson = System.Text.Encoding.ASCII.GetString(defZip);
                    }

                    Definition savedDef = new Definition();

                    if (!savedDef.LoadFromJSON(defJson) || !def.Equals(savedDef))
                    {
                        // Keeps the written version above the stored one: stored 4 and current 4
                        // both become 5, while current 6 against stored 4 stays 6. The number is
                        // also set on stateMachine.Irrigator, since SaveDefinitionFile builds its
                        // own Definition from the state machine and never sees def.
                        if (def.Version <= savedDef.Version)
                        {
                            savedDef.Version = savedDef.Version + 1;
                            def.Version = savedDef.Version;
                            stateMachine.Irrigator.DefinitionVersion = savedDef.Version;

                        }
                        SaveDefinitionFile(stateMachine, fInfo.FullName);

                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Error Updating definition: " + ex.Message, Common.LoggingTraceListener.LogLevel.Error);
                return false;
            }
        }


        /// <summary>
        /// On success the stored definition overwrites the state machine's values. On any failure
        /// false is returned; one while applying leaves the values written before it.
        /// </summary>
        public static bool LoadDefinitionFile(StateMachine stateMachine, string definitionPath)
        {
            try
            {
                lock (definitionWriteLock)
                {
                    FileInfo fInfo = new FileInfo(definitionPath);

                    if (!fInfo.Exists)
                    {
                        return false;
                    }

                    // No definition.json entry, or an empty one, returns false without changing
                    // the state machine, and so does JSON that LoadFromJSON rejects.
                    byte[] defZip = Utilities.GetZippedFileContents(definitionPath, "definition.json");

                    if (defZip != null && defZip.Length > 0)
                    {
                        string defJson = System.Text.Encoding.ASCII.GetString(defZip);

                        Definition def = new Definition();
                        if (def.LoadFromJSON(defJson))
                        {
                            def.WriteToStateMachine(stateMachine);
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Exception Loading Definition from: " + definitionPath + ". " + ex.Message, Common.LoggingTraceListener.LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Serializes the state machine's current definition as definition.json inside a zip and
        /// passes the bytes to Utilities.WriteSafelyToFile. False comes back when the directory is
        /// missing, the write reports failure, or an exception is logged.
        /// </summary>
        public static bool SaveDefinitionFile(StateMachine stateMachine, string definitionPath)
        {
            try
            {
                lock (definitionWriteLock)
                {
                    FileInfo fInfo = new FileInfo(definitionPath);

                    if (!fInfo.Directory.Exists)
                    {
                        return false;
                    }

                    Definition def = new Definition();

                    def.LoadFromStateMachine(stateMachine);

                    byte[] bytes = Utilities.GetBytesForZippedFile("definition.json", def.ToJSON());
                    bytes[0] = (byte)'S';

                    if (Utilities.WriteSafelyToFile(definitionPath, bytes, true))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Exception Saving Definition to: " + definitionPath + ". " + ex.Message, Common.LoggingTraceListener.LogLevel.Error);
            }

            return false;
        }
    }
}
