using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Velrazo.Core.IO
{
    #region PxDirectory

    /// <summary>
    /// Utility class to work with directories
    /// </summary>
    public class PxDirectory
    {
        #region Public Methods

        /// <summary>
        /// Copy source directory with all sub directories and files to target directory
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void DeepCopy(DirectoryInfo source, DirectoryInfo target)
        {
            // Subdirectories are copied before the files of this level; the target must exist, and
            // CreateSubdirectory returns an existing folder without failing.
            foreach (DirectoryInfo dir in source.GetDirectories())
                DeepCopy(dir, target.CreateSubdirectory(dir.Name));
            // CopyTo without overwrite throws if a file of the same name already exists in the
            // target, which stops the copy partway.
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name));
        }

        /// <summary>
        /// Copy source directory with all sub directories and files to target directory excluding
        /// dirs and files that match with excludePattern.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="excludePattern">regEx pattern used to exclude subDirs and files</param>
        public static void DeepCopy(DirectoryInfo source, DirectoryInfo target, string excludePattern)
        {
            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                // The pattern is tested against the bare name only, so an excluded folder is
                // skipped with its whole subtree. Regex.Match finds a match anywhere in the name
                // unless the pattern is anchored.
                if (!Regex.Match(dir.Name, excludePattern).Success)
                    DeepCopy(dir, target.CreateSubdirectory(dir.Name), excludePattern);
            }
            foreach (FileInfo file in source.GetFiles())
            {
                // Files are filtered by the same pattern as folders, so one pattern can exclude
                // both kinds.
                if (!Regex.Match(file.Name, excludePattern).Success)
                    file.CopyTo(Path.Combine(target.FullName, file.Name));
            }
        }

        /// <summary>
        /// Return an array of files path found into all source directory and sub directories 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string[] DeepGetFiles(DirectoryInfo source)
        {
            List<string> list = new List<string>();
            // Files of this level come first, then each subfolder's files in depth order, so the
            // result is grouped by folder.
            string[] files = Directory.GetFiles(source.FullName);
            list.AddRange(files);
            foreach (string s in Directory.GetDirectories(source.FullName))
            {
                files = DeepGetFiles(new DirectoryInfo(s));
                list.AddRange(files);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Return an array of file paths matching with a searchPattern found into all source
        /// directory and sub directories. 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="searchPattern">pattern used to filter files</param>
        /// <returns></returns>
        public static string[] DeepGetFiles(DirectoryInfo source, string searchPattern)
        {
            List<string> list = new List<string>();
            // searchPattern is a file-system wildcard such as "*.txt", not a regular expression,
            // and is applied again in each subfolder.
            string[] files = Directory.GetFiles(source.FullName, searchPattern);
            list.AddRange(files);
            foreach (string s in Directory.GetDirectories(source.FullName))
            {
                files = DeepGetFiles(new DirectoryInfo(s), searchPattern);
                list.AddRange(files);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Delete the specified directory into all hierarchy
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool DeepDelete(String source)
        {
            // A missing folder counts as already deleted, so repeated calls succeed.
            if (!Directory.Exists(source))
                return true;

            foreach (String folder in Directory.GetDirectories(source))
            {
                // Children are removed before the parent because Directory.Delete without the
                // recursive flag fails on a non-empty folder; the first failure stops the walk and
                // leaves the rest in place.
                if (!DeepDelete(folder))
                    return false;
            }
            foreach (String file in Directory.GetFiles(source))
            {
                try
                {
                    System.IO.File.Delete(file);
                }
                catch
                {
                    // A locked or read-only file ends the delete here with false, and any
                    // exception detail is discarded.
                    return false;
                }
            }
            try
            {
                Directory.Delete(source);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion
    }
    #endregion
}
