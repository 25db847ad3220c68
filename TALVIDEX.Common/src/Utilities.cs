using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace TALVIDEX.Common
{
    /// <summary>
    /// Shared helpers: enum listing, angle and number handling, safe file writes and the zip files
    /// the programs write. The writers overwrite the first byte of their zips ('S' definitions,
    /// 'Q' saved .vri plans, 'R' packaged plans), so the readers here put the 'P' back first.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// All values of an enum type, for a foreach over the names.
        /// </summary>
        public static Array GetEnumValues(Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        /// <summary>
        /// Brings an angle in radians into the range 0 to 2 pi. For example, -pi/2 becomes 3 pi/2.
        /// </summary>
        public static double NormalizeAngle(double angle)
        {
            double fullCircle = 2 * Math.PI;
            angle = angle % fullCircle;
            if (angle < 0)
            {
                angle += fullCircle;
            }
            if (angle >= fullCircle)
            {
                angle = 0;
            }
            return angle;
        }

        /// <summary>
        /// Reads a number typed by the user. The user's own culture is tried first, then a comma or
        /// a point as the decimal mark, so "1,5" and "1.5" both give 1.5.
        /// </summary>
        public static bool GetDoubleFromString(string s, out double value)
        {
            if (s == null)
            {
                value = 0;
                return false;
            }
            s = s.Trim();
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return true;
            }
            return double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The bytes of one entry of a zip file, or null when the zip has no such entry.
        /// </summary>
        public static byte[] GetZippedFileContents(string zipPath, string entryName)
        {
            using (ZipFile zip = new ZipFile(OpenZipBytes(zipPath)))
            {
                ZipEntry entry = zip.GetEntry(entryName);
                if (entry == null)
                {
                    return null;
                }
                using (Stream s = zip.GetInputStream(entry))
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// A whole zip file, in memory, holding one entry with the given text (UTF-8).
        /// </summary>
        public static byte[] GetBytesForZippedFile(string entryName, string contents)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipOutputStream zos = new ZipOutputStream(ms))
                {
                    zos.IsStreamOwner = false;
                    byte[] data = Encoding.UTF8.GetBytes(contents);
                    ZipEntry entry = new ZipEntry(entryName);
                    entry.DateTime = DateTime.Now;
                    entry.Size = data.Length;
                    zos.PutNextEntry(entry);
                    zos.Write(data, 0, data.Length);
                    zos.CloseEntry();
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes to "path.tmp" first and only then puts it in place, so a failed write never
        /// leaves a half-written file. With keepBackup the previous file is kept as "path.o" (the
        /// controller falls back to definition.vridef.o). Returns false when the write failed.
        /// </summary>
        public static bool WriteSafelyToFile(string path, byte[] data, bool keepBackup)
        {
            string tempPath = path + ".tmp";
            string backupPath = path + ".o";
            try
            {
                using (FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Flush(true);
                }
                if (File.Exists(path))
                {
                    if (keepBackup)
                    {
                        if (File.Exists(backupPath))
                        {
                            File.Delete(backupPath);
                        }
                        File.Move(path, backupPath);
                    }
                    else
                    {
                        File.Delete(path);
                    }
                }
                File.Move(tempPath, path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Zips the files of a directory into memory, entry names relative to the directory. Files
        /// whose name is in excludeNames (marker files such as "sync" or "deleted") are left out;
        /// sub-directories are included only with recurse.
        /// </summary>
        public static MemoryStream ZipDirectoryToStream(DirectoryInfo dir, string password, string[] excludeNames, bool recurse)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zos = new ZipOutputStream(ms))
            {
                zos.IsStreamOwner = false;
                if (!String.IsNullOrEmpty(password))
                {
                    zos.Password = password;
                }
                AddDirectoryToZip(zos, dir, "", excludeNames, recurse);
            }
            ms.Position = 0;
            return ms;
        }

        private static void AddDirectoryToZip(ZipOutputStream zos, DirectoryInfo dir, string prefix, string[] excludeNames, bool recurse)
        {
            foreach (FileInfo file in dir.GetFiles())
            {
                if (excludeNames != null && excludeNames.Contains(file.Name))
                {
                    continue;
                }
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(prefix + file.Name));
                entry.DateTime = file.LastWriteTime;
                entry.Size = file.Length;
                zos.PutNextEntry(entry);
                using (FileStream fs = file.OpenRead())
                {
                    fs.CopyTo(zos);
                }
                zos.CloseEntry();
            }
            if (recurse)
            {
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    AddDirectoryToZip(zos, sub, prefix + sub.Name + "/", excludeNames, recurse);
                }
            }
        }

        /// <summary>
        /// Zips a directory and everything under it into zipFile. Returns false when it failed.
        /// </summary>
        public static bool ZipDirectory(string sourceDir, string zipFile, string password)
        {
            try
            {
                FastZip fz = new FastZip();
                if (!String.IsNullOrEmpty(password))
                {
                    fz.Password = password;
                }
                fz.CreateZip(zipFile, sourceDir, true, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unpacks a zip (also one whose first byte was overwritten, such as a saved .vri plan) into
        /// outputDir, which is created if needed.
        /// </summary>
        public static void ExtractZipFile(string zipFile, string outputDir, string password)
        {
            FastZip fz = new FastZip();
            if (!String.IsNullOrEmpty(password))
            {
                fz.Password = password;
            }
            fz.ExtractZip(OpenZipBytes(zipFile), outputDir, FastZip.Overwrite.Always, null, null, null, true, true);
        }

        /// <summary>
        /// Copies every file under sourceDir into targetDir, keeping the folder layout.
        /// </summary>
        public static void CopyAllFiles(string sourceDir, string targetDir, bool overwrite)
        {
            DirectoryInfo source = new DirectoryInfo(sourceDir);
            Directory.CreateDirectory(targetDir);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(targetDir, file.Name), overwrite);
            }
            foreach (DirectoryInfo sub in source.GetDirectories())
            {
                CopyAllFiles(sub.FullName, Path.Combine(targetDir, sub.Name), overwrite);
            }
        }

        /// <summary>
        /// The zip file's bytes with the zip signature's 'P' put back in the first byte.
        /// </summary>
        private static MemoryStream OpenZipBytes(string zipPath)
        {
            byte[] bytes = File.ReadAllBytes(zipPath);
            if (bytes.Length > 0)
            {
                bytes[0] = (byte)'P';
            }
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// Copies a file straight through to the disk, for files that must survive a power cut.
        /// </summary>
        public static class UnbufferedFileCopy
        {
            public static void CopyFileUnbuffered(string source, string destination)
            {
                using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                {
                    input.CopyTo(output);
                    output.Flush(true);
                }
            }
        }
    }
}
