/*
 * Links a list of modules into code images, driven by text files in the application folder.
 * Scanner reads mem.cfg for region base addresses, then walks list.cmd: ABS, ABL, OVL and DLF
 * entries are processed by compila_modulo from their .OBJ file into the shared codice buffer and
 * written out as a .COD hex listing and an .srec file, while COD entries only read addresses back
 * from an existing .COD. A second pass over list.cmd reads each module's .ext file of
 * still-unresolved references and patches the found addresses directly into that module's .COD
 * text. Most state is static (pc, start, codice and the open writers) and is shared with the asm_
 * helpers, so modules must be handled one at a time in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Linkers.ColdFire
{
	public class NorvaVan32Net
	{
		public static string versione = "PXCODNET32 v. 1.0.0.00";
		/// <summary>
		/// One buffer serves every module: compila_modulo resets pc to 0, so each module overwrites
		/// the previous one's bytes. The limit is checked only after a whole line, so the 100 spare
		/// bytes let a line write a little past LEN_CODE before that check stops the module.
		/// </summary>
		public static sbyte[] codice = new sbyte[LEN_CODE + 100];
		StreamReader fc, f, notfound;
		StreamReader jpR;
		public static StreamWriter lb;
		public static StreamWriter jp;
		public static StreamWriter global;
		public static StreamWriter notfoundW;
		public static StreamWriter fstr, fbp, t, ferr;
		public static string dati;
		public static string label;
		public static string cmd;
		sbyte flag_orc;
		sbyte flag_push_push;
		public static sbyte flag_push, flag_cv, fglobal, expr_float;
		sbyte stringhe;
		public static short cerr, labela, labelb, errore, k;
		public static int j;
		const int LEN_CODE = 1048576;
		public static int pc, task, init, ad_var, ad_vsd, ad_vcb, start, START_CODE, START_VSTATIC, START_VSYS;
		int cstr;
		public static sbyte ngm13, ng29;
		public PxBuildFileManager MyParam;
		int phi, phic;
		ushort chk;
		int START_VCB, START_DATA, START_DLF;

        /// <summary>
        /// Copied into the static PxLinkerMessages.Verbose at the start of every Scanner call,
        /// which then also resets PxLinkerMessages.
        /// </summary>
        public IPxLinkVerbose Verbose { get; set; }

		/// <summary>
		/// Returns -1 when mem.cfg or list.cmd is missing or mem.cfg lacks a section, else the
		/// summed error count of all modules; an exception also returns -1.
		/// </summary>
		public short Scanner(PxBuildFileManager Par)
		{
			short cont = 0;
            PxLinkerMessages.Verbose = Verbose;
            PxLinkerMessages.Reset();
			try
			{
				/*
										  RESET VARIABILI
				*/
				MyParam = Par;
				string Path;
				string path, app;
				int val;
				int VAL, VAL1;
				int ad, ag, ss = 0;
				string Pathapp = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);
                Cp.AppPath = Pathapp;
				string Systemapp = BuilderUtils.NormalizzaPath(MyParam.SystemPath);

				ngm13 = 0;
				ng29 = 0;
				/*
									 lettura file globali
				*/
				Path = Pathapp + "mem.cfg";
				fc = new StreamReader(Path);
				// Each line is split on spaces and tabs into a keyword and a value read by Val, so
				// both 0x-prefixed hex and decimal are accepted. A line with fewer than two fields
				// throws, and the catch turns that into -1.
				char[] separatorChar = new char[2] { ' ', '\t' };
				if (fc != null)
				{
					cont = 0;
					while ((dati = fc.ReadLine()) != null)
					{
						string[] strTemp = BuilderExtension.Split(dati, separatorChar, true);
						app = strTemp[0];
						val = Val(strTemp[1]);

						// Each required region sets one bit of cont. CODE, DATA, VCB, SYSTEM and
						// STATIC must all appear (cont == 0x1f), or Scanner returns -1. DLF is
						// optional and leaves START_DLF unchanged when it is missing.
						if (app == "CODE")
						{
							cont |= 0x01;
							START_CODE = val;
							// For example, CODE 0x00080000 is below LEN_CODE (0x100000) and sets
							// ngm13. Both flags were cleared above for this run.
							if (val < NorvaVan32Net.LEN_CODE)
								ngm13 = 1;
							if (val > 0x40000000)
								ng29 = 1;
						}
						if (app == "DLF")
						{ START_DLF = val; }

						if (app == "DATA")
						{
							cont |= 0x02;
							START_DATA = val;
						}

						if (app == "VCB")
						{
							cont |= 0x04;
							START_VCB = val;
						}

						if (app == "SYSTEM")
						{
							cont |= 0x08;
							START_VSYS = val;
						}

						if (app == "STATIC")
						{
							cont |= 0x10;
							START_VSTATIC = val;
						}
					}
					fc.Close();
					if (cont != 0x1f)
						return -1;
				}
				else
					return -1;

				/*
								lettura lista  file
				*/

				Path = Pathapp + "list.cmd";
				// From here on cont holds the running total of module error counts, which is
				// Scanner's result.
				cont = 0;
				phi = 512;
				phic = 1024;

				fc = new StreamReader(Path);
				// Creating and closing global.$$$ empties it, because compila_modulo later opens
				// it in append mode for each module.
				lb = new StreamWriter(Pathapp + "global.$$$");
				lb.Flush(); lb.Close();
				if (fc != null)
				{
					// The first line of list.cmd is skipped. Every later line holds a module name
					// and a command.
					dati = fc.ReadLine();
					// Placement begins at the region bases read from mem.cfg, and ad_vsd starts at
					// 0.
					start = START_CODE;
					ad_var = START_DATA;
					ad_vcb = START_VCB;
					ad_vsd = 0;
					while (true)
					{
						fglobal = 0;
						dati = fc.ReadLine();
						if (dati == null) break;

						// The name and command must be separated by exactly one space. A line
						// without a space throws, which ends the scan with -1.
						string[] strTemp = dati.Split(new char[] { ' ' });
						app = strTemp[0];
						cmd = strTemp[1];
						Path = app + ".COD";
						path = Pathapp + Path;
						Path = path;
						app += ".OBJ";
						path = Pathapp + app;
						app = path;
						// ABS and ABL place the module at start and then advance start by its size
						// pc; ABS also sets fglobal, which is cleared for every line. OVL does not
						// advance start, so the next module reuses the same addresses. DLF moves
						// both start and START_CODE to START_DLF. For example, start 0x1000
						// followed by an ABS module of 0x200 bytes puts the next module at 0x1200.
						if (cmd == "ABS")
						{
							fglobal = 1;
							compila_modulo(app);
							cont += cerr;
							start += pc;
						}

						if (cmd == "ABL")
						{
							compila_modulo(app);
							cont += cerr;
							start += pc;
						}

						if (cmd == "OVL")
						{
							compila_modulo(app);
							cont += cerr;
						}

						if (cmd == "DLF")
						{
							fglobal = 1;
							start = START_DLF;
							START_CODE = START_DLF;
							compila_modulo(app);
							cont += cerr;
							start += pc;
						}

						// COD processes nothing; it reads an existing .COD and skips lines with
						// fewer than four fields. A Dati line sets ad_var from its third field as
						// hex plus one, rounded up to a multiple of 4: 0x1005 becomes 0x1006 and
						// then 0x1008. A VSD line sets ad_vsd from its second field.
						if (cmd == "COD")
						{
							f = new StreamReader(Path);
							while ((dati = f.ReadLine()) != null)
							{
								string[] strTemp1 = dati.Split(new char[] { ' ' });
								if (strTemp1.Length < 4) continue;
								cmd = strTemp1[0];
								val = Val(strTemp1[1]);
								VAL = Val(strTemp1[2]);
								VAL1 = Val(strTemp1[3]);
								if (cmd == "Dati")
								{
									ad_var = Convert.ToInt32(strTemp1[2], 16) + 1;
									while ((ad_var & 3) != 0) ad_var++;
								}
								if (cmd == "VSD")
									ad_vsd = Convert.ToInt32(strTemp1[1], 16);
							}
							f.Close();
						}
					}
					fc.Close();
				}
				else
					return -1;

				/*
								  lettura file .ext
				 */

				fc = new StreamReader(Pathapp + "list.cmd");
				dati = fc.ReadLine();
				while ((dati = fc.ReadLine()) != null)
				{
					string[] strTemp = dati.Split(new char[] { ' ' });
					app = strTemp[0];
					cmd = strTemp[1];
					Path = app + ".COD";
					path = Pathapp + Path;
					Path = path;
					app += ".ext";
					path = Pathapp + app;
					app = path;
					notfound = new StreamReader(app);
					if (notfound != null)
					{
						while ((dati = notfound.ReadLine()) != null)
						{
							string[] strTemp1 = dati.Split(new char[] { ' ' });
							if (strTemp1.Length == 4)
							{
								cmd = strTemp1[0];
								label = strTemp1[1];
								ss = Val(strTemp1[2]);
								// The .COD is reopened for every .ext entry and read up to its
								// Task line, which leaves the stream at the first hex line. The
								// Codice line read on the way sets start to this module's load
								// address, so JMP targets use the module's own base.
								FileStream fr = new System.IO.FileStream(Path, FileMode.Open, FileAccess.ReadWrite);
								while ((dati = ReadLine(fr)) != null)
								{
									strTemp1 = dati.Split(new char[] { ' ' });
									if (strTemp1.Length >= 4)
									{
										path = strTemp1[0];
										if (string.Compare(path, "Modulo", true) != 0)
										{
											val = Val(strTemp1[1]);
											VAL = Val(strTemp1[2]);
											VAL1 = Val(strTemp1[3]);
											if (path == "Codice")
												start = Convert.ToInt32(strTemp1[1], 16);
											if (path == "Task")
												break;
										}
									}
								}
								// If the label is still not found, the .COD is rewritten as a
								// header alone, with Errori 1, and the rest of this .ext file is
								// skipped.
								ad = Cp.cerca_label(label, Pathapp);
								if (ad == -1)
								{
									String nomef = app;
									j = nomef.Length;
									String cridne = nomef.Remove(j - 3, 3) + "err";
									PxLinkerMessages.SetVerboseError(1, label);

									fr.Flush();
									fr.Close();
									StreamWriter fw = new StreamWriter(Path);
									BuilderUtils.fprintf(fw, "{0} {1}\r\n", "Modulo", Pathapp);
									BuilderUtils.fprintf(fw, "{0} 1\r\n", "Errori");
									BuilderUtils.fprintf(fw, "{0} {1:X08} {2:X08}  {3:X08} \r\n", "Codice", start, start + pc - 1, pc);
									BuilderUtils.fprintf(fw, "{0}   {1:X08}  ???????? ????????\r\n", "Dati", ad_var);
									BuilderUtils.fprintf(fw, "{0}   {1:X08} \r\n", "Init", init);
									BuilderUtils.fprintf(fw, "{0}   {1:X08} \r\n", "Task", task);
									fw.Flush();
									fw.Close();
									break;
								}
								// The dump holds 16 bytes per line, each written as two hex digits
								// and a space. Whole lines are skipped first, then p * 3
								// characters. For example, ss = 37 skips two lines, leaves p = 5
								// and seeks 15 characters.
								int p = ss;
								while (p >= 16)
								{
									dati = ReadLine(fr);
									p -= 16;
								}

								fr.Seek(p * 3, SeekOrigin.Current);
								// JMP writes start plus the looked-up value as four bytes, most
								// significant first. When the bytes run past the end of a dump
								// line (p 13 to 15), the format includes the existing CRLF at the
								// same place, so the overwrite keeps the line layout.
								if (cmd == "JMP")
								{
									ag = start + ad;
									if (p < 13)
										BuilderUtils.fsprintf(fr, "{0:X02} {1:X02} {2:X02} {3:X02}", ((ag >> 24) & 0xff), ((ag >> 16) & 0xff), ((ag >> 8) & 0xff), ((ag) & 0xff));
									if (p == 13)
										BuilderUtils.fsprintf(fr, "{0:X02} {1:X02} {2:X02} \r\n{3:X02}", ((ag >> 24) & 0xff), ((ag >> 16) & 0xff), ((ag >> 8) & 0xff), ((ag) & 0xff));
									if (p == 14)
										BuilderUtils.fsprintf(fr, "{0:X02} {1:X02} \r\n{2:X02} {3:X02}", ((ag >> 24) & 0xff), ((ag >> 16) & 0xff), ((ag >> 8) & 0xff), ((ag) & 0xff));
									if (p == 15)
										BuilderUtils.fsprintf(fr, "{0:X02} \r\n{1:X02} {2:X02} {3:X02}", ((ag >> 24) & 0xff), ((ag >> 16) & 0xff), ((ag >> 8) & 0xff), ((ag) & 0xff));
								}

								// PUSH_H writes the looked-up value as 16 bits, low byte first.
								// PUSH_L writes ad - ss - 3 the same way; for example, ad 0x120
								// and ss 0x100 give 0x1D, written as 1D 00.
								if (cmd == "PUSH_H")
								{
									ag = ad;
									if (p < 15)
										BuilderUtils.fsprintf(fr, "{0:X02} {1:X02}", (ag & 0xff), ((ag >> 8) & 0xff));
									if (p == 15)
										BuilderUtils.fsprintf(fr, "{0:X02} \r\n{1:X02}", (ag & 0xff), ((ag >> 8) & 0xff));
								}

								if (cmd == "PUSH_L")
								{
									ag = ad - ss - 3;
									if (p < 15)
										BuilderUtils.fsprintf(fr, "{0:X02} {1:X02}", (ag & 0xff), ((ag >> 8) & 0xff));
									if (p == 15)
										BuilderUtils.fsprintf(fr, "{0:X02} \r\n{1:X02}", (ag & 0xff), ((ag >> 8) & 0xff));
								}
								fr.Flush();
								fr.Close();
							}
						}
						notfound.Close();
					}
				}
				fc.Close();
			}
			catch (Exception e)
			{
				return -1;
			}
			return cont;
		}

		/// <summary>
		/// Reads bytes up to LF and drops CR, so the stream ends up just after the line, ready for
		/// in-place patching. Each byte becomes one char. An empty line and end of file both return
		/// null, which ends the caller's loops.
		/// </summary>
		private string ReadLine(FileStream File)
		{
			string s = "";
			while (true)
			{
				int b = File.ReadByte();
				if (b == -1 || b == 0x0a) break;
				if (b != 0x0d) s += (char)b;
			}
			if (s == "") return null;
			else return s;
		}

		/// <summary>
		/// A one-character string is read as decimal, a 0x or 0X prefix selects hex, and anything
		/// else is read as decimal. A value with exactly one dot keeps its integer part, so 12.75
		/// gives 12; other parse failures give 0. For example, 0x1F gives 31 and abc gives 0.
		/// </summary>
		public static int Val(string Str)
		{
			int Res;
			if (Str.Length<2)
			{
				try
				{
					Res = Convert.ToInt32(Str);
				}
				catch
				{
					Res = 0;
				}
				return Res;

			}
			if (Str[0] == '0')
			{
				if (Str[1] == 'X' || Str[1] == 'x')
				{
					try
					{
						Res = Convert.ToInt32(Str, 16);
					}
					catch
					{
						Res = 0;
					}
				}
				else
				{
					try
					{
						Res = Convert.ToInt32(Str);
					}
					catch
					{
						string[] strTemp = Str.Split(new char[] { '.' });
						if (strTemp.Length != 2)
						{
							Res = 0;
						}
						else
						{
							Res = Convert.ToInt32(strTemp[0]);
						}
					}
				}
			}
			else
			{
				try
				{
					Res = Convert.ToInt32(Str);
				}
				catch
				{
					string[] strTemp = Str.Split(new char[] { '.' });
					if (strTemp.Length != 2)
					{
						Res = 0;
					}
					else
					{
						Res = Convert.ToInt32(strTemp[0]);
					}
				}
			}
			return Res;
		}

		/// <summary>
		/// Processes one .OBJ module line by line, echoing each line to a .$$$ listing and counting
		/// failed lines in cerr. It then resolves the entries read back from JP.$$$ into codice.
		/// Finally it writes the module as a .COD hex listing and an .srec file.
		/// </summary>
		void compila_modulo(string path)
		{
			int pos, addr;
			sbyte jnumero;
			int app_start;
			string Pathapp = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);
			flag_push = flag_cv = flag_orc = flag_push_push = 0;
			task = init = pc = 0;
			labelb = labela = 0;

			f = new StreamReader(path);
			string strTemp = path;
			j = strTemp.Length;
			// Sibling file names are built by replacing the last three characters of the path, so
			// X.OBJ gives X.$$$, X.BRK, X.ext, X.COD and X.srec.
			string pathapp0 = strTemp.Remove(j - 3, 3) + "$$$";
			t = new System.IO.StreamWriter(pathapp0);
			fbp = new System.IO.StreamWriter(pathapp0.Remove(j - 3, 3) + "BRK");
			Cp.init_brk();

			jp = new StreamWriter(Pathapp + "JP.$$$");
			global = new StreamWriter(Pathapp + "global.$$$", true);
			lb = new StreamWriter(Pathapp + "LB.$$$");
			strTemp = path;
			j = strTemp.Length;
			notfoundW = new StreamWriter(strTemp.Remove(j - 3, 3) + "ext");
			BuilderUtils.fprintf(t, versione);
			cerr = 0;
			if (f != null)
			{
				expr_float = stringhe = 0;
				cstr = 0;
				while (true)
				{
					// Every line starts with error code 1. Only handled cases clear it, or
					// Cp.tab_compila leaves some other value.
					errore = 1;
					dati = f.ReadLine();
					if (dati == null) break;
					if (dati.Length < 1)
					{
						continue;
					}
					// A quoted line is a string: the characters after the quote are emitted as
					// bytes followed by a 0 terminator, and cstr counts string bytes in the
					// module. Inside a STRING block, the string's starting cstr is first logged to
					// STRING.$$$ and the line ends there. Outside a block, errore becomes 5 and
					// the line goes on to normal processing.
					if (dati[0] == '"')
					{
						label = "";
						try
						{
							label = dati.Substring(1);
						}
						catch
						{
						}
						BuilderUtils.fprintf(t, "\r\n    dcb {0}\t\t;", label);
						if (stringhe != 0)
							BuilderUtils.fprintf(fstr, "{0}\r\n", cstr);

						for (k = 0; k < label.Length; k++)
						{
							asm_8(label[k]);
							cstr++;
						}
						asm_8(0);
						cstr++;
						errore = 0;
						if (stringhe != 0) continue;
						errore = 5;
					}

					// CR and LF inside the line are replaced with spaces, so the echoed line stays
					// on one listing line.
					for (j = 0; j < dati.Length; j++)
						if (dati[j] == '\n' || dati[j] == '\r')
							BuilderUtils.SetChar(ref dati, j, ' ');

					BuilderUtils.fprintf(t, "\r\n; {0} ", dati);
					cmd = "";
					j = 0;
					// The command is the leading run of printable non-space ASCII characters; a
					// line that starts with a space gives an empty command.
					while (j < dati.Length && dati[j] > ' ' && dati[j] <= '~')
					{
						cmd += dati[j];
						j++;
					}

					if (cmd == "STRING")
					{
						stringhe = 1;
						fstr = new StreamWriter(Pathapp + "STRING.$$$");
						errore = 0;
					}

					// ENDS closes the fstr writer that STRING opened, so it must follow STRING. It
					// then rounds pc up to an even value, for example 0x13 to 0x14.
					if (cmd == "ENDS")
					{
						stringhe = 0;
						fstr.Flush();
						fstr.Close();
						errore = 0;
						if ((pc & 1) != 0)
							pc++;
					}

					if (cmd == "PROPF")
					{
						expr_float = 1;
						errore = 0;
					}

					if (cmd == "PROPL")
					{
						expr_float = 0;
						errore = 0;
					}

					// Every line, including the directives handled above, still goes to
					// Cp.tab_compila. Reaching LEN_CODE forces code 4, which also stops reading
					// the module.
					Cp.tab_compila();
					if (pc >= LEN_CODE)
						errore = 4;
					if (errore != 0)
					{
						cerr++;
                        string ErrorStr = string.Empty;
						// Codes 1 to 6 map to message numbers 2 to 7. Code 7 formats message 8
						// with the line, and any other code goes to message 8 through
						// SetVerboseError.
						switch (errore)
						{
							case 1:
                                ErrorStr = PxLinkerMessages.SetVerboseError(2, dati);
								break;
							case 2:
                                ErrorStr = PxLinkerMessages.SetVerboseError(3, dati);
								break;
							case 3:
                                ErrorStr = PxLinkerMessages.SetVerboseError(4, dati);
								break;
							case 4:
                                ErrorStr = PxLinkerMessages.SetVerboseError(5, dati);
								break;
							case 5:
                                ErrorStr = PxLinkerMessages.SetVerboseError(6, dati);
								break;
							case 6:
                                ErrorStr = PxLinkerMessages.SetVerboseError(7, dati);
								break;
							case 7:
                                BuilderUtils.sprintf(ref ErrorStr, PxLinkerMessages.GetErrorMessage(8), dati);
								break;

							default:
                                ErrorStr = PxLinkerMessages.SetVerboseError(8, dati);
                                break;
						}
						BuilderUtils.fprintf(t, "\r\n**** " + ErrorStr + " ****\t\t;");
					}
					if (errore == 4) break;
				}
			}
			// A module that finishes with task or init still at 0 gets one more error.
			if ((task == 0) || (init == 0))
			{
				cerr++;
                string ErrorMessage = PxLinkerMessages.SetVerboseError(9);
				BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;");
			}
			BuilderUtils.fprintf(t, "\r\n");
			f.Close();
			jp.Flush();
			jp.Close();
			lb.Flush();
			lb.Close();
			global.Flush();
			global.Close();
			// Each JP.$$$ line holds a position, a kind and a label. With jnumero at 0, an
			// unresolved JMP is written to the .ext file. Its trailing **** field makes exactly
			// the four space-separated fields that Scanner's patch pass requires.
			jpR = new System.IO.StreamReader(Pathapp + "JP.$$$");

			jnumero = 0;
			while ((dati = jpR.ReadLine()) != null)
			{
				string[] strTemp1 = dati.Split(new char[] { ' ' });
				pos = int.Parse(strTemp1[0]);
				cmd = strTemp1[1];
				label = strTemp1[2];
				if (cmd == "JMP")
				{
					addr = Cp.cerca_label(label, Pathapp);
					if (addr == -1)
					{
						if (jnumero == 0)
							BuilderUtils.fprintf(notfoundW, "\r\nJMP {0} {1} ****\t\t;", label, pos);
						else
						{
                            string ErrorMessage = PxLinkerMessages.SetVerboseError(1, label);
							BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;", label);
							cerr++;
						}
					}
					// The address is stored most significant byte first; for example, start 0x1000
					// plus 0x24 stores 00 00 10 24.
					app_start = start + addr;
					codice[pos + 0] = (sbyte)(app_start >> 24);
					codice[pos + 1] = (sbyte)(app_start >> 16);
					codice[pos + 2] = (sbyte)(app_start >> 8);
					codice[pos + 3] = (sbyte)app_start;
				}

				// BR stores the signed 16-bit difference between the label and the position, high
				// byte first. A value outside -0x8000 to 0x7FFF is counted as an error, but the
				// bytes are still written. For example, label 0x40 at position 0x100 gives -0xC0,
				// stored as FF 40.
				if (cmd == "BR")
				{
					addr = Cp.cerca_label(label, Pathapp);
					if (addr == -1)
					{
                        string ErrorMessage = PxLinkerMessages.SetVerboseError(1, label);
						cerr++;
						BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;", label);
					}
					app_start = addr - pos;
					if ((app_start > 0x7fff) || (app_start < -0x8000))
					{
                        string ErrorMessage = PxLinkerMessages.SetVerboseError(11, label);
						cerr++;
						BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;", label);
					}
					codice[pos + 0] = (sbyte)(app_start >> 8);
					codice[pos + 1] = (sbyte)app_start;
				}

				// BR8 checks an 8-bit range and stores one byte in the slot just before pos. For
				// example, label 0x10 at position 0x20 stores F0.
				if (cmd == "BR8")
				{
					addr = Cp.cerca_label(label, Pathapp);
					if (addr == -1)
					{
                        string ErrorMessage = PxLinkerMessages.SetVerboseError(1, label);

						cerr++;
						BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;", label);
					}
					app_start = addr - pos;
					if ((app_start > 0x7f) || (app_start < -0x80))
					{
                        string ErrorMessage = PxLinkerMessages.SetVerboseError(11, label);
						cerr++;
						BuilderUtils.fprintf(t, "\r\n**** " + ErrorMessage + " ****\t\t;", label);
					}
					addr = codice[pos - 2];
					codice[pos - 1] = (sbyte)app_start;
				}
			}
			jpR.Close();
			t.Flush();
			t.Close();
			Cp.close_brk();
			notfoundW.Flush();
			notfoundW.Close();
			// The header records the path, the error count, the load range with its size, the data
			// address, init and task. Scanner's COD and patch passes read this layout back. The
			// header uses the unrounded pc, while the dump below pads to an even count: pc 0x21
			// gives size 00000021 and 34 dumped bytes.
			j = path.Length;
			path = path.Remove(j - 3, 3);
			path += "COD";
			t = new StreamWriter(path);
			BuilderUtils.fprintf(t, "{0} \"{1}\"\r\n", "Modulo", path);
			BuilderUtils.fprintf(t, "{0} {1}\r\n", "Errori", cerr);
			BuilderUtils.fprintf(t, "{0} {1:X08} {2:X08} {3:X08}\r\n", "Codice", start, start + pc - 1, pc);
			BuilderUtils.fprintf(t, "{0}   {1:X08} ???????? ????????\r\n", "Dati", ad_var);
			BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Init", init);
			BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Task", task);
			if ((pc & 1) != 0) pc++;


			for (pos = 0; pos < pc; pos++)
			{
				BuilderUtils.fprintf(t, "{0:X02} ", (codice[pos] & 0xff));
				phic++;
				if (((pos + 1) & 0xf) == 0)
					BuilderUtils.fprintf(t, "\r\n");
			}
			t.Flush();
			t.Close();
			phi += 21;
			j = path.Length;
			path = path.Remove(j - 3, 3);
			path += "srec";
			t = new StreamWriter(path);

			// Writes S2 records with 24-bit addresses, 16 data bytes each. The count is the data
			// length plus 4, and the checksum is the inverted low byte of the sum of count,
			// address and data. For example, pc 20 gives one record with count 0x14 and a second
			// with count 0x08.
			for (pos = 0; pos < pc; pos++)
			{
				if (((pos & 0xf) == 0))
				{
					if (pos != 0)
						BuilderUtils.fprintf(t, "{0:X02}\r\n", (~chk & 0xff));
					if ((pc - pos) >= 16)
						chk = 16 + 4;
					else
						chk = (ushort)(pc - pos + 4);
					BuilderUtils.fprintf(t, "S2{0:X02}{1:X06}", chk, (start + pos));
					chk += (ushort)(((start + pos) >> 16) & 0xff);
					chk += (ushort)(((start + pos) >> 8) & 0xff);
					chk += (ushort)((start + pos) & 0xff);
				}
				chk += (byte)(codice[pos]);
				BuilderUtils.fprintf(t, "{0:X02}", codice[pos] & 0xff);
			}
			BuilderUtils.fprintf(t, "{0:X02}\r\n", (~chk & 0xff));
			BuilderUtils.fprintf(t, "S804020008F1\r\n");
			t.Flush();
			t.Close();
		}

		/// <summary>
		/// Each asm_ helper stores bytes at pc, advances pc and echoes the bytes in hex to the
		/// listing writer t, so t must be open, as it is inside compila_modulo. The sbyte casts
		/// keep only the low 8 bits of each byte.
		/// </summary>
		public static void asm_code(int c)
		{
			codice[pc++] = (sbyte)(c / 256);
			codice[pc++] = (sbyte)c;
            BuilderUtils.fprintf(t, "{0:X04} ", (c & 0xffff));
		}

		public static void asm_8(int c)
		{
			codice[pc++] = (sbyte)c;
            BuilderUtils.fprintf(t, "{0:X02} ", (c & 0xff));
		}

		public static void asm_16(int i)
		{
			ushort app_i;
			app_i = (ushort)(i >> 8);
			codice[pc++] = (sbyte)(app_i);
			codice[pc++] = (sbyte)(i);
			BuilderUtils.fprintf(t, "{0:X02} {1:X02} ", (app_i & 0xff), (i & 0xff));
		}

		public static void asm_24(int of)
		{
			asm_8((int)of >> 16);
			asm_8((int)of >> 8);
			asm_8((int)of);
		}

		/// <summary>
		/// Most significant byte first: 0x12345678 is emitted as 12 34 56 78.
		/// </summary>
		public static void asm_32(int of)
		{
			asm_8((int)of >> 24);
			asm_8((int)of >> 16);
			asm_8((int)of >> 8);
			asm_8((int)of);
		}
	}
}
