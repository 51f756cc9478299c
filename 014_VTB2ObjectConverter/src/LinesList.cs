using System;
using System.Collections.Generic;
using System.Text;

namespace VTB2ObjectConverter
{
    public class LinesList : List<string>
    {
    	public LinesList()
    	{
    		
    	}
    	
    	/// <summary>
    	/// Line index 2 holds "name$version". Example: "Pompa-A/B $Rev 1.2" gives the name
    	/// "Pompa_A_B" and the version "1.2". A line with no '$' names no object, so the name is
    	/// empty.
    	/// </summary>
    	public string ObjectName
    	{
    		get{
    			if(this.Count < 3)
    				return string.Empty;
    			string name = this[2];
    			int i = name.IndexOf('$');
    			return name
    				.Substring(0, i < 0 ? 0 : i)
    				.Replace('-', ' ')
    				.Replace('/', ' ')
    				.Trim()
    				.Replace(' ', '_');
    		}
    	}
    	
    	public string ObjectVersion
    	{
    		get{
    			if(this.Count < 3)
    				return string.Empty;
    			string name = this[2];
    			int i = name.IndexOf('$');
    			return name.Substring(i + 1)
    				.Replace('-', ' ')
    				.Replace('/', ' ')
    				.Replace("Rev", "")
    				.Trim()
    				.Replace(' ', '_');
    		}
    	}

        /// <summary>
        /// Every line ends with a newline, including the last one.
        /// </summary>
        public override string ToString()
        {
            StringBuilder outBuffer = new StringBuilder();
            foreach (string s in this)
            {
                outBuffer.AppendLine(s);
            }
            return outBuffer.ToString();
        }
    }
}
