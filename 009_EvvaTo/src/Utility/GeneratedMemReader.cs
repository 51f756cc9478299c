/*
 * Checks how much code, near data and far data a program uses against limits read from files. Load
 * first calls ReadMemFile to take the limits from address ranges in the memory file. It then reads
 * the code size from the .COD file and the near and far data sizes from the .dbg file, and last
 * sets the three Exceed flags that IsValid combines. The properties are set only inside Load, and
 * ToString formats them as a short report.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvvaTo.Utility
{
    public class GeneratedMemReader
    {

        public GeneratedMemReader()
        {
        }

        /// <summary>
        /// Each limit is end minus start of its range. A limit stays 0 when the memory file or its
        /// line is absent, so any positive size then counts as exceeded.
        /// </summary>
        private int MaxNearData;
        private int MaxFarData;
        private int MaxCodeData;


        public string TaskName { get; private set; }
        public int ErrorsNum { get; private set; }
        public int StartCodeAddr { get; private set; }
        public int StartDataAddr { get; private set; }
        
        // Dimensione del codice
        public int CodeBytesDim { get; private set; }
        
        // byte near dei dati
        public int BytesNear { get; private set; }

        // byte far dei dati
        public int BytesFar { get; private set; }

        public bool ExceedAppMemory { get; private set; }
        
        public bool ExceedNearMemory { get; private set; }
        
        public bool ExceedFarMemory { get; private set; }

        /// <summary>
        /// True only when no size was over its limit at the end of the last Load that reached its
        /// final step.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (!this.ExceedAppMemory)
                    && (!this.ExceedNearMemory)
                    && (!this.ExceedFarMemory);
            }
        }

        /// <summary>
        /// Returns false when the .COD or .dbg file is missing. The Exceed flags are then not
        /// recomputed and keep their previous values. A missing memory file does not stop loading.
        /// </summary>
        public bool Load(string baseFilename, string memFile)
        {
            // leggo prima il file delle varibili per determinare le aree di memoria
            this.ReadMemFile(memFile);

            this.TaskName = this.GetTaskName(
                System.IO.Path.GetFileName(baseFilename));

            //leggo il codice
            string fn = baseFilename + ".COD";
            if (!System.IO.File.Exists(fn))
                return false;

            // A line counts only with exactly four space-separated tokens whose first is CODICE,
            // in any case. Its fourth token is read as hex, so "CODICE A B 1A00" gives 6656, and a
            // later matching line overwrites an earlier one.
            foreach (string str in System.IO.File.ReadAllLines(fn))
            {
                string[] elTmp = str.Split(' ');
                List<string> toAdd = new List<string>();

                foreach (string s in elTmp)
                {
                    string el = s.Trim();
                    if (!string.IsNullOrEmpty(el))
                    {
                        el = el.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                        toAdd.Add(el);
                    }
                }


                // verifico i dati della stringa
                if (toAdd.Count == 4)
                {
                    string s0, s1, s2, s3;
                    s0 = toAdd[0];
                    if (!string.IsNullOrEmpty(s0))
                    {
                        s1 = toAdd[1];
                        if (!string.IsNullOrEmpty(s1))
                        {
                            s2 = toAdd[2];
                            if (!string.IsNullOrEmpty(s2))
                            {
                                s3 = toAdd[3];
                                if (!string.IsNullOrEmpty(s3))
                                {
                                    if (string.Compare(s0, "CODICE", true) == 0)
                                    {
                                        this.CodeBytesDim = Convert.ToInt32(s3, 16);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // leggo il debug
            fn = baseFilename + ".dbg";
            if (!System.IO.File.Exists(fn))
                return false;

            string[] txt = System.IO.File.ReadAllLines(fn);
            // Lines up to and including the first one starting with "#END VAR" are skipped.
            bool _gen_var = false;
            foreach (string str in txt)
            {
                if (!_gen_var)
                {
                    if (str.IndexOf("#END VAR") == 0)
                        _gen_var = true;
                    continue;
                }

                string[] elTmp = str.Split(' ');
                List<string> toAdd = new List<string>();

                foreach (string s in elTmp)
                {
                    string el = s.Trim();
                    if (!string.IsNullOrEmpty(el))
                    {
                        el = el.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                        toAdd.Add(el);
                    }
                }


                // verifico i dati della stringa
                if (toAdd.Count == 4)
                {
                    // Here the third token picks the area and the fourth is read as decimal,
                    // unlike the hex size in .COD. "A B FAR 512" sets BytesFar to 512.
                    string s0, s1;
                    s0 = toAdd[2];
                    if (!string.IsNullOrEmpty(s0))
                    {
                        s1 = toAdd[3];
                        if (!string.IsNullOrEmpty(s1))
                        {
                            if (s0 == "GEN")
                                this.BytesNear = Convert.ToInt32(s1);
                            if (s0 == "FAR")
                                this.BytesFar = Convert.ToInt32(s1);
                        }
                    }
                }
            }

            // A size equal to its limit is still within bounds.
            this.ExceedAppMemory = this.CodeBytesDim > this.MaxCodeData;
            this.ExceedNearMemory = this.BytesNear > this.MaxNearData;
            this.ExceedFarMemory = this.BytesFar > this.MaxFarData;
            return true;
        }

        /// <summary>
        /// PAGINA0 maps to TASKTIME and PAGINA1 to MAIN. Any other name, TASKPLC included, is
        /// returned upper-cased with the invariant culture.
        /// </summary>
        protected string GetTaskName(string str)
        {
            string ret = str.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            // converto per riferenze i possibili file di memoria delta
            switch (ret)
            {
                default:
                    return ret;

                case "TASKPLC":
                    return ret;

                case "PAGINA0":
                    return "TASKTIME";

                case "PAGINA1":
                    return "MAIN";
            }
        }

        /// <summary>
        /// Returns without change when the file is missing. Only lines with exactly three tab- or
        /// space-separated tokens count, and CODE, DATA or FARDATA take the other two tokens as hex
        /// start and end. Example: "CODE 1000 3000" gives MaxCodeData 8192. A token that is not hex
        /// throws FormatException.
        /// </summary>
        protected void ReadMemFile(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                return;
            }

            // leggo il file
            string[] txt = System.IO.File.ReadAllLines(filename);
            foreach (string str in txt)
            {
                string[] elTmp = str.Split(' ', '\t');
                List<string> toAdd = new List<string>();

                foreach (string s in elTmp)
                {
                    string el = s.Trim();
                    if (!string.IsNullOrEmpty(el))
                    {
                        el = el.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                        toAdd.Add(el);
                    }
                }


                // verifico i dati della stringa
                if (toAdd.Count == 3)
                {

                    // leggo eventuali aree di indirizzamento valide
                    Int32 start = 0; 
                    Int32 end = 0;
                    if (toAdd[0] == "CODE")
                    {
                        start = Convert.ToInt32(toAdd[1], 16);
                        end = Convert.ToInt32(toAdd[2], 16);
                        this.MaxCodeData = end - start;
                    }
                    if (toAdd[0] == "DATA")
                    {
                        start = Convert.ToInt32(toAdd[1], 16);
                        end = Convert.ToInt32(toAdd[2], 16);
                        this.MaxNearData = end - start;
                    }
                    if (toAdd[0] == "FARDATA")
                    {
                        start = Convert.ToInt32(toAdd[1], 16);
                        end = Convert.ToInt32(toAdd[2], 16);
                        this.MaxFarData = end - start;
                    }
                }
            }
        }

        /// <summary>
        /// Before Load all values are 0 or null, so the report is meaningful only afterwards.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine(this.TaskName + ":");

            str.AppendFormat("\tCode      : {0} of {1}",
                this.CodeBytesDim, this.MaxCodeData);
            if (this.ExceedAppMemory)
                str.AppendLine("(Exceeded)");
            else
                str.AppendLine();

            str.AppendFormat("\tNEAR data : {0} of {1}",
                this.BytesNear, this.MaxNearData);
            if (this.ExceedNearMemory)
                str.AppendLine("(Exceeded)");
            else
                str.AppendLine();

            str.AppendFormat("\tFAR data  : {0} of {1}",
                this.BytesFar, this.MaxFarData);
            if (this.ExceedFarMemory)
                str.AppendLine("(Exceeded)");
            else
                str.AppendLine();

            return str.ToString();
        }
    }
}
