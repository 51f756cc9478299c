/*
 * Reads the hex dump from a compiled .cod file into a byte list and can write those bytes out as a
 * raw binary file. Load must run before Data or SaveToBin return anything. Both Load and SaveToBin
 * report failure through their bool result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VTBBuilder.BinBuilding
{
    public class CodFileManager
    {
        /// <summary>
        /// Bytes from the latest Load; the list is cleared only after the six header lines are
        /// read, so a Load that fails midway keeps the bytes parsed so far.
        /// </summary>
        protected List<Byte> _data = new List<Byte>();
        public CodFileManager()
        {
        }

        /// <summary>
        /// carica il file formato cod
        /// </summary>
        /// <param name="filename">nome del file</param>
        /// <returns></returns>
        public Boolean Load(String filename)
        {
            String linea;
            byte cost;
            bool res = true;
            StreamReader f = null;
            try
            {
                f = new StreamReader(filename);

                linea = f.ReadLine();
                linea = f.ReadLine();
                linea = f.ReadLine();
                linea = f.ReadLine();
                linea = f.ReadLine();
                linea = f.ReadLine();

                _data.Clear();

                while (true)
                {
                    linea = f.ReadLine();
                    if (linea == null || linea == "Simboli")
                        break;
                    Char[] key = { ' ' };
                    string[] grung = linea.Split(key);
                    for (int i = 0; i < grung.Length; i++)
                    {
                        if (grung[i] != "")
                        {
                            // A token above FF throws here, which makes Load return false.
                            cost = Convert.ToByte(grung[i], 16);
                            _data.Add(cost);
                        }
                    }
                }
                f.Close();
            }
            catch
            {
                res = false;
            }
            finally 
            { 
                if(f!= null)
                    f.Close(); 
            }
            return res;
        }
        /// <summary>
        /// ritorna i dati letti dal codice compilato
        /// </summary>
        public byte[] Data
        {
            // Builds a new array on each read, so callers cannot change the stored bytes through
            // it.
            get { return _data.ToArray(); }
        }

        /// <summary>
        /// Create shortens an existing file, so a longer old file keeps none of its trailing
        /// bytes.
        /// </summary>
        public bool SaveToBin(string filename)
        {
            Stream Fst = null;
            BinaryWriter File1 = null;
            bool res = true;
            try
            {
                Fst = File.Create(filename);
                File1 = new BinaryWriter(Fst);

                File1.Write(Data);
                File1.Flush();
            }
            catch
            {
                res = false;
            }
            finally
            {
                if (File1 != null)
                    File1.Close();
                if(Fst!=null)
                    Fst.Close();
            }

            return res;
        }

    }
    
}
