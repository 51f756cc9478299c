/*
 * Optimizes a compiled instruction listing through a chain of text passes. Each pass reads one
 * temporary file through the shared Stream133 reader and writes the next through Stream134;
 * ScriviLinee also reads ahead on that same reader. OttLevel2 runs six passes: pattern rewrites,
 * compare-and-jump fusion, folding of constant vector indexes and constant conditions, an optional
 * PLC timing sum, and && reordering. It then calls OttLevel3, which reorders segments around
 * $END_IF labels. OttLevel3 writes the final file, or st5.$$$ for OttLevel4, which runs only when
 * VarCondivise is 1 and brackets protected-variable accesses. Each pass closes its streams before
 * the next one reopens the shared fields, so the passes must run in this order.
 */
using System;
using System.Runtime.InteropServices;
using Velrazo.Protocolls;
using VTB2.Utils;

namespace VTBBuilder.VtbCompNet
{
	public partial class VtbCompNet
	{
		/// <summary>
		/// Reads the listing from NomeFile. st1.$$$ and st2.$$$ live under ApplicationPath and are
		/// reused back and forth, while tmpplc.$$$, st3.$$$, st4.$$$ and PlcTime.$$$ are opened by
		/// bare name, so they follow the current directory. The result ends in st4.$$$, which
		/// OttLevel3 reads.
		/// </summary>
		private void OttLevel2(string NomeFile)
		{
			int Indice61;
			int[] Tempo = new int[20];
			int Indice63;
			string Istr = string.Empty;
			string NomeFile2 = string.Empty;
			string NomeFile21 = string.Empty;
			string Lint31 = string.Empty;
			string Lint1 = string.Empty;
			string Lint = string.Empty;
			int Indice;
			int PunInt1, Indice62, Indice64, Indice65;
			string NomeVar = "";
			int PuntaInt, PuntaInt1, PuntaInt2;
			string TipoVar = string.Empty;
			int Indice2, Indice66, Indice67;
			bool IsCharStr = false;
			bool Salta = false;
			// Reset so that each FUNCTION line met in pass 1 takes the next StackSize entry, in
			// file order.
			PuntStackSize = 0;
			NomeFile2 = ApplicationPath + "st1.$$$";
			NomeFile21 = ApplicationPath + "st2.$$$";
			// Pass 1 (NomeFile to st1.$$$). The string area goes first as a STRING...ENDS block,
			// each entry prefixed with a double quote; OttLevel4 starts its address checks from an
			// ENDS line.
			Stream133 = new System.IO.StreamReader(NomeFile);
			Stream134 = new System.IO.StreamWriter(NomeFile2);
			BuilderUtils.fprintf(Stream134, "STRING\n");
			for (Indice65 = 0; ((Indice65) < (PuntAreaString)); Indice65 = ((Indice65) + (1)))
			{
				TipoVar = "\"" + AreaString[Indice65];
				BuilderUtils.fprintf(Stream134, "{0}\n", TipoVar);
			}
			BuilderUtils.fprintf(Stream134, "ENDS\n");
			// Each line read starts a pattern search. When a look-ahead line does not complete a
			// pattern, the held line is written and the look-ahead becomes the new candidate, so a
			// PUSB followed by a PUSH is tested in one pass. Salta means the lines were already
			// written or dropped.
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				Salta = false;
				while (true)
				{
					IsCharStr = false;
					// A label not starting with '$' that is followed at once by RETURN marks an
					// empty routine. Both lines are dropped, and the name after "LABEL " is kept,
					// up to 500 names, so that pass 2 can remove CALLs to it.
					if (BuilderUtils.strncmp(Istr, "LABEL", 5) == 0 && PuntLabelTolte < 500 && Istr[6] != '$')
					{
						Lint1 = Stream133.ReadLine();
						Indice61 = 0;
						if (BuilderUtils.strncmp(Lint1, "RETURN", 6) == 0)
						{
							StruLabelTolte[PuntLabelTolte++] = Istr.Substring(6);
							Salta = true;
							break;
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else
					{
						// A FUNCTION header becomes a LABEL line followed by a _$STACK_SIZE line.
						if (BuilderUtils.strncmp(Istr, "FUNCTION ", 9) == 0)
						{
							BuilderUtils.fprintf(Stream134, "LABEL {0}\n", Istr.Substring(8));
							BuilderUtils.fprintf(Stream134, "_$STACK_SIZE {0}\n", StackSize[PuntStackSize++]);
							Salta = true;
							break;
						}
						// PUSB followed by "PUSH #0," or "PUSH #1," and then "=" collapses into
						// the PUSB line alone. For constant 0, letter 3 becomes 'N', so PUSB turns
						// into PUSN.
						if (BuilderUtils.strncmp(Istr, "PUSB @", 6) == 0)
						{
							Lint1 = Stream133.ReadLine();
							Indice61 = 0;
							if (BuilderUtils.strncmp(Lint1, "PUSH #0,", 8) == 0)
								Indice61 = 1;
							if (BuilderUtils.strncmp(Lint1, "PUSH #1,", 8) == 0 || Indice61 == 1)
							{
								Lint31 = Stream133.ReadLine();
								if (BuilderUtils.StrNcmp(Lint31, "=", 0))
								{
									if (Indice61 != 0)
										BuilderUtils.SetChar(ref Istr, 3, 'N');
									BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
									Salta = true;
									break;
								}
								// Without the "=", the PUSH and its already-read successor go on
								// to the PUSH checks below; IsCharStr tells them not to read
								// another line.
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
								Istr = Lint1;
								Lint1 = Lint31;
								IsCharStr = true;
							}
							else
							{
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
								Istr = Lint1;
							}
						}
						if (BuilderUtils.StrNcmp(Istr, "PUSH", 0) | IsCharStr)
						{
							if (!IsCharStr)
								Lint1 = Stream133.ReadLine();
							// A push followed by NEG folds when the push is immediate: "PUSH
							// #5,INT" then NEG becomes "PUSH #-5,INT". Any other push keeps the
							// NEG as a separate line.
							if (Lint1 == "NEG")
							{
								if (BuilderUtils.StrNcmp(Istr, " #", 4))
								{
									BuilderUtils.fprintf(Stream134, "PUSH #-{0}\n", Istr.Substring(6));
									Salta = true;
									break;
								}
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
								Istr = Lint1;
							}
							else
							{
								// A push followed by a CVCHAR, CVUCHAR, CVINT or CVUINT conversion
								// keeps its operand, is renamed PUSW, and the conversion line is
								// dropped. For example, "PUSH @10,CHAR" then CVINT becomes "PUSW
								// @10,CHAR".
								if (Lint1 == "CVCHAR" || Lint1 == "CVUCHAR" || Lint1 == "CVINT" || Lint1 == "CVUINT")
								{
									BuilderUtils.SetChar(ref Istr, 0, 'P');
									BuilderUtils.SetChar(ref Istr, 1, 'U');
									BuilderUtils.SetChar(ref Istr, 2, 'S');
									BuilderUtils.SetChar(ref Istr, 3, 'W');
									BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
									Salta = true;
									break;
								}
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
								Istr = Lint1;
							}
						}
						else
						{
							// "!" followed by JMPV or JMPF swaps the jump sense and drops the "!".
							// Any other line that matched none of the patterns ends the search and
							// is written as is.
							if (Istr != "!")
								break;
							Lint1 = Stream133.ReadLine();
							if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
							{
								if (Lint1[3] == 'V')
								{
									BuilderUtils.SetChar(ref Lint1, 3, 'F');
									BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
									Salta = true;
									break;
								}
								if (Lint1[3] == 'F')
								{
									BuilderUtils.SetChar(ref Lint1, 3, 'V');
									BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
									Salta = true;
									break;
								}
							}
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							Istr = Lint1;
						}
					}
				}
				if (!Salta)
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
			}
			// Pass 2 (st1.$$$ to st2.$$$).
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			Stream134 = new System.IO.StreamWriter(NomeFile21);
			Stream133 = new System.IO.StreamReader(NomeFile2);
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				// ASSISS stores a function result. When the next two lines are PROP and a push of
				// the same operand, all three are dropped and the result is used from the stack;
				// ASSISS itself never reaches the linker. Otherwise it is turned into the plain
				// form by setting letters 4 and 5 to 'G' and 'N'.
				if (BuilderUtils.strncmp(Istr, "ASSISS", 6) == 0)
				{
					BuilderUtils.sprintf(ref Lint, "PUSH{0}", Istr.Substring(6));
					Lint1 = Stream133.ReadLine();
					if (BuilderUtils.strncmp(Lint1, "PROP", 4) == 0)
					{
						Lint31 = Stream133.ReadLine();
						if (Lint31 == null)
						{
							BuilderUtils.SetChar(ref Istr, 4, 'G');
							BuilderUtils.SetChar(ref Istr, 5, 'N');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
							continue;
						}
						else
						{
							if (Lint31 == Lint)
							{
								continue;
							}
							else
							{
								BuilderUtils.SetChar(ref Istr, 4, 'G');
								BuilderUtils.SetChar(ref Istr, 5, 'N');
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Istr = Lint31;
							}
						}
					}
					else
					{
						BuilderUtils.SetChar(ref Istr, 4, 'G');
						BuilderUtils.SetChar(ref Istr, 5, 'N');
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
				}
				Salta = false;
				// A compare followed by JMPV or JMPF is fused by rewriting letters 2 and 3 of the
				// jump. JMPF jumps when the compare is false, so it gets the opposite condition:
				// "<" with JMPV gives JMLT, and "<" with JMPF gives JMGE. Equality maps to JMPE
				// and JMNE.
				while (true)
				{
					if (Istr == "=")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'N');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else if (Istr == "<>")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'N');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else if (Istr == "<")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'L');
								BuilderUtils.SetChar(ref Lint1, 3, 'T');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'G');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else if (Istr == "<=")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'L');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'G');
								BuilderUtils.SetChar(ref Lint1, 3, 'T');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else if (Istr == ">")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'G');
								BuilderUtils.SetChar(ref Lint1, 3, 'T');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'L');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else if (Istr == ">=")
					{
						Lint1 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint1, "JMP", 0))
						{
							if (Lint1[3] == 'V')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'G');
								BuilderUtils.SetChar(ref Lint1, 3, 'E');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
							if (Lint1[3] == 'F')
							{
								BuilderUtils.SetChar(ref Lint1, 2, 'L');
								BuilderUtils.SetChar(ref Lint1, 3, 'T');
								BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
								Salta = true;
								break;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
						Istr = Lint1;
					}
					else
					{
						break;
					}
				}
				if (Salta)
					continue;
				// CALLs to routines removed in pass 1 are dropped; Substring(5) skips "CALL ".
				if (BuilderUtils.strncmp(Istr, "CALL", 4) == 0)
				{
					if (ContrCallObs(Istr.Substring(5)) > 0)
						continue;
				}
				BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
			}
			// Pass 3 (st2.$$$ back to st1.$$$).
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			Stream134 = new System.IO.StreamWriter(NomeFile2);
			Stream133 = new System.IO.StreamReader(NomeFile21);
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				Salta = false;
				while (true)
				{
					if (BuilderUtils.strncmp(Istr, "PUSH #", 6) != 0)
						break;
					Lint1 = Stream133.ReadLine();
					// "PUSH #0," followed by PUSX or ASSIGP merges into one PUSY or ASSIGY line,
					// which keeps the rest of the second line.
					if (BuilderUtils.StrNcmp(Istr, "0,", 6))
					{
						if (BuilderUtils.strncmp(Lint1, "PUSX", 4) == 0)
						{
							BuilderUtils.sprintf(ref Istr, "PUSY{0}", Lint1.Substring(4));
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							Salta = true;
							break;
						}
						if (BuilderUtils.strncmp(Lint1, "ASSIGP", 6) == 0)
						{
							BuilderUtils.sprintf(ref Istr, "ASSIGY{0}", Lint1.Substring(6));
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							Salta = true;
							break;
						}
					}
					// A constant index before VECT is folded into a direct address. The element
					// size is 2 for INT/UIN, 4 for LON/ULO, LenFloat for FLO and 1 otherwise, and
					// 18 when the character read at the first comma is '4'. For example, index 3
					// of an INT vector at base 100 gives offset 6 and "PUSH @106...".
					if (BuilderUtils.strncmp(Lint1, "VECT", 4) == 0)
					{
						Indice = BuilderUtils.InStr(0, Lint1, ",");
						char ciDim = Lint1[Indice];
						PuntaInt = Indice;
						Indice = BuilderUtils.InStr(PuntaInt + 1, Lint1, ",");
						TipoVar = Lint1.Substring(Indice, 3);
						Indice2 = 1;
						if (TipoVar == "INT" || TipoVar == "UIN")
							Indice2 = 2;
						if (TipoVar == "LON" || TipoVar == "ULO")
							Indice2 = 4;
						if (TipoVar == "FLO")
							Indice2 = LenFloat;
						if (ciDim == '4')
							Indice2 = 18;
						Indice62 = BuilderUtils.InStr(0, Istr, ",");
						BuilderUtils.strncpy(ref TipoVar, Istr.Substring(6), ((Indice62) - (7)));
						Indice64 = ValueConverter.Val(TipoVar) * Indice2;
						Indice62 = PuntaInt;
						PuntaInt = BuilderUtils.InStr(0, Lint1, "@");
						BuilderUtils.strncpy(ref TipoVar, Lint1.Substring(PuntaInt), ((Indice62) - (PuntaInt) - 1));
						PuntaInt1 = ValueConverter.Val(TipoVar);
						// When VediSeStru accepts the base address, the offset is divided back by
						// the size, so the bare index is added instead.
						if (VediSeStru(PuntaInt1))
							Indice64 = Indice64 / Indice2;
						PuntaInt2 = PuntaInt1 + Indice64;
						NomeVar = Lint1.Substring((Indice62) - 1);
						BuilderUtils.sprintf(ref Lint1, "PUSH @{0}{1}", PuntaInt2, NomeVar);
						BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
						Salta = true;
						break;
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
					Istr = Lint1;
				}
				if (!Salta)
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			// Pass 4 (st1.$$$ to the next file). PLC builds write tmpplc.$$$ so that the timing
			// pass can copy it to st3.$$$; other builds write st3.$$$ directly.
			if (IsPlcFile)
				Stream134 = new System.IO.StreamWriter("tmpplc.$$$");
			else
				Stream134 = new System.IO.StreamWriter("st3.$$$");
			Stream133 = new System.IO.StreamReader(NomeFile2);
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				Salta = false;
				while (true)
				{
					if (BuilderUtils.strncmp(Istr, "PUSH #", 6) != 0)
						break;
					Lint1 = Stream133.ReadLine();
					// Two immediate pushes followed by a JM.. jump are handed to ScriviLinee with
					// a condition code (NE 0, LE 1, GE 2, PE 3, LT 4, GT 5), which evaluates and
					// writes them. If the third line is not a jump, all three lines are copied
					// unchanged and the third is not tested again.
					if (BuilderUtils.strncmp(Lint1, "PUSH #", 6) == 0)
					{
						Lint31 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Lint31, "JM", 0))
						{
							if (BuilderUtils.StrNcmp(Lint31, "NE", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 0);
								Salta = true;
								break;
							}
							if (BuilderUtils.StrNcmp(Lint31, "LE", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 1);
								Salta = true;
								break;
							}
							if (BuilderUtils.StrNcmp(Lint31, "GE", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 2);
								Salta = true;
								break;
							}
							if (BuilderUtils.StrNcmp(Lint31, "GT", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 5);
								Salta = true;
								break;
							}
							if (BuilderUtils.StrNcmp(Lint31, "LT", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 4);
								Salta = true;
								break;
							}
							if (BuilderUtils.StrNcmp(Lint31, "PE", 2))
							{
								ScriviLinee(Istr, Lint1, Lint31, 3);
							}
						}
						else
						{
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
							BuilderUtils.fprintf(Stream134, "{0}\n", Lint31);
						}
						Salta = true;
						break;
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
					Istr = Lint1;
				}
				if (!Salta)
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			Indice66 = 0;
			Indice67 = 0;
			if (IsPlcFile)
			{
				Indice63 = 0;
				// Tempo has 20 buckets, so TotalScanTime and every #SCAN_TIME value must stay
				// below 20.
				for (; Indice63 <= TotalScanTime; Indice63 = Indice63 + 1)
				{
					Tempo[Indice63] = 0;
				}
				Indice63 = 0;
				Stream133 = new System.IO.StreamReader("tmpplc.$$$");
				Stream134 = new System.IO.StreamWriter("st3.$$$");
				while (true)
				{
					Istr = Stream133.ReadLine();
					if (Istr == null)
						break;
					// Costing starts at "LABEL $TASK" and stays on for the rest of the file.
					if (Istr == "LABEL $TASK")
						Indice67 = 1;
					if (Indice67 != 0)
					{
						// Type column: LONG 0, INT 1, CHAR 2, FLOAT 3, tested in that order so the
						// last match wins; "UINT" also matches INT. The column carries over to
						// later lines that name no type.
						PuntaInt = BuilderUtils.InStr(0, Istr, "LONG");
						if (PuntaInt != -1)
							Indice66 = 0;
						PuntaInt = BuilderUtils.InStr(0, Istr, "INT");
						if (PuntaInt != -1)
							Indice66 = 1;
						PuntaInt = BuilderUtils.InStr(0, Istr, "CHAR");
						if (PuntaInt != -1)
							Indice66 = 2;
						PuntaInt = BuilderUtils.InStr(0, Istr, "FLOAT");
						if (PuntaInt != -1)
							Indice66 = 3;
						// The mnemonic before the first space is costed. "#SCAN_TIME n" switches
						// to bucket n and "#END_SCAN" returns to bucket 0; neither directive line
						// is copied to st3.$$$.
						PuntaInt = BuilderUtils.InStr(0, Istr, " ");
						if (PuntaInt != -1)
						{
							BuilderUtils.strncpy(ref Lint1, Istr, ((PuntaInt) - 1));
							if (Lint1 == "#SCAN_TIME")
							{
								Lint1 = Istr.Substring(PuntaInt).Trim();
								Indice63 = ValueConverter.Val(Lint1);
								continue;
							}
							if (Lint1 == "#END_SCAN")
							{
								Indice63 = 0;
								continue;
							}
							Tempo[Indice63] = Tempo[Indice63] + CalcolaTempi(Lint1, Indice66);
						}
						else
						{
							Tempo[Indice63] = Tempo[Indice63] + CalcolaTempi(Istr, Indice66);
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
				}
				Stream133.Close();
				Stream134.Flush();
				Stream134.Close();
				// Writes one line per bucket, e.g. "PLCTASK,0,120".
				Stream134 = new System.IO.StreamWriter("PlcTime.$$$");
				PuntaInt = 0;
				for (; PuntaInt <= TotalScanTime; PuntaInt = PuntaInt + 1)
				{
					BuilderUtils.fprintf(Stream134, "PLCTASK,{0},{1}\n", PuntaInt, Tempo[PuntaInt]);
				}
				Stream134.Flush();
				Stream134.Close();
			}
			// Pass 6 (st3.$$$ to st4.$$$). Lines before the first PROPL/PROPF marker are copied
			// straight through.
			Stream133 = new System.IO.StreamReader("st3.$$$");
			Stream134 = new System.IO.StreamWriter("st4.$$$");
			Indice67 = 0;
			PunInt1 = 0;
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				// Lines from one PROPL/PROPF marker up to the next are buffered in TotalDefr and
				// reordered by Defrag. The tail buffered after the last marker is reordered and
				// flushed after the loop.
				if (Istr == "PROPL" || Istr == "PROPF")
					Indice67 = ((Indice67) + (1));
				if (Indice67 == 1)
					TotalDefr[PunInt1++] = Istr;
				if (Indice67 == 2)
				{
					PunInt1 = Defrag(PunInt1);
					Indice67 = 0;
					for (; Indice67 < PunInt1; Indice67 = ((Indice67) + (1)))
					{
						BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[Indice67]);
					}
					PunInt1 = 0;
					TotalDefr[PunInt1++] = Istr;
					Indice67 = 1;
				}
				if (Indice67 == 0)
				{
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
				}
			}
			// Flushes the tail buffered after the last marker. On an empty buffer Defrag returns 0
			// and nothing is written.
			PunInt1 = Defrag(PunInt1);
			Indice67 = 0;
			for (; Indice67 < PunInt1; Indice67 = ((Indice67) + (1)))
			{
				BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[Indice67]);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			OttLevel3(NomeFile);
		}
		/// <summary>
		/// Reads st4.$$$ and writes NomeFile, or st5.$$$ when VarCondivise is 1 so that OttLevel4
		/// can add protection markers.
		/// </summary>
		private void OttLevel3(string NomeFile)
		{
			int Indice67;
			int PunInt1;
			string Istr = "";
			bool Istr1 = false;
			if (VarCondivise == 1)
			{
				Stream133 = new System.IO.StreamReader("st4.$$$");
				Stream134 = new System.IO.StreamWriter("st5.$$$");
			}
			else
			{
				Stream133 = new System.IO.StreamReader("st4.$$$");
				Stream134 = new System.IO.StreamWriter(NomeFile);
			}
			Indice67 = 0;
			PunInt1 = 0;
			int PuntNL = -1;
			string PuntIstr = string.Empty;
			while (true)
			{
				try
				{
					Istr = Stream133.ReadLine();
					PuntNL++;
					PuntIstr = Istr;
					if (Istr == null)
						break;
					// The $_ISADDR marker is dropped and affects only the next line: if that line
					// is a VECT, letters 2 and 3 change, giving VETP.
					if (Istr == "$_ISADDR")
					{
						Istr1 = true;
						continue;
					}
					if (Istr1 && BuilderUtils.StrNcmp(Istr, "VECT", 0))
					{
						BuilderUtils.SetChar(ref Istr, 2, 'T');
						BuilderUtils.SetChar(ref Istr, 3, 'P');
					}
					Istr1 = false;
					// Here only PROPL splits segments, unlike pass 6, which also splits at PROPF;
					// each segment goes through DefragIf.
					if (Istr == "PROPL")
						Indice67 = ((Indice67) + (1));
					if (Indice67 == 1)
					{
						TotalDefr[PunInt1++] = Istr;
					}
					if (Indice67 == 2)
					{
						PunInt1 = DefragIf(PunInt1);
						Indice67 = 0;
						for (; Indice67 < PunInt1; Indice67 = ((Indice67) + (1)))
						{
							BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[Indice67]);
						}
						PunInt1 = 0;
						TotalDefr[PunInt1++] = Istr;
						Indice67 = 1;
					}
					if (Indice67 == 0)
					{
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
					}
				}
				catch (System.Exception e)
				{
					// PuntNL counts from 0 for the first line read, so the message shows the
					// zero-based index and text of the failing line.
					throw new System.ApplicationException("\nLine : " + PuntNL.ToString() + "\nCode : " + PuntIstr + "\n" + e.Message, e);
				}
			}
			PunInt1 = DefragIf(PunInt1);
			Indice67 = 0;
			for (; Indice67 < PunInt1; Indice67 = ((Indice67) + (1)))
			{
				BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[Indice67]);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			if (VarCondivise == 1)
				OttLevel4(NomeFile);
		}
		/// <summary>
		/// Reads st5.$$$ and writes the final NomeFile.
		/// </summary>
		private void OttLevel4(string NomeFile)
		{
			int PunInt1, PuntaInt;
			string Istr = "";
			string Lint31 = "";
			Stream133 = new System.IO.StreamReader("st5.$$$");
			Stream134 = new System.IO.StreamWriter(NomeFile);
			PunInt1 = 0;
			while (true)
			{
				Istr = Stream133.ReadLine();
				if (Istr == null)
					break;
				// From the ENDS line on, including it, the number after "@" up to the next comma
				// is taken as an address. Lines that touch a protected variable are wrapped in
				// _$PROT/_$UNPROT.
				if (Istr == "ENDS")
					PunInt1 = 1;
				if (PunInt1 == 1)
				{
					int iIdx2 = BuilderUtils.InStr(0, Istr, "@");
					if (iIdx2 != -1)
					{
						int Len2 = BuilderUtils.InStr(iIdx2, Istr, ",");
						BuilderUtils.strncpy(ref Lint31, Istr.Substring(iIdx2), ((Len2) - (iIdx2) - 1));
						Lint31 = Lint31.Trim();
						PuntaInt = ValueConverter.Val(Lint31);
						if (ContrSeProt(PuntaInt) != 0)
						{
							BuilderUtils.fprintf(Stream134, "_$PROT\n");
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
							BuilderUtils.fprintf(Stream134, "_$UNPROT\n");
							continue;
						}
					}
				}
				BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
		}
		/// <summary>
		/// Returns 1 when Addr falls inside any protected variable, else 0. Ranges are inclusive:
		/// Addr 200 with LenTot 4 covers 200 to 203.
		/// </summary>
		private int ContrSeProt(int Addr)
		{
			for (int Indice = 0; Indice < Nvar; Indice++)
			{
				if (ListVar[Indice].Prot != 0)
				{
					int Len = ((ListVar[Indice].LenTot) + (ListVar[Indice].Addr)) - 1;
					if (Addr >= ListVar[Indice].Addr && Addr <= Len)
						return 1;
				}
			}
			return 0;
		}
		/// <summary>
		/// Takes the buffer length and returns the new length. Fewer than two lines are returned
		/// unchanged.
		/// </summary>
		private int DefragIf(int Punt)
		{
			int Indice, Indice64;
			string Luint32 = string.Empty;
			string Lint1 = string.Empty;
			if (Punt < 2)
				return Punt;
			for (Indice = 0; Indice < Punt; Indice++)
			{
				// Only the first "LABEL $END_IF" in the buffer decides the result. If the line
				// before it jumps to that label, every line from the start through the label is
				// dropped and the rest moved to the front. With 6 lines and the label at index 3,
				// the call returns 2. Otherwise the buffer is unchanged.
				if (BuilderUtils.strncmp(TotalDefr[Indice], "LABEL $END_IF", 13) == 0)
				{
					Luint32 = TotalDefr[Indice].Substring(6);
					if (BuilderUtils.strncmp(TotalDefr[Indice - 1], "JM", 2) == 0)
					{
						Lint1 = TotalDefr[Indice - 1].Substring(5);
						if (Luint32 == Lint1)
						{
							int Indice63 = 0;
							for (Indice64 = Indice + 1;
									Indice64 < Punt;
									Indice64 = Indice64 + 1)
							{
								TotalDefr[Indice63++] = TotalDefr[Indice64];
							}
							return Punt - (Indice + 1);
						}
					}
					else
					{
						return Punt;
					}
				}
			}
			return Punt;
		}
		/// <summary>
		/// Linear search of the empty-routine names collected in pass 1; returns 1 on a match, else
		/// 0.
		/// </summary>
		private sbyte ContrCallObs(string Nome)
		{
			for (int Indice = 0; Indice < PuntLabelTolte; Indice++)
			{
				if (Nome == StruLabelTolte[Indice])
				{
					return 1;
				}
			}
			return 0;
		}
		/// <summary>
		/// Repeatedly finds "&amp;&amp;" directly followed by a JMPF and rewrites "A B &amp;&amp;
		/// JMPF L" into "A JMPF L B JMPF L", so the jump also tests the left operand before the
		/// right one runs. The line count stays the same, and the loop ends when no such pair is
		/// left.
		/// </summary>
		private int Defrag(int Punt)
		{
			while (true)
			{
				int N;
				bool Trovato = false;
				N = 0;
				while (N != Punt)
				{
					if (TotalDefr[((N) + (0))] == "&&" && BuilderUtils.strncmp(TotalDefr[((N) + (1))], "JMPF", 4) == 0)
					{
						int Indice;
						int Punt1 = 0;
						int Indice62 = ((N) + (0));
						// Walks back from the "&&" to the start of its right operand. Lines that
						// operator_index reports as operators (other than codes 21 and 22) add
						// one, pushes other than PUSX subtract one, and anything else is skipped.
						// For example, "PUSH c, PUSH d, >, &&" stops just before PUSH c.
						do
						{
							int k = operator_index(TotalDefr[Indice62]);
							if (k > 0 && k != 21 && k != 22)
							{
								Punt1 = ((Punt1) + (1));
								Indice62 = Indice62 - 1;
							}
							else if (TotalDefr[Indice62][0] == 'P' && TotalDefr[Indice62][1] == 'U' && TotalDefr[Indice62][2] == 'S')
							{
								if (TotalDefr[Indice62][3] == 'X')
								{
									Indice62 = ((Indice62) + (-1));
								}
								else
								{
									Indice62 = Indice62 - 1;
									Punt1 = ((Punt1) - (1));
								}
							}
							else
							{
								Indice62 = Indice62 - 1;
							}
						} while (Punt1 != 0);
						// SpostaUp deletes the "&&" so the JMPF moves to slot N. SpostaDown then
						// opens a slot before the operand, pushing the JMPF to N+1, and the JMPF
						// is copied into the opened slot.
						Indice = N + 1;
						SpostaUp(N, Punt);
						SpostaDown(Indice62 + 1, Punt);
						TotalDefr[((Indice62) + (1))] = TotalDefr[((Indice) + (0))];
						Trovato = true;
						break;
					}
					else
					{
						N = N + 1;
					}
				}
				if (!Trovato)
					break;
			}
			return Punt;
		}
		/// <summary>
		/// Deletes slot Punt1 by moving each later line down one place. It reads TotalDefr[Punt+1],
		/// so the buffer needs at least Punt+2 slots.
		/// </summary>
		private void SpostaUp(int Punt1, int Punt)
		{
			for (int Indice62 = Punt1; Indice62 <= Punt; Indice62 = ((Indice62) + (1)))
			{
				TotalDefr[((Indice62) + (0))] = TotalDefr[((Indice62) + (1))];
			}
		}
		/// <summary>
		/// Opens slot Punt1 by moving lines up one place. The old content of slot Punt is
		/// overwritten, so the caller frees that slot first, as Defrag does with SpostaUp.
		/// </summary>
		private void SpostaDown(int Punt1, int Punt)
		{
			for (int Indice62 = Punt; Indice62 >= Punt1; Indice62 = ((Indice62) + (-1)))
			{
				TotalDefr[((Indice62) + (0))] = TotalDefr[((Indice62) + (-1))];
			}
		}
		/// <summary>
		/// Returns the time of the first IstrTempi entry named Istr in column Spunt, or 0 for an
		/// unknown instruction.
		/// </summary>
		private int CalcolaTempi(string Istr, int Spunt)
		{
			for (int Indice62 = 0; Indice62 < NistrTempi; Indice62 = ((Indice62) + (1)))
			{
				if (Istr == IstrTempi[Indice62].Nome)
				{
					return IstrTempi[Indice62].Tempo[((Spunt) + (0))];
				}
			}
			return 0;
		}
		/// <summary>
		/// Returns 0 when parentheses outside double-quoted text balance, else -1. A ')' inside
		/// quotes is ignored. "a)(" fails because the count goes negative at ')'.
		/// </summary>
		private int SintaxControl(string Lint)
		{
			int Punt;
			int ContC2 = 1;
			Punt = 0;
			int k = 0;
			while (true)
			{
				if (Punt < 0)
				{
					return -1;
				}
				if (k == Lint.Length)
					break;
				if (Lint[k] == '"')
				{
					if (ContC2 != 0)
					{
						ContC2 = 0;
					}
					else
					{
						ContC2 = 1;
					}
				}
				if (ContC2 != 0 && Lint[k] == '(')
				{
					Punt = Punt + 1;
				}
				if (ContC2 != 0 && Lint[k] == ')')
				{
					Punt = Punt - 1;
				}
				k = k + 1;
			}
			if (Punt != 0)
			{
				return -1;
			}
			return 0;
		}
		/// <summary>
		/// Lint and Lint1 are the two immediate pushes and Lint2 is the conditional jump; lines are
		/// read ahead from Stream133 as needed.
		/// </summary>
		private void ScriviLinee(string Lint, string Lint1, string Lint2, int Cond)
		{
			int Pos;
			string Istr = string.Empty;
			int Indice63, Indice64;
			string Luint32 = string.Empty;
			string Lint31 = string.Empty;
			string Luint = string.Empty;
			bool Salta;
			// If either push mentions FLOAT, nothing is folded and the three lines are written
			// unchanged at the end.
			Pos = BuilderUtils.InStr(6, Lint, "FLOAT");
			if (Pos == -1)
			{
				Pos = BuilderUtils.InStr(6, Lint1, "FLOAT");
				if (Pos == -1)
				{
					Pos = BuilderUtils.InStr(6, Lint, ",");
					BuilderUtils.strncpy(ref Istr, Lint.Substring(6), ((Pos) - (7)));
					Indice63 = ValueConverter.Val(Istr);
					Pos = BuilderUtils.InStr(6, Lint1, ",");
					BuilderUtils.strncpy(ref Istr, Lint1.Substring(6), ((Pos) - (7)));
					Indice64 = ValueConverter.Val(Istr);
					BuilderUtils.sprintf(ref Luint32, "LABEL {0}", Lint2.Substring(5));
					// Salta means the jump would be taken. For example, PUSH #3 and PUSH #5 with
					// JMNE give 3 != 5, so the jump is taken. Unknown codes return without writing
					// anything.
					switch (Cond)
					{
						case 0:
							Salta = Indice63 != Indice64;
							break;
						case 1:
							Salta = Indice63 <= Indice64;
							break;
						case 2:
							Salta = Indice63 >= Indice64;
							break;
						case 3:
							Salta = Indice63 == Indice64;
							break;
						case 4:
							Salta = Indice63 < Indice64;
							break;
						case 5:
							Salta = Indice63 > Indice64;
							break;
						case 6:
							Salta = (Indice63 & Indice64) == 0;
							break;
						case 7:
							Salta = (Indice63 | Indice64) == 0;
							break;
						default:
							return;
					}
					// When the jump is taken, everything up to and including the target label is
					// read and discarded.
					if (Salta)
					{
						while (true)
						{
							if (Lint == Luint32)
							{
								break;
							}
							Lint = Stream133.ReadLine();
						}
						return;
					}
					// When it is not taken, the suffix after the jump's label prefix is used to
					// build this construct's else label. "JMNE $_ELSE5" gives "LABEL $_ELSE5", and
					// "JMNE $END_IF5" gives the same.
					Pos = BuilderUtils.InStr(0, Lint2, "$_ELSE");
					if (Pos == -1)
					{
						BuilderUtils.sprintf(ref Lint31, "LABEL $_ELSE{0}", Lint2.Substring(12));
					}
					else
					{
						BuilderUtils.sprintf(ref Lint31, "LABEL $_ELSE{0}", Lint2.Substring(11));
					}
					// Pos is now non-negative only when the target is an else label; in that case
					// the "JMP $END_IF n" ending the then-branch is also dropped.
					Pos = BuilderUtils.InStr(0, Luint32, "$_ELSE");
					if (Pos != -1)
					{
						BuilderUtils.sprintf(ref Luint, "JMP $END_IF{0}", Lint2.Substring(11));
					}
					// Copies the fall-through code up to and including the target label, skipping
					// the else label.
					while (true)
					{
						if (Lint == Luint32)
						{
							break;
						}
						else
						{
							Lint = Stream133.ReadLine();
							if (Pos != -1)
							{
								if (Lint == Luint)
								{
									continue;
								}
							}
						}
						if (Lint != Lint31)
						{
							BuilderUtils.fprintf(Stream134, "{0}\n", Lint);
						}
					}
					// If the target was the else label, the else branch is read and discarded
					// through "LABEL $END_IF n", which is dropped as well.
					if (Pos != -1)
					{
						BuilderUtils.sprintf(ref Luint32, "LABEL $END_IF{0}", Lint2.Substring(11));
					}
					else
					{
						return;
					}
					do
					{
						Lint = Stream133.ReadLine();
					} while (Lint != Luint32);
					return;
				}
			}
			BuilderUtils.fprintf(Stream134, "{0}\n", Lint);
			BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
			BuilderUtils.fprintf(Stream134, "{0}\n", Lint2);
		}
	}
}
