/*
 * A byte list that can write its contents to a text file as a hex listing, 16 bytes per row.
 */
using System.Collections.Generic;
using System.Text;

namespace EvvaTo.Utility
{
    //Classe di utility estesa per l'uso come targa di logging
    public class ByteList : List<byte>
    {

        public ByteList()
        {
        }

        /// <summary>
        /// Each row starts with the offset of its first byte as four-digit uppercase hex, so the
        /// second row begins "0010 - ". The file is overwritten. Failures to open or write are
        /// swallowed, and the writer is closed in finally.
        /// </summary>
        public void Log(string filename)
        {
            // creo la stringa
            StringBuilder str = new StringBuilder();
            str.AppendLine("--------------------------------------------------------------------");
            str.AppendLine("- Data generated ");
            str.AppendLine("--------------------------------------------------------------------");
            int cnt = 0;
            // contatore globale
            int glob = 0;
            foreach (byte b in this)
            {
                if (cnt == 0)
                    str.AppendFormat("{0} - ", glob.ToString("X04"));
                str.AppendFormat("{0} ", b.ToString("X02"));
                cnt++;
                glob++;
                if (cnt >= 16)
                {
                    str.AppendLine();
                    cnt = 0;
                }
            }


            // scrivo su log
            System.IO.StreamWriter str_log = null;
            try
            {
                str_log = new System.IO.StreamWriter(filename);
                str_log.Write(str.ToString());
                str_log.Flush();
            }
            catch
            {
                return;
            }
            finally
            {
                if (str_log != null)
                    str_log.Close();
            }

        }


    }
}
