/*
 * Lowers structure syntax for the VTB compiler: variable and TYPE declarations are laid out into
 * near or far memory, member access through a pointer is rewritten into temporary-variable
 * assignments, and pairs of constant pushes are folded. CercaVar assigns each declared variable an
 * aligned address and records structure start addresses in AddrStru. InsertStru reuses ListVar and
 * TotalVar as scratch while a TYPE block is open and copies them into StruVar at ENDTYPE.
 * ContrSePuntStru, ContrTipoPunt and CreaDebug read these tables. Errors and warnings are recorded
 * in shared fields through ErrorRaise and WarningRaise.
 */
using System;
using System.Globalization;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Compilers.VTB
{
	public partial class VtbCompNet
	{

		/// <summary>
		/// Rewrites each "p-&gt;member" in Lin into a reference "TEMPn[0]", where TEMPn is
		/// TempNomeVarStru followed by the counter SpSt, and queues the statement "TEMPn=p +
		/// offset" in StruTemp. Returns false when StruVarGen is empty or on an error, otherwise
		/// whether a rewrite happened; with Sposta other than -1 only the first access is handled
		/// and the statement is inserted at that slot.
		/// </summary>
		private bool ContrSePuntStru(ref string Lin, ref string Rets, int Sposta)
		{
			int Inizio, Fine;
			int Membro;
			bool Trova;
			int NVar;
			string WStru = string.Empty;
			var Stru = string.Empty;
			string Calc = string.Empty;
			string SapexStrAdd = string.Empty;
			string SapexStrCalc = string.Empty;
			string Ret;
			int Pre;
			string cTest = string.Empty;
			int ContPar;
			int Len;
			int i;
			int Temp;

			if (PuntStruVarGen == 0)
			{
				return false;
			}

			bool Ok;

			int START = 0;
			Ok = false;
			Rets = Lin;
			// START is moved past each handled access (to the end of the rewritten prefix below),
			// so the search never revisits text that was already replaced.
			while (true)
			{
				Inizio = BuilderUtils.InStr(START, Lin, "->");
				START = Inizio + 1;
				if (Inizio == -1) 
					return Ok;
				BuilderUtils.strncpy(ref WStru, Lin, Inizio - 1);
				WStru = WStru.Trim();
				ContPar = 0;
				Fine = Inizio - 2;
				// Walks left from the arrow to find where the pointer expression starts: a space
				// ends it, and so does an operator once ContPar is negative, either from an
				// unmatched '(' or because a plain character was seen at depth zero, which sets
				// ContPar to -1000.
				for (; Fine >= 0; Fine--)
				{
					cTest = WStru[Fine].ToString();
					if (WStru[Fine] == ' ')
					{
						break;
					}
					if (WStru[Fine] != ')' && WStru[Fine] != '(' && ContPar == 0)
					{
						ContPar = -1000;
					}
					if (WStru[Fine] == ')')
					{
						ContPar++;
					}
					if (WStru[Fine] == '(')
					{
						ContPar--;
					}
					if (operator_index(cTest) > 0 && ContPar < 0)
					{
						break;
					}
				}
				// Rets keeps the text before the pointer; WStru becomes the pointer operand alone.
				BuilderUtils.strncpy(ref Rets, WStru, Fine + 1);
				WStru = WStru.Substring(Fine + 1).Trim();
				// An index on the pointer, as in "p(i)->x", is split off into Calc and is scaled
				// by the whole structure length below.
				i = BuilderUtils.InStr(0, WStru, "(");
				if (i == -1)
				{
					Calc = string.Empty;
				}
				else
				{
					Calc = WStru.Substring(i - 1).Trim();
					WStru = WStru.Substring(0, i - 1).Trim();
				}
				NVar = ContrVar(WStru);
				if (NVar == -1)
				{
					ErrorRaise(SyntaxError[28], NlineaReal, "", 28);
					AddError();
					return false;
				}
				// TrovaStru must recognize the pointer's declared target type; a nonzero result
				// means it is a structure, and it also adds the StruVarGen entry named after the
				// pointer that the next loop looks up by WStru.
				BuilderUtils.sprintf(ref SapexStrAdd, "{0} AS {1}", WStru, ListVar[NVar].TipoDef);
				Temp = TrovaStru(ListVar[NVar].TipoDef, ref SapexStrAdd, WStru);
				Trova = (Temp != 0);
				if (!Trova)
				{
					ErrorRaise(SyntaxError[28], NlineaReal, WStru, 28);
					AddError();
					return false;
				}
				Trova = false;
				Fine = 0;
				for (; Fine < PuntStruVarGen; Fine++)
				{
					if (!(StruVarGen[Fine].NomeStru == WStru))
						continue;
					Trova = true;
					break;
				}
				if (Trova)
				{


					ContPar = 0;
					cTest = string.Empty;
					Pre = Inizio + 1;
					// Scans right from the arrow for the end of the member name: an operator at
					// depth zero ends it (a closing parenthesis there is kept), and an unmatched
					// ')' ends it just before that parenthesis; Ret receives what follows.
					for (; Pre < Lin.Length; Pre++)
					{
						cTest = Lin[Pre].ToString();
						if (Lin[Pre] != ' ')
						{
							if (Lin[Pre] == '(')
							{
								ContPar++;
							}
							if (Lin[Pre] == ')')
							{
								ContPar--;
							}
							if (operator_index(cTest) > 0 && ContPar == 0)
							{
								if (cTest[0] == ')')
								{
									break;
								}
								Pre--;
								break;
							}
							if (ContPar == -1)
							{
								Pre--;
								break;
							}
						}
					}
					BuilderUtils.strncpy(ref Stru, Lin.Substring(Inizio + 1), Pre - Inizio);
					if (Pre == Lin.Length)
					{
						Ret = Lin.Substring(Pre);
					}
					else
					{
						Ret = Lin.Substring(Pre + 1);
					}
					Stru = Stru.Substring(0, Pre - Inizio);
					Stru = Stru.Trim();
					Len = Stru.Length;
					if (Stru[Len - 1] == ')' && Stru[Len - 2] == '(')
					{
						Stru = Stru.Substring(0, Len - 2);
					}
					Inizio = BuilderUtils.InStr(0, Stru, "(");
					if (Inizio == -1)
					{
						SapexStrCalc = string.Empty;
					}
					else
					{
						SapexStrCalc = Stru.Substring(Inizio - 1).Trim();
						Stru = Stru.Substring(0, Inizio - 1);
					}
					Trova = false;
					Membro = 0;
					// Members are searched across all 100 name slots of the entry; no match raises
					// error 26.
					for (; Membro < 100; Membro++)
					{
						if (!(StruVarGen[Fine].Nome[Membro] == Stru))
							continue;
						Trova = true;
						break;
					}
					if (!Trova)
					{
						ErrorRaise(SyntaxError[26], NlineaReal, "", 26);
						AddError();
						return false;
					}
					// NVar is reused here as the byte size of the member's type, to scale a member
					// index.
					NVar = TipiVar[StruVarGen[Fine].Tipo[Membro]].Nbyte;
					BuilderUtils.sprintf(ref SapexStrAdd, "{0}{1}[0]", TempNomeVarStru, SpSt);
					Rets += SapexStrAdd;
					// Builds the byte offset. With pointer index c, structure length 10, member
					// offset 4 and member index s of a 2-byte type: "((c*10)+4)" or
					// "((c*10)+(s*2)+4)"; without a pointer index: "(4)" or "((4)+(s*2))".
					if (!string.IsNullOrEmpty(Calc))
					{
						if (SapexStrCalc == "")
						{
						    BuilderUtils.sprintf(ref SapexStrAdd, "((");
						    SapexStrAdd += Calc;
						    BuilderUtils.sprintf(ref SapexStrCalc, "{0}{1}{2}{3}{4}", "*", StruVarGen[Fine].Lstru, ")+", StruVarGen[Fine].Addr[Membro], ")");
						    SapexStrAdd += SapexStrCalc;
						}
						else
						{
						    BuilderUtils.sprintf(ref SapexStrAdd, "((");
						    SapexStrAdd += Calc;
						    BuilderUtils.sprintf(ref SapexStrCalc, "{0}{1}{2}{3}{4}{5}{6}{7}{8}", "*", StruVarGen[Fine].Lstru, ")+(", SapexStrCalc, "*", NVar, ")+", StruVarGen[Fine].Addr[Membro], ")");
						    SapexStrAdd += SapexStrCalc;
						}
					}
					else
					{
						// A bare "()" member index counts as index 0 and sets PStr.
						if (SapexStrCalc == "()")
						{
							SapexStrCalc = "(0)";
							PStr = true;
						}
						if (SapexStrCalc == "")
						{
							BuilderUtils.sprintf(ref SapexStrAdd, "({0}{1}", StruVarGen[Fine].Addr[Membro], ")");
						}
						else
						{
							BuilderUtils.sprintf(ref SapexStrAdd, "({0}{1}{2}{3}{4}{5}{6}", "(", StruVarGen[Fine].Addr[Membro], ")+(", SapexStrCalc, "*", NVar, "))");
						}
					}
					// Lin is replaced by the rewritten text so later arrows are found in it,
					// starting after the inserted temporary reference.
					START = Rets.Length;
					Rets += Ret;
					Lin = Rets;
					BuilderUtils.sprintf(ref SapexStrCalc, "{0}{1}", TempNomeVarStru, SpSt);
					// The temporary must already be declared as a variable (error 35 otherwise);
					// it takes the member's type name so "TEMPn[0]" is handled as that type.
					NVar = ContrVar(SapexStrCalc);
					if (NVar == -1)
					{
						ErrorRaise(SyntaxError[35], NlineaReal, "", 35);
						AddError();
						return false;
					}
					ListVar[NVar].TipoDef = TipiVar[StruVarGen[Fine].Tipo[Membro]].Tipo;
					BuilderUtils.sprintf(ref SapexStrCalc, "{0}{1}={2} + {3}", TempNomeVarStru, SpSt, WStru, SapexStrAdd);
					// With Sposta -1 the statement is appended; otherwise entries from Sposta on
					// shift up one slot and the statement takes index Sposta.
					if (Sposta == -1)
					{
						StruTemp[P_StruTemp++] = SapexStrCalc;
					}
					else
					{
						Fine = P_StruTemp;
						for (; Fine > Sposta; Fine--)
						{
							StruTemp[Fine] = StruTemp[Fine - 1];
						}
						P_StruTemp++;
						StruTemp[Sposta] = SapexStrCalc;
					}
					// Advancing SpSt makes the next temporary name distinct.
					SpSt++;
					Ok = true;
					// Drops the entry that TrovaStru added above for the pointer, so the structure
					// table (and the debug list made from it) keeps declared structures only.
					PuntStruVarGen--;
					if (Sposta != -1)
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Keeps only the most recent error: each call overwrites the message, line, extra text and
		/// number, while TotalError counts them all. It does not call AddError; ContrSePuntStru
		/// does so right after each call.
		/// </summary>
		private void ErrorRaise(string Err, int Nlinea, string Add_Info, int Error_Number)
		{
			StrError = Err;
			TotalError++;
			RealLine = Nlinea;
			AddInfo = Add_Info;
			ErrorNumber = Error_Number;
		}

		/// <summary>
		/// Works like ErrorRaise for warnings, counting in Warning; it shares RealLine and AddInfo
		/// with errors, so a warning overwrites those of an earlier error.
		/// </summary>
		private void WarningRaise(string Err, int Nlinea, string Add_Info)
		{
			StrWarning = Err;
			Warning++;
			RealLine = Nlinea;
			AddInfo = Add_Info;
		}

		/// <summary>
		/// For a "VECT" line that holds exactly one "PUSH #" constant, folds that constant into the
		/// VECT address. The constant is scaled by the element size taken from the type field after
		/// the second comma: 2 for INT/UIN, 4 for LON/ULO, 18 when the code field is '4', otherwise
		/// 1. Other lines are returned unchanged.
		/// </summary>
		private bool ContrTipoPunt(string Line, ref string Rets)
		{
			var Substring = String.Empty;
			var Var3 = String.Empty;

		    var Index4 = BuilderUtils.InStr(0, Line, "VECT");

			var Start3 = Index4;

			if (Index4 != -1)
			{
				Rets = Line;

				// A second "PUSH #" means the index is not a single constant, so the line is
				// returned as is.
				var Index2 = BuilderUtils.InStr(0, Line, "PUSH #");

				var Index3 = BuilderUtils.InStr(Index2 + 1, Line, "PUSH #");

				if (Index2 != -1 && Index3 == -1)
				{

					var Index1 = BuilderUtils.InStr(Index4, Line, ",");

				    var Code = Line[Index1];

				    Index3 = BuilderUtils.InStr(Index1 + 1, Line, ",");

				    BuilderUtils.SetChar(ref Substring, 0, Line[Index3]);

				    BuilderUtils.SetChar(ref Substring, 1, Line[Index3 + 1]);

				    BuilderUtils.SetChar(ref Substring, 2, Line[Index3 + 2]);

					var Temp = 1;

					if (Substring == "INT" || Substring == "UIN")
					{
						Temp = 2;
					}

					if (Substring == "LON" || Substring == "ULO")
					{
						Temp = 4;
					}

					// Code '4' overrides the type-based element size.
					if (Code == '4')
					{
						Temp = 18;
					}

					Index1 = BuilderUtils.InStr(Index2, Line, ",");

					Index2 += 5;

					BuilderUtils.strncpy(ref Substring, Line.Substring(Index2), Index1 - Index2 - 1);

					// Example: "PUSH #3" with INT gives 6; with VECT address 100 the line becomes
					// "VECT @ 106" followed by the rest of the line after the address.
					var Var1 = ValueConverter.Val(Substring) * Temp;

					Index1 = BuilderUtils.InStr(Start3, Line, ",");

					BuilderUtils.strncpy(ref Substring, Line.Substring(Start3 + 6), Index1 - Start3 - 7);

					var Var2 = ValueConverter.Val(Substring);

					// At a structure start address recorded in AddrStru the constant is added
					// unscaled.
					if (VediSeStru(Var2))
					{
						Var1 /= Temp;
					}

					Var2 = Var2 + Var1;

					Var3 = Line.Substring(Index1 - 1);

					BuilderUtils.sprintf(ref Rets, "{0}{1}{2}", "VECT @ ", Var2, Var3);

				}

				return true;

			}

			Rets = Line;

			return true;

		}

		/// <summary>
		/// Linear search of the structure start addresses that CercaVar recorded in AddrStru.
		/// </summary>
		private bool VediSeStru(int Addr)
		{

		    for (var i = 0; i < PuntAddrStru; ++i)
		    {
		        if (AddrStru[i] == Addr )
					return true;
		    }

			return false;

		}

		/// <summary>
		/// Writes the debug listing file Nome, creating or overwriting it: a STRUCT section with
		/// each StruVarGen entry and its member names, a VAR section with one comma-separated line
		/// per variable, then the memory totals.
		/// </summary>
		private void CreaDebug(string Nome)
		{

            int i;

			int c;

			string cType = string.Empty;

			StreamCreaDbg = new StreamWriter(Nome);

			BuilderUtils.fprintf(StreamCreaDbg, "--------- NOME,Addr,Tipo,Code,Dimensione,TipoOrg,BitOrg ---------\n");

			BuilderUtils.fprintf(StreamCreaDbg, "#BEGIN STRUCT\n");

			// Each structure member is also appended to ListVar at Nvar, at member offset plus
			// AddrStru[i], so the VAR section lists members too. This pairs the i-th structure
			// with the i-th recorded structure address, and Nvar stays increased after the call.
			for (i = 0; i < PuntStruVarGen; i++)
			{
				BuilderUtils.fprintf(StreamCreaDbg, "#TYPE DEF\n");
				BuilderUtils.fprintf(StreamCreaDbg, "{0} {1} {2}\n", StruVarGen[i].NomeStru, StruVarGen[i].VettStru, StruVarGen[i].Lstru);
				for (c = 0; c < StruVarGen[i].TotalVar; c++)
				{
					ListVar[Nvar].Nome = StruVarGen[i].NomeStru;
					var svar = ListVar[Nvar];
					svar.Nome = svar.Nome + "." + StruVarGen[i].Nome[c];
					BuilderUtils.fprintf(StreamCreaDbg, "{0}\n", ListVar[Nvar].Nome);
					ListVar[Nvar].Addr = StruVarGen[i].Addr[c] + AddrStru[i];
					ListVar[Nvar].Tipo = StruVarGen[i].Tipo[c];
					ListVar[Nvar].Code = StruVarGen[i].Code[c];
					ListVar[Nvar].Vect = StruVarGen[i].Vect[c];
					ListVar[Nvar].TipoOrg = StruVarGen[i].TipoOrg[c];
					ListVar[Nvar].BitOrg = StruVarGen[i].BitOrg[c];
					Nvar++;
				}
				BuilderUtils.fprintf(StreamCreaDbg, "#END TYPE\n");
			}

			BuilderUtils.fprintf(StreamCreaDbg, "#END STRUCT\n");

			BuilderUtils.fprintf(StreamCreaDbg, "#BEGIN VAR\n");
			for (i = 0; i < Nvar; i++)
			{
				// For type index 9 the type column joins the type name and TipoDef, as
				// "NAME_TipoDef".
				if (ListVar[i].Tipo == 9)
				{
					BuilderUtils.sprintf(ref cType, "{0}_{1}", TipiVar[ListVar[i].Tipo].Tipo, ListVar[i].TipoDef);
					BuilderUtils.fprintf(StreamCreaDbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, cType, ListVar[i].Code, ListVar[i].Vect, TipiVar[ListVar[i].TipoOrg].Code,
					                     ListVar[i].BitOrg);
					continue;
				}

				// BIT variables show the byte size of their original type in the fifth column
				// instead of Vect, and BitOrg with two digits, as 03.
				if (TipiVar[ListVar[i].Tipo].Tipo == "BIT")
				{
					BuilderUtils.fprintf(StreamCreaDbg, "{0},{1},{2},{3},{4},{5},{6:00}\n", ListVar[i].Nome, ListVar[i].Addr, TipiVar[ListVar[i].Tipo].Tipo, ListVar[i].Code,
						TipiVar[ListVar[i].TipoOrg].Nbyte,
						TipiVar[ListVar[i].TipoOrg].Code,
						ListVar[i].BitOrg);
					continue;
				}

				BuilderUtils.fprintf(StreamCreaDbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, TipiVar[ListVar[i].Tipo].Tipo, ListVar[i].Code, ListVar[i].Vect,
									 TipiVar[ListVar[i].TipoOrg].Code,
									 ListVar[i].BitOrg);

			}

			BuilderUtils.fprintf(StreamCreaDbg, "#END VAR\n");
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR GEN {0}\n", TotalVar);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR FAR {0}\n", TotalVarFar);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR SDO {0}\n", TotalVarSdo);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR STATIC {0}\n", TotalVarStatic);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR SYSTEM {0}\n", TotalVarSystem);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR VCB {0}\n", TotalVarVCB);
			BuilderUtils.fprintf(StreamCreaDbg, "TOTAL VAR VSD {0}\n", TotalVarVSD);
			StreamCreaDbg.Flush();
			StreamCreaDbg.Close();
			StreamCreaDbg = null;

		}

		/// <summary>
		/// Folds the constant pushes at AreaSt[Punta] and AreaSt[Punta+1] with Cosa: 0 add, 1
		/// subtract, 2 multiply, 3 divide; other values keep the first number. The result replaces
		/// AreaSt[Punta], and the entries at Punta+1 and Punta+2 are removed.
		/// </summary>
		private void GetRes(int Punta, sbyte Cosa)
		{

			int i;

            int j;
			int k;

			bool IsSingle;

			string S1 = string.Empty;
			string S2 = string.Empty;

			IsSingle = false;

			// Either operand mentioning FLOAT, or the PcastFloat flag, makes the fold floating
			// point; otherwise integer division truncates, so 7 / 2 gives 3.
			i = BuilderUtils.InStr(0, AreaSt[Punta], "FLOAT");

			j = BuilderUtils.InStr(0, AreaSt[Punta + 1], "FLOAT");

			if (i != -1 || j != -1)
			{
				IsSingle = true;
			}
			if (PcastFloat)
			{
				IsSingle = true;
			}

			if (!IsSingle)
			{

				i = BuilderUtils.InStr(0, AreaSt[Punta], ",");

				j = BuilderUtils.InStr(0, AreaSt[Punta + 1], ",");

				// Each number is read from after the six-character "PUSH #" prefix up to the first
				// comma.
				BuilderUtils.strncpy(ref S1, AreaSt[Punta].Substring(6), i - 7);

				BuilderUtils.strncpy(ref S2, AreaSt[Punta + 1].Substring(6), j - 7);

				var L1 = ValueConverter.Val(S1);

				var L2 = ValueConverter.Val(S2);

				if (Cosa == 0)
				{
					L1 += L2;
				}

				if (Cosa == 1)
				{
					L1 -= L2;
				}

				if (Cosa == 2)
				{
					L1 *= L2;
				}

				if (Cosa == 3)
				{
					L1 /= L2;
				}

				BuilderUtils.sprintf(ref AreaSt[Punta], "PUSH #{0},1,LONG", L1);

			}
			else
			{

				i = BuilderUtils.InStr(0, AreaSt[Punta], ",");

				j = BuilderUtils.InStr(0, AreaSt[Punta + 1], ",");

				BuilderUtils.strncpy(ref S1, AreaSt[Punta].Substring(6), i - 7);

				BuilderUtils.strncpy(ref S2, AreaSt[Punta + 1].Substring(6), j - 7);

				double D1 = BuilderUtils.atof(S1);

				double D2 = BuilderUtils.atof(S2);

				if (Cosa == 0)
				{
					D1 += D2;
				}

				if (Cosa == 1)
				{
					D1 -= D2;
				}

				if (Cosa == 2)
				{
					D1 *= D2;
				}

				if (Cosa == 3)
				{
					D1 /= D2;
				}

			    // The number format in ValueConverter._ni is created on first use before the
			    // result is formatted.
			    if (ValueConverter._ni == null)
			        ValueConverter.CreateNumericInfo();

				var StrD = D1.ToString(ValueConverter._ni);

				AreaSt[Punta] = "PUSH #" + StrD + ",1,FLOAT";

			}

			// Shifts every entry from Punta+3 down two slots: with Punta 0 and five entries,
			// entries 3 and 4 move to 1 and 2 and PuntAreaSt drops from 5 to 3.
			for (k = Punta + 3; k < PuntAreaSt; k++)
			{
				AreaSt[k - 2] = AreaSt[k];
			}
			PuntAreaSt -= 2;


		}

		/// <summary>
		/// Parses "NAME FUNC MODE ..." and registers a property accessor for object variable NAME
		/// that calls "CALL FUNC": PROPERTYLET and PROPERTYLETSTRING go to LetVarObj with Fstringa
		/// 0 or 1, PROPERTYGET goes to GetVarObj, and other modes add nothing. Names and mode are
		/// upper-cased.
		/// </summary>
		private void InsertVarObj(string Linea)
		{
			var WStru = String.Empty;
		    var SapexStrAdd = String.Empty;

			var Stru = String.Empty;
		    var SapexStrMod = String.Empty;

		    var Index1 = BuilderUtils.InStr(0, Linea, " ");

			BuilderUtils.strncpy(ref WStru, Linea, Index1);

			WStru = WStru.ToUpper(CultureInfo.InvariantCulture).Trim();

			var Index2 = BuilderUtils.InStr(Index1 + 1, Linea, " ");

			BuilderUtils.strncpy(ref Stru, Linea.Substring(Index1), Index2 - Index1 - 1);

			Stru = Stru.ToUpper(CultureInfo.InvariantCulture).Trim();

			BuilderUtils.sprintf(ref SapexStrAdd, "CALL {0}", Stru);

			Index1 = BuilderUtils.InStr(Index2 + 1, Linea, " ");

		    if (Index1 == -1)
		        BuilderUtils.strncpy(ref SapexStrMod, Linea.Substring(Index2), Linea.Length - Index2);
		    else
		    {
		        BuilderUtils.strncpy(ref SapexStrMod, Linea.Substring(Index2), Index1 - Index2 - 1);

		        BuilderUtils.strncpy(ref Stru, Linea.Substring(Index1), Linea.Length - Index1);

		        Stru = Stru.Trim();

		        if (Stru != "")
		            BuilderUtils.atol(Stru);
		    }

		    SapexStrMod = SapexStrMod.ToUpper(CultureInfo.InvariantCulture).Trim();

			if (SapexStrMod == "PROPERTYLET")
			{

				LetVarObj[PuntLetVarObj].Nome = WStru;
				LetVarObj[PuntLetVarObj].Fcall = SapexStrAdd;
				LetVarObj[PuntLetVarObj].Fstringa = 0;
				LetVarObj[PuntLetVarObj].Index = -1;
				PuntLetVarObj++;

			}
            else if (SapexStrMod == "PROPERTYGET")
            {

                GetVarObj[PuntGetVarObj].Nome = WStru;

                GetVarObj[PuntGetVarObj].Fcall = SapexStrAdd;

                GetVarObj[PuntGetVarObj].Fstringa = 0;

                GetVarObj[PuntGetVarObj].Index = -1;

                PuntGetVarObj++;

            }
            else if (SapexStrMod == "PROPERTYLETSTRING")
            {

                LetVarObj[PuntLetVarObj].Nome = WStru;

                LetVarObj[PuntLetVarObj].Fcall = SapexStrAdd;

                LetVarObj[PuntLetVarObj].Fstringa = 1;

                LetVarObj[PuntLetVarObj].Index = -1;

                PuntLetVarObj++;

            }

		}

		/// <summary>
		/// Handles one line inside a TYPE block. While the block is open, member declarations go
		/// through CercaVar into ListVar and TotalVar, so members get offsets from 0; ENDTYPE
		/// copies them into StruVar and resets both counters.
		/// </summary>
		private void InsertStru(string Lint)
		{

		    var i = 0;

		    string WCalc = string.Empty;

			var Line = Lint;

			DiscrDefine(Lint, ref Line);

			Lint = Line;

			var Index1 = BuilderUtils.InStr(0, Lint, " ");

			if (Index1 == -1)
			{
				WCalc = Lint;
			}
			else
			{
				BuilderUtils.strncpy(ref WCalc, Lint, Index1 - 1);
			}

			WCalc = WCalc.ToUpper(CultureInfo.InvariantCulture).Trim();

			if (WCalc == "TYPE")
			{
				BuilderUtils.strncpy(ref WCalc, Lint.Substring(Index1), Lint.Length - 1);
				WCalc = WCalc.ToUpper(CultureInfo.InvariantCulture).Trim();
				StruVar[PuntStruVar].NomeStru = WCalc;
			}
			else if (WCalc == "ENDTYPE")
			{

				for (i = 0; i < Nvar; i++)
				{
					StruVar[PuntStruVar].Addr[i] = ListVar[i].Addr;
					StruVar[PuntStruVar].BitOrg[i] = ListVar[i].BitOrg;
					StruVar[PuntStruVar].Code[i] = ListVar[i].Code;
					StruVar[PuntStruVar].Nome[i] = ListVar[i].Nome;
					StruVar[PuntStruVar].Tipo[i] = ListVar[i].Tipo;
					StruVar[PuntStruVar].TipoOrg[i] = ListVar[i].TipoOrg;
					StruVar[PuntStruVar].Vect[i] = ListVar[i].Vect;
					StruVar[PuntStruVar].Vettore[i] = ListVar[i].Vettore;
				}
				// The structure length is rounded up to a multiple of 2 when VersListCmd is at
				// most 3, else to a multiple of 4: 7 bytes become 8 either way, and 9 becomes 10
				// or 12.
				if (VersListCmd <= 3)
				{
					i = TotalVar / 2;

					if (i * 2 != TotalVar)
					{
						TotalVar++;
					}
				}
				else
				{
					i = TotalVar / 4;

					if (i * 4 != TotalVar)
					{
						TotalVar = TotalVar + (4 - (TotalVar - (i * 4)));
					}
				}

				StruVar[PuntStruVar].Lstru = TotalVar;
				StruVar[PuntStruVar].TotalVar = Nvar;
				PuntStruVar++;
				TotalVar = 0;
				Nvar = 0;
			}
			else
			{
				// NocontrStru is 1 only for the duration of this CercaVar call.
				NocontrStru = 1;
				CercaVar(Lint);
				NocontrStru = 0;
			}
		}

		/// <summary>
		/// Declares one variable from a line "NAME[(count)] AS TYPE", optionally followed by "
		/// $_EXPORT_$ text". It finds the type among TipiVar entries 1 to 53, picks near or far
		/// memory, aligns and assigns the address, and advances the counters. Errors use line -1
		/// and return without adding the variable.
		/// </summary>
		private void CercaVar(string s)
		{
			bool Trovato;
			bool IsStru;
			sbyte IsArr;

			int i, extraPar, v, t;
			int index;
			int Test;
			int IndexAs;

			int SubPar;

			string LineComm = string.Empty;

			string WStru = string.Empty;
			var Ovar = string.Empty;
			var Stru2 = string.Empty;
			var DefTipo = string.Empty;

			var BackCustHelp = string.Empty;

			int Index1;

			bool ItsDelegate;

		    var rp = s.Trim();

			if (string.IsNullOrEmpty(rp))
				return;

			var OrigString = String.Empty;

			DiscrDefine(rp, ref OrigString);

			LineComm = OrigString.ToUpper(CultureInfo.InvariantCulture).TrimEnd();
			Stru2 = string.Empty;
			IsStru = false;
			// When TrovaStru recognizes the type as a structure it may rewrite LineComm, and the
			// loop parses that text once more with IsStru set. IsStru prevents a second lookup, so
			// at most two passes are made, and Stru2 keeps the structure name.
			while (true)
			{
				Index1 = BuilderUtils.InStr(0, LineComm, " ");
				if (Index1 == -1)
				{
					ErrorRaise(SyntaxError[3], -1, LineComm, 3);
					return;
				}
				v = Index1;
				BuilderUtils.strncpy(ref WStru, LineComm, Index1 - 1);
				extraPar = 1;
				IsArr = 0;
				Index1 = BuilderUtils.InStr(0, WStru, "(");
				// An array count is the expression inside the first balanced parentheses,
				// evaluated by ValEspr; unbalanced parentheses or a negative count raise error 1.
				// Without parentheses the count is 1.
				if (Index1 != -1)
				{
					t = WStru.Length;
					SubPar = 0;
					for (i = Index1 - 1; i < t; i++)
					{
						if (WStru[i] == '(')
						{
							SubPar++;
						}
						if (WStru[i] == ')')
						{
							SubPar--;
						}
						if (SubPar == 0)
						{
							break;
						}
					}
					if (SubPar != 0)
					{
						ErrorRaise(SyntaxError[1], -1, WStru, 1);
						return;
					}
					BuilderUtils.strncpy(ref Ovar, WStru.Substring(Index1), i - Index1);
					extraPar = ValEspr(Ovar);
					if (extraPar < 0)
					{
						ErrorRaise(SyntaxError[1], -1, WStru, 1);
						return;
					}
					WStru = WStru.Substring(0, Index1 - 1);
					IsArr = 1;
				}

				if (ContrDup(WStru))
				{
					ErrorRaise(SyntaxError[2], -1, WStru, 2);
					return;
				}

				// The export text is written to ExpVar only when CountTask is 2; above 2 a warning
				// is raised instead, and the marker and text are cut from the line either way.
				Test = BuilderUtils.InStr(0, LineComm, " $_EXPORT_$");

				if (Test != -1)
				{

					BackCustHelp = OrigString.Substring(Test + 11).Trim();

					LineComm = LineComm.Substring(0, Test - 1).Trim();

					OrigString = OrigString.Substring(0, Test - 1).Trim();

					if (CountTask == 2)
					{
						BuilderUtils.fprintf(ExpVar, "{0} {1}\n", WStru, BackCustHelp);
					}

					if (CountTask > 2)
					{
						WarningRaise("The Variable type EXPORT is used only in the TASK MAIN", NlineaReal, "");
						AddError();
					}
				}

				IndexAs = BuilderUtils.InStr(v, LineComm, "AS");
				DefTipo = "CHAR";
				if (IndexAs == -1)
				{
					ErrorRaise(SyntaxError[3], -1, LineComm, 3);
					return;
				}
				// A "*" after AS declares a pointer: the stored type becomes PUNT and TipoDef
				// keeps the trailing text from the star. DELEGATE is stored as LONG with the
				// Delegate flag.
				Index1 = BuilderUtils.InStr(IndexAs, LineComm, "*");
			    if (Index1 == -1)
			        BuilderUtils.strncpy(ref Ovar, LineComm.Substring(IndexAs + 2), LineComm.Length - (IndexAs + 2));
			    else
			    {
			        Ovar = "PUNT";
			        DefTipo = LineComm.Substring(Index1).Trim();
			    }
			    Ovar = Ovar.Trim();
				if (Ovar == "DELEGATE")
				{
					ItsDelegate = true;
					Ovar = "LONG";
				}
				else
				{
					ItsDelegate = false;
				}

				Trovato = (!IsStru ? TrovaStru(Ovar, ref LineComm, WStru) != 0 : false);
				if (!Trovato)
					break;
				IsStru = true;
				Stru2 = Ovar;
			}

			i = 1;
			for (; i <= 53; i++)
			{
				if (TipiVar[i].Tipo != Ovar)
					continue;
				ListVar[Nvar].NomeSTruttura = Stru2;
				ListVar[Nvar].Delegate = ItsDelegate;
				ListVar[Nvar].Code = TipiVar[i].Code;
				ListVar[Nvar].Nome = WStru;
				ListVar[Nvar].Tipo = (sbyte) i;
				ListVar[Nvar].IsFunc = 0;
				ListVar[Nvar].Vettore = IsArr;
				ListVar[Nvar].TipoDef = DefTipo;

				index = ListVar[Nvar].Tipo;

				ushort Bank = 0;

				// A variable goes to far memory (Bank 1) when near memory is at its last byte or
				// when its full size would pass limit-1. With a limit of 100, TotalVar 90 and
				// three four-byte elements, 90+12 = 102 > 99, so it goes far.
				if (VersListCmd <= 3)
				{
					if (TotalVar == MaxMemNear - 1)
					{
						Bank = 1;
					}
					if (TotalVar + TipiVar[i].Nbyte*extraPar > MaxMemNear - 1) 
						Bank = 1;
				}
				else
				{
					if (TotalVar == MaxNearNg - 1)
					{
						Bank = 1;
					}
					if (TotalVar + TipiVar[i].Nbyte*extraPar > MaxNearNg - 1) 
						Bank = 1;
				}
				// The counter of the chosen bank is aligned before placing. When VersListCmd is at
				// most 3, every type except 1, and any structure, aligns to 2. Otherwise types 1,
				// 4 and 8 are not aligned unless they are a structure; 2 and 5 align to 2 and the
				// rest to 4. A counter of 5 becomes 8 for 4-byte alignment. index is reused as a
				// quotient.
				if (VersListCmd <= 3)
				{

					if ((index != 1 && index != 1 && index != 1) || IsStru)
					{
						if (Bank == 0)
						{
							index = TotalVar/2;
							if (index*2 != TotalVar)
							{
								TotalVar++;
							}
						}
						else
						{
							index = TotalVarFar/2;
							if (index*2 != TotalVarFar)
							{
								TotalVarFar++;
							}
						}
					}

				}
				else
				{
					bool CondiA = true;

					switch (index)
					{
						case 1:
						case 4:
						case 8:
							CondiA = false;
							break;
					}

					if (CondiA || IsStru)
					{
						if (Bank == 0)
						{
							if (index == 5 || index == 2)
							{
								index = TotalVar / 2;
								if (index * 2 != TotalVar)
								{
									TotalVar++;
								}
							}
							else
							{
								index = TotalVar / 4;
								if (index * 4 != TotalVar)
								{
									TotalVar = TotalVar + (4 - (TotalVar - (index * 4)));
								}
							}
						}
						else
						{
							if (index == 5 || index == 2)
							{
								index = TotalVarFar / 2;
								if (index * 2 != TotalVarFar)
								{
									TotalVarFar++;
								}
							}
							else
							{
								index = TotalVarFar / 4;
								if (index * 4 != TotalVarFar)
								{
									TotalVarFar = TotalVarFar + (4 - (TotalVarFar - (index * 4)));
								}
							}
						}
					}
				}

				// Near variables use TotalVar as the address. Far ones are mapped into the far
				// area: by OFFSET_MEM_FAR plus MaxMemNear when VersListCmd is at most 3, otherwise
				// by StartFarNg minus StartNearNg. Structure variables also record their address
				// in AddrStru, read by VediSeStru and CreaDebug.
				if (Bank == 0)
				{

					ListVar[Nvar].Addr = TotalVar;
					if (IsStru)
					{
						AddrStru[PuntAddrStru] = TotalVar;
						PuntAddrStru++;
					}
					ListVar[Nvar].LenTot = TipiVar[i].Nbyte*extraPar;
					TotalVar = TotalVar + (TipiVar[i].Nbyte*extraPar);
					ListVar[Nvar].Vect = extraPar;
				}
				else if (VersListCmd <= 3)
				{
					ListVar[Nvar].Addr = TotalVarFar + OFFSET_MEM_FAR + MaxMemNear;
					if (IsStru)
					{
						AddrStru[PuntAddrStru] = TotalVarFar + OFFSET_MEM_FAR + MaxMemNear;
						PuntAddrStru++;
					}
					ListVar[Nvar].LenTot = TipiVar[i].Nbyte*extraPar;
					TotalVarFar = TotalVarFar + (TipiVar[i].Nbyte*extraPar);
					ListVar[Nvar].Vect = extraPar;
				}
				else
				{
					ListVar[Nvar].Addr = TotalVarFar - StartNearNg + StartFarNg;
					if (IsStru)
					{
						AddrStru[PuntAddrStru] = TotalVarFar - StartNearNg + StartFarNg;
						PuntAddrStru++;
					}
					ListVar[Nvar].LenTot = TipiVar[i].Nbyte * extraPar;
					TotalVarFar = TotalVarFar + (TipiVar[i].Nbyte * extraPar);
					ListVar[Nvar].Vect = extraPar;
				}

				IncNvar();

				return;
			}

			// Reached only when no TipiVar entry from 1 to 53 matches the type name.
			ErrorRaise(SyntaxError[3], -1, LineComm, 3);

		}

	}
}
