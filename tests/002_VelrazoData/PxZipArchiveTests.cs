/*
 * Checks both PxZipArchive.CreateArchive overloads, one taking a folder and '|'-separated file
 * patterns and one taking a list of files, and that a listed file that does not exist throws.
 * Archives are read back with SharpZipLib's ZipFile through Entries, which turns each entry into
 * "name=content".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velrazo.Data.Compression;
using Xunit;

namespace VTB2.Tests.VelrazoData
{
    public class PxZipArchiveTests
    {
        [Fact]
        public void ArchivesFilesByPatternAndByList()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(dir, "b.cfg"), "beta");
            File.WriteAllText(Path.Combine(dir, "c.log"), "gamma");
            string byPattern = Path.Combine(dir, "p.zip"), byList = Path.Combine(dir, "l.zip");

            // c.log matches neither pattern, so only a.txt and b.cfg are archived; entry order is
            // not checked, hence the OrderBy.
            PxZipArchive.CreateArchive(dir, byPattern, "*.txt|*.cfg");
            // The expected entry is named c.log, the bare file name rather than its full path.
            PxZipArchive.CreateArchive(byList, new[] { Path.Combine(dir, "c.log") });

            Assert.Equal(new[] { "a.txt=alpha", "b.cfg=beta" }, Entries(byPattern).OrderBy(e => e));
            Assert.Equal(new[] { "c.log=gamma" }, Entries(byList));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MissingFileFailsTheArchive()
        {
            string zip = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // zip + ".txt" names a file that was never written; File.Delete then removes any
            // archive left at zip and does not throw if none exists.
            Assert.Throws<FileNotFoundException>(() => PxZipArchive.CreateArchive(zip, new[] { zip + ".txt" }));
            File.Delete(zip);
        }

        static List<string> Entries(string zip)
        {
            List<string> list = new List<string>();
            using (ZipFile file = new ZipFile(zip))
            {
                foreach (ZipEntry entry in file)
                {
                    // Each entry is read whole as text while the ZipFile is still open.
                    using (StreamReader r = new StreamReader(file.GetInputStream(entry))) { list.Add(entry.Name + "=" + r.ReadToEnd()); }
                }
            }
            return list;
        }
    }
}
