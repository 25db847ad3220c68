using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace LorviRex
{
    /// <summary>
    /// The project file (.wml) is a zip holding the project's XML document as one entry. Its backup
    /// is a zip of earlier project files, one entry per saved version. SaveProgress and
    /// OpenProgress report the bytes done so far out of the total.
    /// </summary>
    public class ZipXML
    {
        public delegate void ProgressHandler(Int64 position, Int64 length);

        public event ProgressHandler SaveProgress;
        public event ProgressHandler OpenProgress;

        /// <summary>
        /// Name of the entry the project's XML is written to.
        /// </summary>
        public const string EntryName = "talvidex.xml";

        /// <summary>
        /// Writes doc as the entry EntryName of a new zip at archiveFileName, replacing any file
        /// there.
        /// </summary>
        public void SaveXmlToArchive(XmlDocument doc, string archiveFileName)
        {
            MemoryStream xml = new MemoryStream();
            doc.Save(xml);
            byte[] bytes = xml.ToArray();

            using (ZipOutputStream zip = new ZipOutputStream(File.Create(archiveFileName)))
            {
                zip.PutNextEntry(new ZipEntry(EntryName) { DateTime = DateTime.Now, Size = bytes.Length });
                // Written in blocks so the progress can follow the write.
                int block = 64 * 1024;
                for (int done = 0; done < bytes.Length; done += block)
                {
                    zip.Write(bytes, done, Math.Min(block, bytes.Length - done));
                    if (SaveProgress != null)
                        SaveProgress(Math.Min(done + block, bytes.Length), bytes.Length);
                }
                zip.CloseEntry();
            }
        }

        /// <summary>
        /// The XML of the entry entryName of the zip at archiveFileName; an empty document when the
        /// zip has no such entry.
        /// </summary>
        public XmlDocument LoadXmlFromArchive(string entryName, string archiveFileName)
        {
            using (FileStream fs = File.OpenRead(archiveFileName))
            {
                return LoadXmlFromStream(entryName, fs);
            }
        }

        /// <summary>
        /// As LoadXmlFromArchive, for a project zip kept as the entry internalArchiveFileName of the
        /// zip at outerArchiveFilePath (a backup).
        /// </summary>
        public XmlDocument LoadXmlFromArchivedArchive(string entryName, string internalArchiveFileName, string outerArchiveFilePath)
        {
            using (ZipFile outer = new ZipFile(outerArchiveFilePath))
            {
                ZipEntry inner = outer.GetEntry(internalArchiveFileName);
                if (inner == null)
                    return new XmlDocument();
                MemoryStream ms = new MemoryStream();
                using (Stream s = outer.GetInputStream(inner))
                {
                    s.CopyTo(ms);
                }
                ms.Position = 0;
                return LoadXmlFromStream(entryName, ms);
            }
        }

        private XmlDocument LoadXmlFromStream(string entryName, Stream zipStream)
        {
            XmlDocument doc = new XmlDocument();
            using (ZipFile zip = new ZipFile(zipStream))
            {
                zip.IsStreamOwner = false;
                ZipEntry entry = zip.GetEntry(entryName);
                if (entry == null)
                    return doc;
                MemoryStream xml = new MemoryStream();
                using (Stream s = zip.GetInputStream(entry))
                {
                    byte[] buffer = new byte[64 * 1024];
                    int n;
                    while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        xml.Write(buffer, 0, n);
                        if (OpenProgress != null)
                            OpenProgress(xml.Length, Math.Max(entry.Size, xml.Length));
                    }
                }
                xml.Position = 0;
                doc.Load(xml);
            }
            return doc;
        }

        /// <summary>
        /// Adds the file sourceFileName to the zip at archiveFileName (made when missing) as an
        /// entry named after the file and the time of the copy, e.g. "farm 2024-05-01 10-00-00.wml".
        /// Only the newest maxEntries entries are kept. A missing source adds nothing.
        /// </summary>
        public static void AddFileToArchive(string sourceFileName, string archiveFileName, int maxEntries)
        {
            if (!File.Exists(sourceFileName))
                return;
            string name = Path.GetFileNameWithoutExtension(sourceFileName) + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + Path.GetExtension(sourceFileName);

            using (ZipFile zip = File.Exists(archiveFileName) ? new ZipFile(archiveFileName) : ZipFile.Create(archiveFileName))
            {
                List<ZipEntry> old = zip.Cast<ZipEntry>().Where(en => en.IsFile).OrderBy(en => en.DateTime).ThenBy(en => en.Name).ToList();
                zip.BeginUpdate();
                zip.Add(new StaticDiskDataSource(sourceFileName), name);
                for (int i = 0; i < old.Count - (maxEntries - 1); i++)
                {
                    zip.Delete(old[i]);
                }
                zip.CommitUpdate();
            }
        }

        /// <summary>
        /// The names of the project files kept in the backup zip at archiveFileName, newest first.
        /// </summary>
        public static string[] GetArchiveEntries(string archiveFileName)
        {
            using (ZipFile zip = new ZipFile(archiveFileName))
            {
                return zip.Cast<ZipEntry>().Where(en => en.IsFile).OrderByDescending(en => en.DateTime).ThenByDescending(en => en.Name).Select(en => en.Name).ToArray();
            }
        }
    }
}
