using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace Velrazo.Data.Compression
{
    /// <summary>
    /// 压缩文件实用类(需依赖于SharpZipLib类库)
    /// </summary>
    public class PxZipArchive
    {
        /// <summary>
        /// 创建zip压缩包
        /// </summary>
        /// <param name="sourceDir">要压缩的文件路径</param>
        /// <param name="destFile">压缩文件的保存路径</param>
        /// <param name="searchPattern">要压缩文件的搜索模式,如"*.*", 也可以指定多个搜索模式，如"*.jpg|*.gif|*.png" </param>
        public static void CreateArchive(string sourceDir, string destFile, string searchPattern)
        {
            // Patterns are joined with '|'. For example, "*.jpg|*.png" makes two searches.
            // Overlapping patterns add the same file twice.
            string[] searchPatternArray = searchPattern.Split('|');
            List<string> files = new List<string>();
            foreach (string pattern in searchPatternArray)
            {
                // Only the top folder is searched; subfolders are not included.
                files.AddRange(Directory.GetFiles(sourceDir, pattern));
            }

            CreateArchive(destFile, files);

        }

        /// <summary>
        /// 创建Zip压缩包
        /// </summary>
        /// <param name="destFile">压缩文件的保存路径</param>
        /// <param name="files">要压缩的文件的集合</param>
        public static void CreateArchive(string destFile, IEnumerable<string> files)
        {
            try
            {
                using (ZipOutputStream zipOutput = new ZipOutputStream(File.Create(destFile)))
                {
                    zipOutput.SetLevel(9); //压缩级别(0-9之间,9压缩率最高)
                    byte[] buffer = new byte[4096];
                    foreach (string file in files)
                    {
                        // Entries take the bare file name, so two files with the same name in
                        // different folders produce duplicate entries.
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        // Entries carry the time of archiving, not the file's own timestamp.
                        entry.DateTime = DateTime.Now;
                        zipOutput.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // The last Read returns 0, so one zero-length Write happens before the
                            // loop ends.
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                zipOutput.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    zipOutput.Finish();
                    zipOutput.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file, is written to the console and then passed
                // on to the caller. A partly written archive may be left at destFile.
                Console.WriteLine("Exception during processing {0}", ex);
                throw;
            }
        }
    }
}
