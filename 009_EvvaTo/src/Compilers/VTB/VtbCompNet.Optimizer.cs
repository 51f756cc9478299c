/*
 * Rewrites a compiled instruction listing through a chain of text passes, each reading one
 * temporary file and writing the next. OttLevel2 runs five passes (st1, st2, st1 again, tmpplc or
 * st3, st4) and then calls OttLevel3, which calls OttLevel4 when VarCondivise is 1; whichever
 * stage runs last writes over NomeFile. Most passes look at one to three consecutive lines and
 * merge short patterns into combined instructions or drop redundant lines. Later passes buffer
 * blocks in the shared TotalDefr array and reorder them through Defrag and DefragIf. Stream133 and
 * Stream134 are shared fields reopened for each pass, and pass one fills StruLabelTolte for pass
 * two, so the passes must run strictly in this order.
 */
using System;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Compilers.VTB
{
	public partial class VtbCompNet {
		/// <summary>
		/// Reads the listing in NomeFile. PuntStackSize is reset below, so FUNCTION lines take
		/// StackSize entries from the first one onward, in the order they appear.
		/// </summary>
		void OttLevel2(string NomeFile) {
			int UnaVolta;
			// One time total per scan slot, used only by the PLC timing pass, so TotalScanTime and
			// every #SCAN_TIME value must stay below 20.
			int[] TempoCiclo = new int[20];
			string Istr = string.Empty;
			string NomeFileSt = string.Empty;
			string Istr1 = string.Empty;
			string Istr2 = string.Empty;
			string Istr3 = string.Empty;
			string Nome = string.Empty;
			int Spunt, Spunt1, ElCopia;
			int XSpunt1;
			string StrNum = "";
			int NumIdent;
			int NumIdentTot;
			int VarMmove;
			int n, c, z, ret;
			string MemCopy = string.Empty;
			int PuntFunc;
			bool prosegui = false;
			PuntStackSize = 0;
			// Istr holds the st1 path until pass four has read it back; the timing pass later
			// reuses Istr for opcodes.
			Istr = GetFilePath("st1.$$$");
			NomeFileSt = GetFilePath("st2.$$$");
			Stream133 = new StreamReader(NomeFile);
			Stream134 = new StreamWriter(Istr);
			// Pass one output begins with the string table between STRING and ENDS, one AreaString
			// entry per line prefixed by a double quote. OttLevel4 relies on ENDS to find where
			// the code starts.
			BuilderUtils.fprintf(Stream134, "STRING\n");
			for (c = 0; c < PuntAreaString; c++) {
				MemCopy = "\"" + AreaString[c];
				BuilderUtils.fprintf(Stream134, "{0}\n", MemCopy);
			}
			BuilderUtils.fprintf(Stream134, "ENDS\n");
		lleg:
			while ((Istr1 = Stream133.ReadLine()) != null) {
				// The inner loop re-examines the current line after a pattern fails, so a
				// lookahead line already read is never lost; break falls through to the plain
				// write below.
				while (true) {
					prosegui = false;
					// A label whose very next line is RETURN is dropped together with that RETURN,
					// and its name (the text after "LABEL ") is saved so pass two can drop CALLs
					// to it. Labels with '$' right after the prefix are kept, and at most 500
					// names are recorded.
					if (BuilderUtils.strncmp(Istr1, "LABEL", 5) == 0 && PuntLabelTolte < 500 && Istr1[6] != '$') {//STRANO MA VERO
						Istr2 = Stream133.ReadLine();
						UnaVolta = 0;
						if (BuilderUtils.strncmp(Istr2, "RETURN", 6) == 0) {
							StruLabelTolte[PuntLabelTolte++] = Istr1.Substring(6);
							goto lleg;
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
						Istr1 = Istr2;
						continue;
					}
					// A FUNCTION header becomes a LABEL line followed by a _$STACK_SIZE directive
					// holding the next StackSize value.
					if (BuilderUtils.strncmp(Istr1, "FUNCTION ", 9) == 0) {
						BuilderUtils.fprintf(Stream134, "LABEL {0}\n", Istr1.Substring(8));
						BuilderUtils.fprintf(Stream134, "_$STACK_SIZE {0}\n", StackSize[PuntStackSize++]);
						goto lleg;
					}
					// PUSB followed by PUSH #1 and "=" collapses to the PUSB alone; with PUSH #0
					// it becomes PUSN. Otherwise the PUSB is written, and the lines already read
					// go to the PUSH check, with prosegui saying Istr2 is already loaded.
					if (BuilderUtils.strncmp(Istr1, "PUSB @", 6) == 0) {
						Istr2 = Stream133.ReadLine();
						UnaVolta = 0;
						if (BuilderUtils.strncmp(Istr2, "PUSH #0,", 8) == 0) {
							UnaVolta = 1;
						}
						if (BuilderUtils.strncmp(Istr2, "PUSH #1,", 8) == 0 || UnaVolta == 1) {
							Istr3 = Stream133.ReadLine();
							if (BuilderUtils.StrNcmp(Istr3, "=", 0)) {
								if (UnaVolta != 0) {//PUSB @1206,,CI2
									BuilderUtils.SetChar(ref Istr1, 3, 'N');
								}
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
								goto lleg;
							} else {
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
								Istr1 = Istr2;
								Istr2 = Istr3;
								prosegui = true;
							}
						} else {
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
							Istr1 = Istr2;
						}
					}
					// The non-short-circuit | evaluates both sides; prosegui covers a PUSH line
					// moved here from the PUSB case whose successor is already in Istr2.
					if (BuilderUtils.StrNcmp(Istr1, "PUSH", 0) | prosegui) {
						if (!prosegui) {
							Istr2 = Stream133.ReadLine();
						}
						// An immediate push followed by NEG folds into one negative immediate:
						// "PUSH #5,..." then NEG becomes "PUSH #-5,...". A push that is not
						// immediate is written, and the NEG is re-examined.
						if (Istr2 == "NEG") {
							if (BuilderUtils.StrNcmp(Istr1, " #", 4)) {
								BuilderUtils.fprintf(Stream134, "PUSH #-{0}\n", Istr1.Substring(6));
								goto lleg;
							} else {
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
								Istr1 = Istr2;
							}
						} else {
							// A push followed by a char or int conversion becomes PUSW, and the
							// conversion line is dropped.
							if (Istr2 == "CVCHAR" || Istr2 == "CVUCHAR" || Istr2 == "CVINT" || Istr2 == "CVUINT") {
								BuilderUtils.SetChar(ref Istr1, 0, 'P');
								BuilderUtils.SetChar(ref Istr1, 1, 'U');
								BuilderUtils.SetChar(ref Istr1, 2, 'S');
								BuilderUtils.SetChar(ref Istr1, 3, 'W');
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
								goto lleg;
							} else {
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
								Istr1 = Istr2;
							}
						}
						// Any other successor is re-examined from the top of the inner loop as the
						// new current line.
						continue;
					}
					// A "!" before JMPV or JMPF is removed by swapping the jump's fourth character
					// between V and F.
					if (Istr1 == "!") {//not
						Istr2 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
							if (Istr2[3] == 'V') {
								BuilderUtils.SetChar(ref Istr2, 3, 'F');
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
								goto lleg;
							}
							if (Istr2[3] == 'F') {
								BuilderUtils.SetChar(ref Istr2, 3, 'V');
								BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
								goto lleg;
							}
						}
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
						Istr1 = Istr2;
					} else {
						break;
					}
				}
				BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			//OTT2
			Stream134 = new StreamWriter(NomeFileSt);
			Stream133 = new StreamReader(Istr);
		lleg1:
			while ((Istr1 = Stream133.ReadLine()) != null) {
				// Pass two, st1 to st2. ASSISS becomes ASSIGN (characters 4 and 5 set to G and N).
				// When it is followed by PROP and then a PUSH of the same operand text, all three
				// lines are dropped. If the file ends right after PROP, the ASSIGN and PROP are
				// written and the loop ends.
				if (BuilderUtils.strncmp(Istr1, "ASSISS", 6) == 0) {
					BuilderUtils.sprintf(ref StrNum, "PUSH{0}", Istr1.Substring(6));
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.strncmp(Istr2, "PROP", 4) == 0) {
						Istr3 = Stream133.ReadLine();
						if (Istr3 == null) {
							BuilderUtils.SetChar(ref Istr1, 4, 'G');
							BuilderUtils.SetChar(ref Istr1, 5, 'N');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							continue;
						}
						n = Istr3.Length;
						if (Istr3 == StrNum) {
							continue;//Elimina l'assegnazione
						}
						BuilderUtils.SetChar(ref Istr1, 4, 'G');
						BuilderUtils.SetChar(ref Istr1, 5, 'N');
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
						Istr1 = Istr3;
					} else {
						BuilderUtils.SetChar(ref Istr1, 4, 'G');
						BuilderUtils.SetChar(ref Istr1, 5, 'N');
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
						Istr1 = Istr2;
					}
				}
			ctrl1:
				if (Istr1 == "=") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 2, 'N');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					// No jump follows, so the operator is written, and the next line is re-tested
					// from ctrl1, which skips the ASSISS check.
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else if (Istr1 == "<>") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 2, 'N');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else if (Istr1 == "<") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 2, 'L');
							BuilderUtils.SetChar(ref Istr2, 3, 'T');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 2, 'G');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else if (Istr1 == "<=") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 2, 'L');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 2, 'G');
							BuilderUtils.SetChar(ref Istr2, 3, 'T');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else if (Istr1 == ">") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 2, 'G');
							BuilderUtils.SetChar(ref Istr2, 3, 'T');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 2, 'L');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else if (Istr1 == ">=") {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr2, "JMP", 0)) {
						if (Istr2[3] == 'V') {
							BuilderUtils.SetChar(ref Istr2, 2, 'G');
							BuilderUtils.SetChar(ref Istr2, 3, 'E');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
						if (Istr2[3] == 'F') {
							BuilderUtils.SetChar(ref Istr2, 2, 'L');
							BuilderUtils.SetChar(ref Istr2, 3, 'T');
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
							goto lleg1;
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
				} else {
					// Calls to labels dropped in pass one are removed, matching the text after
					// "CALL " against StruLabelTolte.
					if (BuilderUtils.strncmp(Istr1, "CALL", 4) == 0) {
						if (ContrCallObs(Istr1.Substring(5)) > 0) {
							continue;						////Elimina la chiamata alle funzioni ripetute
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					goto lleg1;
				}
				goto ctrl1;
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			Stream134 = new StreamWriter(Istr);
			Stream133 = new StreamReader(NomeFileSt);
		lleg2:
			while ((Istr1 = Stream133.ReadLine()) != null) {
		ctrl2:
				if (BuilderUtils.strncmp(Istr1, "PUSH #", 6) == 0) {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.StrNcmp(Istr1, "0,", 6)) {
						if (BuilderUtils.strncmp(Istr2, "PUSX", 4) == 0) {//PUSH #0,,Cn -> PUSY Cn
							BuilderUtils.sprintf(ref Istr1, "PUSY{0}", Istr2.Substring(4));
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
							goto lleg2;
						} else if (BuilderUtils.strncmp(Istr2, "ASSIGP", 6) == 0) {
							BuilderUtils.sprintf(ref Istr1, "ASSIGY{0}", Istr2.Substring(6));
							BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
							goto lleg2;
						}
					}
					// A constant index followed by VECT becomes a direct PUSH of the element
					// address. Element size is 2 for INT/UIN, 4 for LON/ULO, LenFloat for FLO and
					// 1 otherwise; it is 18 when Seg1 is '4'. Example: index 3, INT elements, base
					// @100 gives 3*2=6, so the output is "PUSH @106" followed by the VECT line's
					// tail from its first comma.
					if (BuilderUtils.strncmp(Istr2, "VECT", 4) == 0) {
						Spunt = BuilderUtils.InStr(0, Istr2, ",");
						char Seg1 = Istr2[Spunt];
						Spunt1 = Spunt;
						Spunt = BuilderUtils.InStr(Spunt1 + 1, Istr2, ",");
						Nome = Istr2.Substring(Spunt, 3);
						NumIdent = 1;
						if (Nome == "INT" || Nome == "UIN") {
							NumIdent = 2;
						}
						if (Nome == "LON" || Nome == "ULO") {
							NumIdent = 4;
						}
						if (Nome == "FLO") {
							NumIdent = LenFloat;
						}
						if (Seg1 == '4') {
							NumIdent = 18;
						}
						ElCopia = BuilderUtils.InStr(0, Istr1, ",");
						BuilderUtils.strncpy(ref Nome, Istr1.Substring(6), ElCopia - 7);
						NumIdentTot = ValueConverter.Val(Nome) * NumIdent;
						ElCopia = Spunt1;
						Spunt1 = BuilderUtils.InStr(0, Istr2, "@");
						BuilderUtils.strncpy(ref Nome, Istr2.Substring(Spunt1), ElCopia - Spunt1 - 1);
						VarMmove = ValueConverter.Val(Nome);

						// When VediSeStru accepts the base address, the offset is the bare index:
						// in the example, 3 instead of 6, giving @103.
						if (VediSeStru(VarMmove)) {
							NumIdentTot = NumIdentTot / NumIdent;
						}
						XSpunt1 = VarMmove + NumIdentTot;
						MemCopy = Istr2.Substring(ElCopia - 1);
						BuilderUtils.sprintf(ref Istr2, "PUSH @{0}{1}", XSpunt1, MemCopy);
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
						goto lleg2;
					}
					// The push cannot be folded, so it is written and the line after it is tested
					// as a new candidate.
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
					goto ctrl2;
				}
				BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			// PLC sources go to tmpplc first so the timing pass can copy them into st3; all other
			// sources go to st3 directly.
			if (IsPlcFile) {
				Stream134 = new StreamWriter(GetFilePath("tmpplc.$$$"));
			} else {
				Stream134 = new StreamWriter(GetFilePath("st3.$$$"));
			}
			Stream133 = new StreamReader(Istr);
		lleg3:
			while ((Istr1 = Stream133.ReadLine()) != null) {
		ctrl3:
				if (BuilderUtils.strncmp(Istr1, "PUSH #", 6) == 0) {
					Istr2 = Stream133.ReadLine();
					if (BuilderUtils.strncmp(Istr2, "PUSH #", 6) == 0) {
						Istr3 = Stream133.ReadLine();
						if (BuilderUtils.StrNcmp(Istr3, "JM", 0)) {
							if (BuilderUtils.StrNcmp(Istr3, "NE", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 0);
							} else if (BuilderUtils.StrNcmp(Istr3, "LE", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 1);
							} else if (BuilderUtils.StrNcmp(Istr3, "GE", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 2);
							} else if (BuilderUtils.StrNcmp(Istr3, "GT", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 5);
							} else if (BuilderUtils.StrNcmp(Istr3, "LT", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 4);
							} else if (BuilderUtils.StrNcmp(Istr3, "PE", 2)) {
								ScriviLinee(Istr1, Istr2, Istr3, 3);
							}
							goto lleg3;
						}
						// The third line is not a jump, so all three lines are written unchanged,
						// and the third is not re-tested.
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr2);
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr3);
						goto lleg3;
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
					Istr1 = Istr2;
					goto ctrl3;
				}
				BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			n = 0;
			z = 0;
			if (IsPlcFile) {//CALCOLO DEI TEMPI DEI TASK PRMANENTI
				// Timing pass. From the first "LABEL $TASK" line onward, each line's cost is added
				// to the current scan slot c, which starts at 0.
				c = 0;
				for (; c <= TotalScanTime; c++) {
					TempoCiclo[c] = 0;
				}
				c = 0;
				Stream133 = new StreamReader(GetFilePath("tmpplc.$$$"));
				Stream134 = new StreamWriter(GetFilePath("st3.$$$"));
				while ((Istr1 = Stream133.ReadLine()) != null) {
					if (Istr1 == "LABEL $TASK") {
						z = 1;
					}
					if (z != 0) {
						// The type column n comes from the last keyword found on the line, checked
						// in the order LONG, INT, CHAR, FLOAT; UINT lines therefore match INT. A
						// line with none of these keeps the previous line's column.
						ret = BuilderUtils.InStr(0, Istr1, "LONG");
						if (ret != -1) {
							n = 0;
						}
						ret = BuilderUtils.InStr(0, Istr1, "INT");
						if (ret != -1) {
							n = 1;
						}
						ret = BuilderUtils.InStr(0, Istr1, "CHAR");
						if (ret != -1) {
							n = 2;
						}
						ret = BuilderUtils.InStr(0, Istr1, "FLOAT");
						if (ret != -1) {
							n = 3;
						}
						// The opcode is the text before the first space. #SCAN_TIME switches the
						// slot to its numeric argument and #END_SCAN resets it to 0; neither
						// directive is copied into st3.
						ret = BuilderUtils.InStr(0, Istr1, " ");
						if (ret != -1) {
							BuilderUtils.strncpy(ref Istr, Istr1, ret - 1);
							if (Istr == "#SCAN_TIME") {
								Istr = Istr1.Substring(ret).Trim();
								c = ValueConverter.Val(Istr);
								continue;
							}
							if (Istr == "#END_SCAN") {
								c = 0;
								continue;
							}
							TempoCiclo[c] = TempoCiclo[c] + CalcolaTempi(Istr, n);
						} else {
							TempoCiclo[c] = TempoCiclo[c] + CalcolaTempi(Istr1, n);
						}
					}
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
				}
				Stream133.Close();
				Stream134.Flush();
				Stream134.Close();
				// Writes one PLCTASK line per slot, from 0 to TotalScanTime, with its accumulated
				// time.
				Stream134 = new StreamWriter(GetFilePath("PlcTime.$$$"));
				ret = 0;
				for (; ret <= TotalScanTime; ret++) {
					BuilderUtils.fprintf(Stream134, "PLCTASK,{0},{1}\n", ret, TempoCiclo[ret]);
				}
				Stream134.Flush();
				Stream134.Close();
			}
			// Pass five. Lines before the first PROPL or PROPF pass straight through. From then
			// on, lines are buffered in TotalDefr; each marker flushes the buffer through Defrag
			// and starts a new buffer with itself, so z stays 1 after the first marker.
			Stream133 = new StreamReader(GetFilePath("st3.$$$"));
			Stream134 = new StreamWriter(GetFilePath("st4.$$$"));
			z = 0;
			PuntFunc = 0;
			while ((Istr1 = Stream133.ReadLine()) != null) {
				if (Istr1 == "PROPL" || Istr1 == "PROPF") {
					z++;
				}
				if (z == 1) {
					TotalDefr[PuntFunc++] = Istr1;
				}
				if (z == 2) {
					PuntFunc = Defrag(PuntFunc);
					z = 0;
					for (; z < PuntFunc; z++) {
						BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[z]);
					}
					PuntFunc = 0;
					TotalDefr[PuntFunc++] = Istr1;
					z = 1;
				}
				if (z == 0) {
					BuilderUtils.fprintf(Stream134, "{0}\n", Istr1);
				}
			}
			// Flushes the final block, which ends at end of file rather than at a marker.
			PuntFunc = Defrag(PuntFunc);
			z = 0;
			for (; z < PuntFunc; z++) {
				BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[z]);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			OttLevel3(NomeFile);
		}
		/// <summary>
		/// Sixth pass over st4, with the same block buffering but split only on PROPL and run
		/// through DefragIf. Output goes straight to NomeFile unless shared variables need
		/// OttLevel4.
		/// </summary>
		void OttLevel3(string NomeFile) {
			int z, PuntFunc;
			string Istr = "";
			bool macroNO = false;
			if (VarCondivise == 1) {
				Stream133 = new StreamReader(GetFilePath("st4.$$$"));
				Stream134 = new StreamWriter(GetFilePath("st5.$$$"));
			} else {
				Stream133 = new StreamReader(GetFilePath("st4.$$$"));
				Stream134 = new StreamWriter(NomeFile);
			}
			z = 0;
			PuntFunc = 0;
			int linenumber = -1;
			string instrprec = string.Empty;
			while (true) {
				try {
					Istr = Stream133.ReadLine();
					linenumber++;
					instrprec = Istr;
					if (Istr == null) {
						break;
					}
					// A $_ISADDR line is removed and only marks the next line: if that line starts
					// with VECT, its characters 2 and 3 become T and P. The flag is cleared after
					// any line.
					if (Istr == "$_ISADDR") {
						macroNO = true;
						continue;
					}
					if (macroNO && BuilderUtils.StrNcmp(Istr, "VECT", 0)) {
						BuilderUtils.SetChar(ref Istr, 2, 'T');
						BuilderUtils.SetChar(ref Istr, 3, 'P');
					}
					macroNO = false;
					if (Istr == "PROPL") {
						z++;
					}
					if (z == 1) {
						TotalDefr[PuntFunc++] = Istr;
					}
					if (z == 2) {
						PuntFunc = DefragIf(PuntFunc);
						z = 0;
						for (; z < PuntFunc; z++) {
							BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[z]);
						}
						PuntFunc = 0;
						TotalDefr[PuntFunc++] = Istr;
						z = 1;
					}
					if (z == 0) {
						BuilderUtils.fprintf(Stream134, "{0}\n", Istr);
					}
				} catch (Exception ex) {
					throw new ApplicationException("\nLine : " + linenumber + "\nCode : " + instrprec + "\n" + ex.Message, ex);
				}
			}
			PuntFunc = DefragIf(PuntFunc);
			z = 0;
			for (; z < PuntFunc; z++) {
				BuilderUtils.fprintf(Stream134, "{0}\n", TotalDefr[z]);
			}
			Stream133.Close();
			Stream134.Flush();
			Stream134.Close();
			if (VarCondivise == 1) {
				OttLevel4(NomeFile);
			}
		}
		void OttLevel4(string NomeFile) {
			int z, i;
			string Istr = "";
			string Nome = "";
			Stream133 = new StreamReader(GetFilePath("st5.$$$"));
			Stream134 = new StreamWriter(NomeFile);
			z = 0;
			while ((Istr = Stream133.ReadLine()) != null) {
				if (Istr == "ENDS") {
					z = 1;
				}
				if (z == 1) {
					// The address is the text from the @ to the next comma, trimmed and converted
					// with ValueConverter.Val.
					int spunt = BuilderUtils.InStr(0, Istr, "@");
					if (spunt != -1) {
						int ElCopia = BuilderUtils.InStr(spunt, Istr, ",");
						BuilderUtils.strncpy(ref Nome, Istr.Substring(spunt), ElCopia - spunt - 1);
						Nome = Nome.Trim();
						i = ValueConverter.Val(Nome);
						if (ContrSeProt(i) != 0) {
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
		int ContrSeProt(int Addr) {//Controlla se l'indirizzo passato corrisponde ad un indirizzo di una variabile condivisa
			int c = 0;//che da linguaggio ad alto livello non devono essere visibili.
			// A match covers Addr through Addr+LenTot-1: a protected variable at 200 with LenTot 4
			// covers 200 to 203.
			for (; c < Nvar; ) {
				if (ListVar[c].Prot != 0) {
					int i = ListVar[c].LenTot + ListVar[c].Addr - 1;
					if (Addr >= ListVar[c].Addr && Addr <= i) {
						return 1;
					}
				}
				c++;
			}
			return 0;
		}
		/// <summary>
		/// Finds the first LABEL $END_IF whose preceding line is a jump; a jump to a different
		/// label lets the search go on. If the jump's target (text from index 5) equals the label
		/// name (text from index 6), all lines up to and including the label are discarded and the
		/// rest moved to the front. Example: Punt 6 with the label at index 3 returns 2. A non-jump
		/// before the label returns Punt unchanged.
		/// </summary>
		int DefragIf(int Punt) {
			int i, z, z1;
			string Nome1 = string.Empty;
			string Nome2 = string.Empty;
			if (Punt < 2) {
				return Punt;
			}
			for (i = 0; i < Punt; i++) {
				if (BuilderUtils.strncmp(TotalDefr[i], "LABEL $END_IF", 13) == 0) {
					Nome1 = TotalDefr[i].Substring(6);
					if (BuilderUtils.strncmp(TotalDefr[i - 1], "JM", 2) == 0) {
						Nome2 = TotalDefr[i - 1].Substring(5);
						if (Nome1 == Nome2) {
							z1 = 0;
							for (z = i + 1; z < Punt; ) {
								TotalDefr[z1++] = TotalDefr[z];
								z++;
							}
							return Punt - (i + 1);
						}
					} else {
						return Punt;
					}
				}
			}
			return Punt;
		}
		/// <summary>
		/// Returns 1 when Nome is one of the labels pass one removed, and 0 otherwise.
		/// </summary>
		sbyte ContrCallObs(string Nome) {
			int c;
			for (c = 0; c < PuntLabelTolte; c++) {
				if (Nome == StruLabelTolte[c]) {
					return 1;
				}
			}
			return 0;
		}
		/// <summary>
		/// Rewrites each "&amp;&amp;" directly followed by a JMPF: the &amp;&amp; is removed, and a
		/// copy of the JMPF is inserted before the code that the backward walk marks as the
		/// &amp;&amp; operand. For example, "A, B, &amp;&amp;, JMPF L" becomes "A, JMPF L, B, JMPF
		/// L". The line count is unchanged, and scanning restarts from index 0 after each rewrite.
		/// </summary>
		int Defrag(int Punt) {
		lleg:
			int i = 0;
			for (; i != Punt; ) {
				if (TotalDefr[i] == "&&" && BuilderUtils.strncmp(TotalDefr[i + 1], "JMPF", 4) == 0) {
					int v;
					int ch = 0;
					int h = i;
					// Walks back from the &&. Each operator_index result above 0, other than 21
					// and 22, adds one pending operand, and each PUS line except PUSX removes one.
					// The walk stops when the count is zero, leaving h just before the operand's
					// first line.
					do {
						int y = operator_index(TotalDefr[h]);
						if (y > 0 && y != 21 && y != 22) {
							ch++;
							h--;
							continue;
						}
						if (TotalDefr[h][0] == 'P' && TotalDefr[h][1] == 'U' && TotalDefr[h][2] == 'S') {
							if (TotalDefr[h][3] == 'X') {
								h--;
								continue;
							} else {
								h--;
								ch--;
								continue;
							}
						}
						h--;
					} while (ch != 0);
					// SpostaUp removes the &&, so the JMPF moves to index i. SpostaDown then opens
					// a slot at h+1, which shifts that JMPF to index v, and its text is copied
					// into the slot.
					v = i + 1;
					SpostaUp(i, Punt);
					SpostaDown(h + 1, Punt);
					TotalDefr[h + 1] = TotalDefr[v];
					goto lleg;
				}
				i++;
			}
			return Punt;
		}
		/// <summary>
		/// Shifts TotalDefr[Punt1+1..Punt+1] one place left. It reads one slot past Punt, so the
		/// array needs room beyond the block.
		/// </summary>
		void SpostaUp(int Punt1, int Punt) {
			for (int i = Punt1; i <= Punt; ) {
				TotalDefr[i] = TotalDefr[i + 1];
				i++;
			}
		}
		/// <summary>
		/// Shifts TotalDefr[Punt1-1..Punt-1] one place right, writing index Punt and leaving slot
		/// Punt1 free to overwrite.
		/// </summary>
		void SpostaDown(int Punt1, int Punt) {
			for (int i = Punt; i >= Punt1; ) {
				TotalDefr[i] = TotalDefr[i - 1];
				i--;
			}
		}
		/// <summary>
		/// Looks up the opcode in IstrTempi by exact name and returns its time for column Spunt (0
		/// LONG, 1 INT, 2 CHAR, 3 FLOAT). Unknown opcodes cost 0.
		/// </summary>
		int CalcolaTempi(string Istr, int Spunt) {
			for (int c = 0; c < NistrTempi; ) {
				if (Istr == IstrTempi[c].Nome) {
					return IstrTempi[c].Tempo[Spunt];
				}
				c++;
			}
			return 0;
		}
		/// <summary>
		/// Returns 0 when the parentheses in Lint balance, ignoring any inside double-quoted text.
		/// It returns -1 when they do not, or when a ')' comes before its '('. Examples: f(a) gives
		/// 0, f(")") gives 0 because the quoted ) is skipped, and )( gives -1.
		/// </summary>
		int SintaxControl(string Lint) {
			int ap;
			int python = 1;
			ap = 0;
			for (int cagnet = 0; ; ) {
				// This check runs before the end test, so a count that goes negative on the last
				// character is still caught.
				if (ap < 0) {
					return -1;
				}
				if (cagnet == Lint.Length) {
					break;
				}
				if (Lint[cagnet] == '"') {
					if (python != 0) {
						python = 0;
					} else {
						python = 1;
					}
				}
				if (python != 0 && Lint[cagnet] == '(') {
					ap++;
				}
				if (python != 0 && Lint[cagnet] == ')') {
					ap--;
				}
				cagnet++;
			}
			if (ap != 0) {
				return -1;
			}
			return 0;
		}
	}
}
