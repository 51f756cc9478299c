/*
 * Adds a string Split extension taking a separator array that always removes empty entries.
 */
using System;

namespace VTBBuilder
{
    internal static class BuilderExtension
    {
        public static string[] Split(this string str, Char[] separators, Boolean removeEmpty)
        {
            return str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
