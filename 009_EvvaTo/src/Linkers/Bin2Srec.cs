using System;
using System.IO;
using System.Collections.Generic;
using EvvaTo.Utility;

namespace EvvaTo.Linkers
{
	public class Bin2Srec
	{
		PxBuildFileManager Ps;
		
		public Bin2Srec(PxBuildFileManager ps)
		{
			Ps = ps;
		}




		/// <summary>
		/// Splits on tabs and spaces and drops the empty pieces that runs of separators produce.
		/// </summary>
		protected string[] SplitRecord(string rec)
		{
			string[] ret = rec.Split(new Char[] { '\t', ' ' });
			List<string> sret = new List<string>();

			foreach (string s in ret)
			{
				if (!string.IsNullOrEmpty(s))
				{
					sret.Add(s);
				}
			}

			return sret.ToArray(); 
		}






		//
		//	Crea il file SREC a partire da un binario
		//	per flash su sorg1900.
		//
		public int CreateSrec()
		{
			int Block;
			string Rec, rc1;
			byte[] DataBlock = new byte[256];
			int n, n1;
			int offset;
			int Errore = 0;

			int inc;

			//
			// mod 11/04
			// se la memoria è flash fa inizio dei records a 0 (quindi cancella flash)
			// altrimenti se la memoria è shared ram li fa invece partire da 512 (cioè dove c'è il gate)
			//
			Block = 512;
			// With ModificaMem the records start from the first address; otherwise the first 512
			// bytes are emitted from the buffer, not the file.
			if (Ps.ModificaMem)
				Block = 0;

			//
			// apre il file BIN che ha in runtime
			//
            string fullname = BuilderUtils.NormalizzaPath(Ps.SystemPath);
            StreamReader fmemin = new StreamReader(fullname + Ps.TargetMemFile);
			// Legge le prime due linee: la seconda contiene la partenza della memoria
			Rec = fmemin.ReadLine();
			// Only the second line is kept; its second token holds the start address in hex, with
			// an optional "0x".
			Rec = fmemin.ReadLine();

			fmemin.Close();

			//
			// legge il tipo di memoria e la partenza
			//
			rc1 = SplitRecord(Rec)[1];
			rc1 = rc1.Split(new char[]{' '})[0];
			rc1 = rc1.Replace("0x", "");
			int Start = Convert.ToInt32(rc1, 16);

			//-----------------------------------------------------------
			//
			// apertura del file binario di input e SREC di output  mod 09/04
			//
            string memoryfilemin = BuilderUtils.NormalizzaPath(Ps.TargetPath) + Ps.ProjectName + ".srec";
            FileStream fmemout = System.IO.File.OpenRead(BuilderUtils.NormalizzaPath(Ps.TargetPath) + Ps.ProjectName + ".bin");
			BinaryReader fmeminbin = new BinaryReader(fmemout);

			StreamWriter fmemoutsrec = new StreamWriter(memoryfilemin);
			//-----------------------------------------------------------
			if (fmeminbin != null && fmemoutsrec != null)
			{
				n1 = Start;
				offset = 0;
				while (true)
				{
					// se all'inizio della flash ne ritorna 0
					if (offset < Block)
					{
						// While offset is below Block, 16 bytes of the still-zeroed buffer are
						// emitted without reading the file, and the file is not advanced.
						n = 16;
					}
					else
					{
						n = fmeminbin.Read(DataBlock, 0, 16);
					}

					// Read returns 0 only at end of file. A short final read gives a shorter last
					// record.
					if (n <= 0)
						break;

					// Addresses from 0x1000000 up need S3 with a 4-byte address; lower ones use S2
					// with 3 bytes. The count covers address, data and checksum: 16 data bytes
					// give 0x14 for S2.
					if (n1 >= 0x1000000)
					{
						inc = (ushort)(n + 5);
						Rec = "S3" + string.Format("{0:X02}{1:X08}", inc, n1 + offset);
						fmemoutsrec.Write(Rec);
						// The checksum sums the count, every address byte and every data byte,
						// then keeps the ones' complement of the low byte.
						inc = (((n1 + offset) >> 24) & 0xFF) + (((n1 + offset) >> 16) & 0xFF) + (((n1 + offset) >> 8) & 0xFF) + (int)((n1 + offset) & 0xFF);
						inc += (ushort)(n + 5);
					}
					else
					{
						inc = (ushort)(n + 4);
						Rec = "S2" + string.Format("{0:X02}{1:X06}", inc, n1 + offset);
						fmemoutsrec.Write(Rec);
						inc = (((n1 + offset) >> 16) & 0xFF) + (((n1 + offset) >> 8) & 0xFF) + (int)((n1 + offset) & 0xFF);
						inc += (ushort)(n + 4);
					}

					for (int i = 0; i < n; i++)
					{
						inc += DataBlock[i];

						Rec = string.Format("{0:X02}", ((DataBlock[i]) & 0xFF));
						fmemoutsrec.Write(Rec);
						offset++;
					} // fine loop di riscrittura

					Rec = string.Format("{0:X02}\n", ((~inc) & 0xFF));
					fmemoutsrec.Write(Rec);
				} // end while loop
				// The end record must match the data record type: S7 after S3, S8 after S2.
				if (n1 >= 0x1000000)
				{
					fmemoutsrec.Write("S705402000009A\n");
				}
				else
				{
					fmemoutsrec.Write("S804020008F1\n");
				}
			}
			else
				return (-1);

			fmeminbin.Close();
			fmemoutsrec.Close();

			return Errore;
		} // fine CreateSrec

	}
}
