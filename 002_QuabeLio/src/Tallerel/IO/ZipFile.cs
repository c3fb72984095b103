using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tallerel.IO
{
    public class ZipFile
    {
        /// <summary>
        /// Zips the files in <paramref name="path"/> whose names match <paramref name="pattern"/> (a regular expression)
        /// into <paramref name="zipFileName"/> in that same folder; writes nothing when no file matches.
        /// </summary>
        public void ZipFiles(string zipFileName, string path, string pattern)
        {
            var files = new DirectoryInfo(path).GetFiles().Where(f => Regex.IsMatch(f.Name, pattern)).ToList();
            if (files.Count == 0) return;
            using (var archive = new ZipArchive(File.Create(Path.Combine(path, zipFileName)), ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    // Shared read: the log file may be open for writing.
                    using (var source = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var entry = archive.CreateEntry(file.Name).Open())
                        source.CopyTo(entry);
                }
            }
        }
    }
}
