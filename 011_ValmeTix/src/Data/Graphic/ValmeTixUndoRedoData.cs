/*
 * List of undo snapshot strings. Log writes them all to a file, overwriting it, with each one
 * preceded by a "--- Step ---" line and followed by a blank line.
 */
using System.Collections.Generic;
using System.Text;

namespace ValmeTix.Data.Graphic
{
    public class ValmeTixUndoRedoData : List<string>
    {
        public ValmeTixUndoRedoData()
        {
        }

        public void Log(string filename)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string str in this)
            {
                sb.AppendLine("--- Step ---");
                sb.AppendLine(str);
                sb.AppendLine();
            }

            // Write errors are swallowed, and finally still closes the writer.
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
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
