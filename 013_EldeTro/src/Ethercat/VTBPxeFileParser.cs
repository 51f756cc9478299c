using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace EldeTro.Ethercat
{
  /// <summary>
  /// Gestisce le informazioni contenute nel file .pxe
  /// </summary>

  public class VTBPxeFileParser
  {
        #region Constants

        /// <summary>
        /// Record names as they appear after '#' in the file, upper-cased. Records is keyed by
        /// these names.
        /// </summary>
        public const string SLAVES_REC = "SLAVES";
        public const string INIT_CMD_REC = "INIT_CMD";
        public const string VAR_INPUT_REC = "VAR_INPUT";
        public const string VAR_OUTPUT_REC = "VAR_OUTPUT";
        public const string DIMENSION_REC = "DIMENSION";
        public const string CODE_REC = "CODE";

        //Io indico nel codice che consideriamo questo record di inizializzazione errori.
        public const string TASKPLC_INIT_CODE_REC = "CODE INIT TASK";

        #endregion

        /// <summary>
        /// Keyed by record name. Load clears it before reading.
        /// </summary>
        public VTBPxeRecordsCollection _records = new VTBPxeRecordsCollection();

        public VTBPxeFileParser()
  {
  }

  /// <summary>
  /// Restituisce l'elenco dei record letti dal file. Per userlo è necessario prima aver chiamato Load
  /// </summary>
    public VTBPxeRecordsCollection Records
    {
        get { return _records; }
    }

    /// <summary>
    /// Contiene l'indirizzo assegnato all'inizio della linea
    /// </summary>
    public int StartAddress
    {
        get;
        private set;
    }     
    /// <summary>
    /// Carica tutte le informazioni contenute nel file con estensione pxe.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public bool Load(string filename)
    {
        // A '#' line read while no record is open starts a record named by that line, upper-cased
        // with every '#' removed. A closing line "#END<name>", "#END_<name>" or "#END <name>" ends
        // it, in any case. The opening and closing lines are not stored. Lines outside a record
        // are dropped.
        Boolean bRis = true;
        try
        {
            Records.Clear();
            string[] righe = File.ReadAllLines(filename);
            VTBPxeRecord rec = null;
            string endword = string.Empty;
            string endword1 = string.Empty;
            string endword2 = string.Empty;
            foreach (string riga in righe)
            {
                if (string.IsNullOrEmpty(riga))
                    continue;
                String s = riga.ToUpper(CultureInfo.InvariantCulture);
                // Empty lines were skipped just above, so s[0] always exists.
                if (s[0] == '#')
                {
                    s = s.Replace("#", ""); // tolgo il cancelletto
                    if (rec == null)
                    {
                        //prima istanza rec null
                        rec = new VTBPxeRecord();
                        rec.Name = s;
                        // A second record with the same name makes Add throw. Load then returns
                        // false and keeps only the records read before it.
                        _records.Add(rec.Name, rec); //nome del record
                        endword = "END" + rec.Name;
                        endword1 = "END_" + rec.Name;
                        endword2 = "END " + rec.Name;
                        continue;
                    }
                    //un # e non è la prima riga
                    if (string.Compare(s, endword, true) == 0 ||
                        string.Compare(s, endword1, true) == 0 ||
                        string.Compare(s, endword2, true) == 0)
                    {
                        //fine elaborazione
                        rec = null;
                        endword = string.Empty;
                        endword1 = string.Empty;
                        endword2 = string.Empty;
                        //scarto la linea se non è inizialo un record, quindi senza nome
                    }
                }
                // Body lines are stored as found in the file, not upper-cased. Other '#' lines
                // inside a record are kept as data.
                if (rec != null)
                {
                    //se siamo dentro ad un record, accumula anche il commento fino a fine linea
                    rec.Data.Add(riga);
                }
            }

        }
        catch (Exception e)
        {
            // Any failure, including a missing file or a duplicate record, gives false.
            bRis = false;
        }
        return bRis;
    }

    /// <summary>
    /// Invia al file indicato in bw i dati dell'area ethercat e il numero di slave. 
    /// </summary>
    /// <param name="bw">file in cui scrivere i dati, contiene il file della memoria flash</param>
    /// <param name="addr">indirizzo di partenza memoria e restituisce indirizzo ultima posizione scritta</param>
    /// <returns>numero di record scritti</returns>
    public int RiempiDatiEthercat(BinaryWriter bw, ref int addr)
    {
        // Writes the SLAVES lines and then the INIT_CMD lines as bytes. Each non-empty
        // comma-separated token is one hex byte. With bw null nothing is written, but the bytes
        // are still counted, so the call can be used to measure the size.
        sbyte c;
        String val;
        StreamReader rdr = null;
        Int32 counter = 0;
        // StartAddress keeps the address at entry. addr moves on by one per byte, so when the call
        // ends addr equals StartAddress plus the return value.
        StartAddress = addr;
        //Utilizzo tutto nello stesso modo di PEGASO nella zona di Ethercat
        try
        {
            List<String> righe = new List<string>();
            // If either record is missing, the lookup throws and the exception is passed on to
            // the caller.
            righe.AddRange(Records[SLAVES_REC].Data);
            righe.AddRange(Records[INIT_CMD_REC].Data);

            for (int cont = 0; cont < righe.Count; cont++)
            {
                String[] s = righe[cont].Split(new char[] { ',' });
                //Lo trasformo in un byte array, senza controlli di sicurezza

                for (int counter1 = 0; counter1 < s.Length; counter1++)
                {
                    if (s[counter1].Trim() != "")
                    {
                        // Only a lowercase "0x" prefix is removed. For example "0x01, 0x02,0xFF"
                        // gives 3 bytes.
                        val = s[counter1].Trim().Replace("0x", "");
                        counter++;
                        addr++;
                        if (bw != null)
                        {
                            // Hex 80 to FF converts to a negative sbyte, but it is still written
                            // as that same single byte, e.g. "FF" becomes -1 and is written as
                            // 0xFF.
                            c = Convert.ToSByte(val, 16);
                            bw.Write(c);
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            if (rdr != null)
            {
                rdr.Close();
            }
            throw;
        }
        return counter;
    }

  }
}
