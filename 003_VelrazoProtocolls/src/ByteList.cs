/*
 * Holds bytes as a list and can write them to a text file as a hex listing. Each row starts with
 * the four-digit hex offset of its first byte and holds up to sixteen two-digit hex bytes.
 */
using System.Collections.Generic;
using System.Text;

namespace Velrazo.Protocolls
{
    public class ByteList:List<byte>
    {
        public ByteList():base()
        {
        }

        public void Log(string filename)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--------------------------------------------------------------------");
            sb.AppendLine("- Data generated " );
            sb.AppendLine("--------------------------------------------------------------------");    
            int j = 0;int prog=0;
            foreach (byte b in this)
            {
                // The offset is printed only when a row starts. For example, the 17th byte opens a
                // row labelled 0010.
                if (j == 0) sb.AppendFormat(prog.ToString("X04")+" - ");
                sb.AppendFormat(b.ToString("X02") + " ");
                j++;prog++;
                // After sixteen bytes the row ends and j goes back to zero. A last row that is not
                // full gets no line break at its end.
                if (j >= 16) 
                {
                    sb.AppendLine();
                    j = 0;
                }
            }
            System.IO.StreamWriter sw = null;
            try
            {
                sw = new System.IO.StreamWriter(filename);
                sw.Write(sb.ToString());
                sw.Flush();
            }
            catch { }
            finally
            {
                if (sw != null) sw.Close();
            }
        }
    }
}
