/*
 * Adds a three-argument Split overload that splits on the given separators and drops empty
 * entries.
 */
using System;

namespace EvvaTo.Utility
{
	static class BuilderExtension
	{
		public static string[] Split(this string str, char[] separators, bool removeEmpty)
		{
			return str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
