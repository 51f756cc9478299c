/*
 * Converts the built program image <DestinationPath><NameProgPxp>.bin into a Motorola S-record
 * text file with the same base name and a .srec extension. The load address comes first, as a hex
 * value read from a memory description file. For boards whose TipoScheda is not 2, it is taken
 * from the second line of the target memory file named by Ps.Provider. Otherwise it is taken from
 * the first line of mem.cfg in the application folder. The binary is then written as records of
 * sixteen bytes, followed by a matching termination record.
 */
using System;
using VTB2.Utils;
using System.IO;

namespace VTBBuilder.BinBuilding
{
    public class Bin2Srec
    {

        /// <summary>
        /// Build parameters that give the folders, program name, board type and provider used to
        /// locate the input, configuration and output files.
        /// </summary>
        private ParamBuild Ps;

        public Bin2Srec(ParamBuild ps)
        {
            this.Ps = ps;
        }

        /// <summary>
        /// Funzione che crea i file S-Record standard ed universale
        /// </summary>
        /// <returns></returns>
        public int CreateSrec()
        {
            // Number of zero bytes written as padding ahead of the binary. It stays 512 when
            // TipoScheda is 2, so such a build writes 32 sixteen-byte records of zeros first; for
            // other boards it is reset to 0.
            int comodo = 0x200;
            string nomeFile, linea;
            byte[] vett = new byte[256];
            int j, p;
            int retValue = 0;
            sbyte ngm13 = 0;
            comodo = 512;

            //ad_08_09_07
            if(Ps.TipoScheda != 2) 
            {
                //CheckGM13
                //Leggo tramite Ps.TipoScheda nel file Ps.Provider.GetTargetMemFilename(Ps.TipoScheda) 
                //l'indirizzo di dove in memoria flashare il programma .bin
                ngm13 = 1;
            }


            int dove;
            if(ngm13 ==  1) 
            {
                String VTBSystem = BuilderUtils.NormalizzaPath(Ps.VTBSystemPath);
                comodo = 0;
                string NomeFileTarget = Ps.Provider.GetTargetMemFilename(Ps.TipoScheda);
                StreamReader fileTarget = new StreamReader(VTBSystem + NomeFileTarget);
                linea = fileTarget.ReadLine();
                linea = fileTarget.ReadLine();
                fileTarget.Close();

                // Takes the second tab-separated field, keeps its first space-separated token and
                // strips "0x", so a field "0x00400000 rest" yields the hex text 00400000 parsed on
                // the next line.
                nomeFile = linea.Split(new char[] { '\t' })[1].Split(new char[] { ' ' })[0].Replace("0x", "");
                dove = Convert.ToInt32(nomeFile, 16);
            }
            else
            {
                String AppPath = BuilderUtils.NormalizzaPath(Ps.ApplicationPath);
                StreamReader fileTarget = new StreamReader(AppPath + "mem.cfg");
                linea = fileTarget.ReadLine();
                fileTarget.Close();
                nomeFile = linea.Split(new char[] { '\t' })[1].Split(new char[] { ' ' })[0].Replace("0x", "");
                dove = Convert.ToInt32(nomeFile, 16);                
            }

            nomeFile = BuilderUtils.NormalizzaPath(Ps.DestinationPath) + Ps.NameProgPxp + ".srec";

            BinaryReader fileBin = new BinaryReader(File.OpenRead(BuilderUtils.NormalizzaPath(Ps.DestinationPath) + Ps.NameProgPxp + ".bin"));
            StreamWriter fileOut = new StreamWriter(nomeFile);

            if (!ReferenceEquals(fileBin, null) && !ReferenceEquals(fileOut, null))
            {

                // p stays at the load address and i counts the bytes already emitted, so each
                // record's address is p + i.
                p = dove;
                int i = 0;
                ushort checksum;

                // The loop ends when Read returns 0 at the end of the binary; the last record may
                // hold fewer than 16 bytes.
                while (true)
                {
                    //p e' la start_add del file
                    // ad_14_09_07
                    // ngm13
                    // Weight eeprom internal 4 byte
                    // Flash eeprom internal more than 16+2+1=19 bit address

                    if(i < comodo)
                        j = 0x00000010;
                    else	
                        j = fileBin.Read(vett, 0, 16);

                    //Ho 16 bytes per cella piu 4 indirizzo piu 1 checksum piu gli S0
                    if (j <= 0) break;

                    //S3 indirizzo a 32 bit
                    if (p >= 0x1000000)
                    {
                        // The byte count covers data, address and checksum bytes: 16 + 4 + 1 = 21
                        // (0x15) for a full S3 record with a 32-bit address, used when the start
                        // address needs more than 24 bits.
                        checksum = (ushort)(j + 5);

                        linea = "S3" + string.Format("{0:X02}{1:X08}", checksum, p + i);
                        fileOut.Write(linea);
                        // Each address byte is added to the running sum, because the S-record
                        // checksum covers the count, address and data bytes.
                        int chkaux = ((((p + i) >> 24) & 0xFF) + (((p + i) >> 16) & 0xFF) + (((p + i) >> 8) & 0xFF) + (((p + i) >> 0) & 0xFF));
                        checksum = (ushort)(checksum + chkaux);
                    }
                    else
                    {
                        //Streccio il parametro
                        checksum = (ushort)(j + 4);
                        // S2 uses a 3-byte address, giving 16 + 3 + 1 = 20 (0x14) for a full
                        // record.
                        linea = "S2" + string.Format("{0:X02}{1:X06}", checksum, p + i);
                        fileOut.Write(linea);
                        int chkaux = ((((p + i) >> 16) & 0xFF) + (((p + i) >> 8) & 0xFF) + (((p + i) >> 0) & 0xFF));
                        checksum = (ushort)(checksum + chkaux);
                    }

                    for (int k = 0; k < j; k++)
                    {
                        checksum += vett[k];
                        linea = string.Format("{0:X02}", vett[k]&0xFF);
                        fileOut.Write(linea);
                        i++;
                    }

                    // The checksum byte is the one's complement of the low byte of the sum; for
                    // example, a sum of 0x1234 gives 0xCB.
                    linea = string.Format("{0:X02}\n", ~checksum&0xFF); ;
                    fileOut.Write(linea);
                }

                // The termination record follows the address width chosen from p: S7 after S3
                // data, S8 after S2 data.
                if (p >= 0x1000000)
                {
                    fileOut.Write("S705402000009A\n");//checksum vecchio 00BF
                }
                else
                {
                    fileOut.Write("S804020008F1\n");
                }
            }
            else
            {
                // -1 reports that a file handle was null; otherwise retValue, 0, is returned.
                return (-1);
            }

            fileBin.Close();
            fileOut.Close();
            return retValue;
        }
    }
}
