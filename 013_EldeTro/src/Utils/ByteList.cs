/*
 * A byte list that can dump its contents to a text file as a hex listing. Each line shows the
 * offset of its first byte followed by up to 16 bytes in two-digit hex.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EldeTro.Utils
{
    public class ByteList : List<byte>
    {
        public ByteList()
        {
        }

        public void Log(String filename)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--------------------------------------------------------------------");
            sb.AppendLine("- Data generated ");
            sb.AppendLine("--------------------------------------------------------------------");
            int cnt = 0;
            int idx = 0;
            foreach (Byte bB in this)
            {
                if (cnt == 0)
                {
                    // The offset is printed once per line: with 20 bytes, the first line starts
                    // "0000 - " and holds 16 bytes, and the second starts "0010 - " and holds 4.
                    sb.AppendFormat("{0}", idx.ToString("X04") + " - ");
                }
                sb.AppendFormat("{0}", bB.ToString("X02") + " ");
                cnt++;
                idx++;
                if (cnt >= 16)
                {
                    sb.AppendLine();
                    cnt = 0;
                }
            }
            System.IO.StreamWriter fmLOG = null;
            // Errors while opening or writing the file are ignored, and the stream is closed in
            // finally if it was opened.
            try
            {
                fmLOG = new System.IO.StreamWriter(filename);
                fmLOG.Write(sb.ToString());
                fmLOG.Flush();
            }
            catch
            {
            }
            finally
            {
                if (fmLOG != null)
                {
                    fmLOG.Close();
                }
            }
        }

    }
}
