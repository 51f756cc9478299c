/*
 * Turns text into a string of three-digit hex groups, one per character, and back again, and
 * handles a marker that prefixes the hex text. The internal overloads that take a psw argument
 * delegate to the private pair.
 */
using System;

namespace EvvaTo.Utility
{
	internal class PxBuildCripter
	{
		internal const string BeginHexCode = "$$BEGIN_CODE_HEX";
		internal const string EndHexCode = "$$END_CODE_HEX";

		 /// <summary>
		 /// Each character code c becomes c*9-254 in uppercase hex, left-padded to three digits.
		 /// For example, 'A' (65) gives 585-254=331, which is 14B in hex.
		 /// </summary>
		 private static void Cript(string Lint, ref string Rets)
		 {
			 Rets = "";
	    		for (int i = 0; i < Lint.Length; i++)
		     	{                    
	     			int key = System.Convert.ToInt32(Lint[i]);
	     			key *= 9;
	     			key -= 254;
	     			string temp = key.ToString("X");
	     			if (temp.Length < 2) temp = temp.Insert(0, "00");
	     			if (temp.Length < 3) temp = temp.Insert(0, "0");
					
	     			Rets += temp;
		     	}
		}

		/// <summary>
		/// Reverses Cript by reading three hex digits at a time, adding 254 and dividing by 9, so
		/// 14B gives (331+254)/9=65, which is 'A'. Null, empty or blank input gives empty text, and
		/// input whose trimmed form starts with a quote is returned unchanged. A parse error,
		/// including a length that is not a multiple of three, is rethrown as an
		/// ApplicationException that carries the input and the partial output.
		/// </summary>
		private static void UnCript(string Lint, ref string Rets)
		{
			int k = 0;
			Rets = ""; 
			if (String.IsNullOrEmpty(Lint)) return;
			string LintTrim = Lint.Trim();
			if (String.IsNullOrEmpty(LintTrim)) return;
			if (LintTrim[0] == '\'')
			{
				Rets = Lint;
				return;
			}

			try
			{
				for (int i=0; i<Lint.Length; i++)
				{
					string s = Lint.Substring(k,3);
					k+=3;                    
					char chout = System.Convert.ToChar((Convert.ToInt32(s, 16)+254)/9);
					Rets += chout.ToString();
					// The loop bound is only a ceiling; the loop actually ends here once every
					// three-digit group has been consumed.
					if (k==Lint.Length) break;                    
				}
			}
			catch(Exception exc)
			{
				throw new ApplicationException(exc.Message+"\nLint : "+Lint+"\nRets : "+Rets+"\n", exc);
			}
		}

		internal static void Cript(string Lint, string psw, ref string Rets)
		{
			Cript(Lint, ref Rets);
		}

		internal static void UnCript(string Lint, string psw, ref string Rets)
		{
			UnCript(Lint, ref Rets);
		}

		/// <summary>
		/// Decodes only when the text starts with BeginHexCode at index 0; the rest is trimmed and
		/// passed to UnCript. Otherwise, or when nothing follows the marker, the result is empty.
		/// </summary>
		internal static string ExtractStart(string str)
		{
			if (String.IsNullOrEmpty(str)) return "";
			int p = str.IndexOf(BeginHexCode);
			if (p != 0) return "";

			int bpos = p + BeginHexCode.Length;
			if (bpos >= str.Length) return "";

			string orig = str.Substring(bpos).Trim();
			string res = String.Empty;
			UnCript(orig, ref res);
			return res;
		}

		/// <summary>
		/// Encodes str and puts the EndHexCode marker in front of the hex text.
		/// </summary>
		internal static string CreateStart(string str)
		{
			string res = String.Empty;
			Cript(str, ref res);
			return EndHexCode + res;
		}
	}
}
