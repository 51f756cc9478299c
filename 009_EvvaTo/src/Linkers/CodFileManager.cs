/*
 * Turns a text .cod listing into raw bytes. Load parses the hex tokens into _data, Data returns
 * them as an array, and SaveToBin writes that array to a file with nothing added. Load must run
 * before SaveToBin, as LeggiCod does for page 99.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EvvaTo.Linkers
{
    public class CodFileManager
    {
        protected List<byte> _data = new List<byte>();
        public CodFileManager()
        {

        }

        /// <summary>
        /// Skips six header lines, then parses each non-empty space-separated token until end of
        /// file or a line reading Simboli. Convert.ToByte with base 16 accepts the 0x prefix, so
        /// 0xbc gives 188. Returns false on any read or parse error.
        /// </summary>
        public bool Load(string filename)
        {
            //   0x00 0x00 0xbc 0x94 0xbc 0xd0 0xff 0xff 
	        //   0xbc 0xe4 0xbc 0xf8 0xfd 0x00 0x00 0x00
            bool IRes = true;
            StreamReader sr =null;
            try
            {
                string s;
                byte bb;
                sr = new StreamReader(filename);

                // skips first rows
                s = sr.ReadLine();
                s = sr.ReadLine();
                s = sr.ReadLine();
                s = sr.ReadLine();
                s = sr.ReadLine();
                s = sr.ReadLine();

                // Cleared only after the header lines, so a new Load starts empty, but bytes
                // parsed before a bad token stay in _data.
                _data.Clear();
                while(true)
                {
                    s = sr.ReadLine();
                    if (s == null)
                        break;
                    if (s == "Simboli")
                        break;

                    string[] temp = s.Split(' ');
                    for (int i = 0; i < temp.Length; i++)
                    {
                        if (temp[i] != "")
                        {
                            bb = Convert.ToByte(temp[i], 16);
                            _data.Add(bb);
                        }
                    }
                }

                sr.Close();

            } 
            catch
            {
                IRes = false;
            }
            finally
            {
                if(sr!=null)
                    sr.Close();
            }
            return IRes;
        }

        // Return data as bytes[]
        public byte[] Data
        {
            // ToArray copies the list, so callers can't change _data through the result.
            get {return _data.ToArray();}
        }

        // Saves Data to .bin file;
        // Ex. ProgDLF.bin 
        public bool SaveToBin(string filename)
        {
            Stream fstream = null;
            BinaryWriter fbinString = null;
            bool bres = true;

            try
            {
                // Create truncates an existing file, so a shorter new file leaves no old bytes
                // at the end.
                fstream = File.Create(filename);
                fbinString = new BinaryWriter(fstream);

                // Writes the raw bytes with no length prefix.
                fbinString.Write(Data);

                fbinString.Flush();
            }
            catch
            {
                bres = false;
            }
            finally
            {
                if (fbinString != null)
                    fbinString.Close();
                if (fstream != null)
                    fstream.Close();
            }
            return bres;
        }
    }
}
