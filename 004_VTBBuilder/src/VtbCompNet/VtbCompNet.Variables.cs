/*
 * Turns declaration lines into entries of ListVar, each with a type index, a storage code and an
 * address. InsertStru handles TYPE/ENDTYPE blocks, and InsertVarObj records property bindings.
 * CercaVar, CercaVarStatic, CercaVarStack and CercaVarStackNeg each allocate addresses from their
 * own running counter (TotalVar/TotalVarFar, TotalVarStatic, TotalVarStack, TotalVarStackNeg),
 * padding the counter for alignment where needed. Every variable whose type resolves to a
 * structure has its start cell pushed onto AddrStru. ContrTipoPunt later checks those cells
 * through VediSeStru when it folds a constant index into a VECT address. GetRes folds two constant
 * PUSH entries on the AreaSt stack into one. CreaDebug, run once all declarations are in, flattens
 * structure members into ListVar and dumps the whole table.
 */
using VTB2.Utils;
using Velrazo.Protocolls;
using System;
using System.IO;

namespace VTBBuilder.VtbCompNet {
	public partial class VtbCompNet {

		#region singola linea del compilatore
		/// <summary>
		/// Rewrites a VECT line that holds exactly one "PUSH #" constant into a direct "VECT @
		/// addr" line. Any other line comes back unchanged in Rets. The method returns true in
		/// every path. The code treats InStr results as one past the zero-based index of the match,
		/// and -1 as not found.
		/// </summary>
		private bool ContrTipoPunt(string Line, ref string Rets) {
			int t1, BPunt, t2, Found;
			string TipiV;
			int Address, RAddress, Length, LTot;
			string DStr;                /* Conversione delle variabili */

			TipiV = string.Empty;
			DStr = string.Empty;
			Address = 0;
			Length = 0;
			LTot = 0;
			RAddress = 0;

			t1 = BuilderUtils.InStr(0, Line, "VECT");
			BPunt = t1;                 /* Salva il VECT */
			if (t1 != -1) {
				t2 = BuilderUtils.InStr(0, Line, "PUSH #");      /* Cerca il PUSH # */
				Found = BuilderUtils.InStr(t2 + 1, Line, "PUSH #");
				Rets = Line;
				// A second "PUSH #" means the index is not a single constant, so Rets keeps the
				// original line.
				if (t2 != -1 && Found == -1) { /* Se c'e' piu' di un "PUSH #" va a vuoto */
					t1 = BuilderUtils.InStr(BPunt, Line, ",");
					Found = BuilderUtils.InStr(t1 + 1, Line, ",");
					// The element size comes from the first three letters after the second comma
					// following VECT: 1 by default, 2 for INT/UIN, 4 for LON/ULO. A '4' right
					// after the first comma overrides all of these with 18.
					TipiV = Line[Found].ToString() +
							Line[Found + 1] +
							Line[Found + 2];
					Length = 1;
					if (TipiV == "INT" || TipiV == "UIN")
						Length = 2;
					if (TipiV == "LON" || TipiV == "ULO")
						Length = 4;
					if (Line[t1] == '4')
						Length = 18;
					t1 = BuilderUtils.InStr(t2, Line, ",");
					t2 = t2 + 5;
					// DStr gets the digits between "PUSH #" and the next comma, which is the
					// constant index.
					BuilderUtils.strncpy(ref DStr, Line.Substring(t2), t1 - t2 - 1);
					LTot = ValueConverter.Val(DStr) * Length;
					t1 = BuilderUtils.InStr(BPunt, Line, ",");
					// The base address is read from just past "VECT @ " up to the first comma
					// after VECT.
					BuilderUtils.strncpy(ref DStr, Line.Substring(BPunt + 6), t1 - BPunt - 7);
					RAddress = ValueConverter.Val(DStr);
					// For a base that is a recorded structure start, the index is not scaled. For
					// example, base 100, index 3 and INT give 100+6=106, but 100+3=103 when 100 is
					// in AddrStru.
					if (VediSeStru(RAddress))
						LTot = LTot / Length;
					Address = RAddress + LTot;
					// The tail from the first comma after VECT on is kept as it is, so only the
					// address part changes.
					TipiV = Line.Substring(t1 - 1);
					Rets = string.Format("{0}{1}{2}", "VECT @ ", Address, TipiV);
				}
				return true;
			}
			else {
				Rets = Line;
				return true;
			}
		}

		/// <summary>
		/// Linear search of the structure start cells recorded so far (the first PuntAddrStru
		/// entries of AddrStru).
		/// </summary>
		private bool VediSeStru(int Addr) {
			int StCont;

			for (StCont = 0; StCont < PuntAddrStru; StCont++)
				if (AddrStru[StCont] == Addr)
					return true;

			return false;
		}

		/// <summary>
		/// Writes the variable table to the file Nome. It is meant to run after all declarations.
		/// It also appends every structure member to ListVar and advances Nvar, so a second call
		/// would append them again.
		/// </summary>
		private void CreaDebug(string Nome) {
			int i, j;
			string DStr;  /* Conversione delle variabili */
			StreamWriter Hf = null;

			Hf = new StreamWriter(Nome);

			BuilderUtils.fprintf(Hf, "--------- NOME,Addr,Tipo,Code,Dimensione,TipoOrg,BitOrg ---------\n");
			BuilderUtils.fprintf(Hf, "#BEGIN STRUCT\n");
			for (i = 0; i < PuntStruVarGen; i++) {
				BuilderUtils.fprintf(Hf, "#TYPE DEF\n");
				BuilderUtils.fprintf(Hf, "{0} {1} {2}\n", StruVarGen[i].NomeStru, StruVarGen[i].VettStru, StruVarGen[i].Lstru);
				for (j = 0; j < StruVarGen[i].TotalVar; j++) {
					// Each member becomes a flat "STRUCT.MEMBER" entry whose address is its offset
					// inside the type plus AddrStru[i]. Because it goes into ListVar, it is listed
					// again in the VAR section below.
					ListVar[Nvar].Nome = StruVarGen[i].NomeStru;
					ListVar[Nvar].Nome += "." + StruVarGen[i].Nome[j];
					BuilderUtils.fprintf(Hf, "{0}\n", ListVar[Nvar].Nome);
					ListVar[Nvar].Addr = StruVarGen[i].Addr[j] + AddrStru[i];
					ListVar[Nvar].Tipo = StruVarGen[i].Tipo[j];
					ListVar[Nvar].Code = StruVarGen[i].Code[j];
					ListVar[Nvar].Vect = StruVarGen[i].Vect[j];
					ListVar[Nvar].TipoOrg = StruVarGen[i].TipoOrg[j];
					ListVar[Nvar].BitOrg = StruVarGen[i].BitOrg[j];
					Nvar++;
				}
				BuilderUtils.fprintf(Hf, "#END TYPE\n");
			}
			BuilderUtils.fprintf(Hf, "#END STRUCT\n");
			BuilderUtils.fprintf(Hf, "#BEGIN VAR\n");
			// Entries with type index 9 print their type name joined to TipoDef by "_". BIT
			// entries print the byte size of their original type in the fifth field, and the bit
			// number as two digits. All other entries print the element count (Vect).
			for (i = 0; i < Nvar; i++)
				if (ListVar[i].Tipo == 9) {
					DStr = string.Format("{0}_{1}", TipiVar[(int)ListVar[i].Tipo].Tipo, ListVar[i].TipoDef);
					BuilderUtils.fprintf(Hf, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, DStr, ListVar[i].Code, ListVar[i].Vect, TipiVar[(int)ListVar[i].TipoOrg].Code, ListVar[i].BitOrg);
				}
				else {
					if (TipiVar[(int)ListVar[i].Tipo].Tipo == "BIT")
						BuilderUtils.fprintf(Hf, "{0},{1},{2},{3},{4},{5},{6:00}\n", ListVar[i].Nome, ListVar[i].Addr, TipiVar[(int)ListVar[i].Tipo].Tipo, ListVar[i].Code, TipiVar[(int)ListVar[i].TipoOrg].Nbyte, TipiVar[(int)ListVar[i].TipoOrg].Code, ListVar[i].BitOrg);
					else
						BuilderUtils.fprintf(Hf, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, TipiVar[(int)ListVar[i].Tipo].Tipo, ListVar[i].Code, ListVar[i].Vect, TipiVar[(int)ListVar[i].TipoOrg].Code, ListVar[i].BitOrg);
				}
			BuilderUtils.fprintf(Hf, "#END VAR\n");
			// The closing totals are the current values of the allocation counters used by the
			// CercaVar family.
			BuilderUtils.fprintf(Hf, "TOTAL VAR GEN {0}\n", TotalVar);
			BuilderUtils.fprintf(Hf, "TOTAL VAR FAR {0}\n", TotalVarFar);
			BuilderUtils.fprintf(Hf, "TOTAL VAR SDO {0}\n", TotalVarSdo);
			BuilderUtils.fprintf(Hf, "TOTAL VAR STATIC {0}\n", TotalVarStatic);
			BuilderUtils.fprintf(Hf, "TOTAL VAR SYSTEM {0}\n", TotalVarSystem);
			BuilderUtils.fprintf(Hf, "TOTAL VAR VCB {0}\n", TotalVarVCB);
			BuilderUtils.fprintf(Hf, "TOTAL VAR VSD {0}\n", TotalVarVSD);
			Hf.Flush();             /* Salva le variabili sul File */
			Hf.Close();
		}

		/// <summary>
		/// Folds the constants at AreaSt[Punta] and AreaSt[Punta+1] into one PUSH at Punta. Cosa
		/// selects the operation: 0 add, 1 subtract, 2 multiply, 3 divide. Any other value keeps
		/// the first operand. For example, PUSH #4 and PUSH #5 with Cosa 2 give "PUSH #20,1,LONG".
		/// </summary>
		private void GetRes(int Punta, sbyte Cosa) {
			int R1, R2;
			double RL1, RL2;
			int ApexS1, ApexS2;
			int W;
			bool Float;
			string S1, S2;
			S1 = string.Empty;
			S2 = string.Empty;

			Float = false;

			// Floating-point math is used if either operand mentions FLOAT or PcastFloat is set.
			// Otherwise both operands are parsed as integers.
			if (BuilderUtils.InStr(0, AreaSt[Punta], "FLOAT") != -1 || BuilderUtils.InStr(0, AreaSt[Punta + 1], "FLOAT") != -1)
				Float = true;
			if (PcastFloat)
				Float = true;

			if (!Float) {
				ApexS1 = BuilderUtils.InStr(0, AreaSt[Punta], ",");
				ApexS2 = BuilderUtils.InStr(0, AreaSt[Punta + 1], ",");
				// Substring(6) skips "PUSH #", and the length stops just before the first comma,
				// so only the number is copied.
				BuilderUtils.strncpy(ref S1, AreaSt[Punta].Substring(6), ApexS1 - 7);
				BuilderUtils.strncpy(ref S2, AreaSt[Punta + 1].Substring(6), ApexS2 - 7);
				R1 = ValueConverter.Val(S1);
				R2 = ValueConverter.Val(S2);
				if (Cosa == 0) R1 = R1 + R2;
				if (Cosa == 1) R1 = R1 - R2;
				if (Cosa == 2) R1 = R1 * R2;
				if (Cosa == 3) R1 = R1 / R2;
				AreaSt[Punta] = string.Format("PUSH #{0},1,LONG", R1);
			}
			else {
				ApexS1 = BuilderUtils.InStr(0, AreaSt[Punta], ",");
				ApexS2 = BuilderUtils.InStr(0, AreaSt[Punta + 1], ",");
				BuilderUtils.strncpy(ref S1, AreaSt[Punta].Substring(6), ApexS1 - 7);
				BuilderUtils.strncpy(ref S2, AreaSt[Punta + 1].Substring(6), ApexS2 - 7);
				RL1 = BuilderUtils.atof(S1);
				RL2 = BuilderUtils.atof(S2);
				if (Cosa == 0) RL1 = RL1 + RL2;
				if (Cosa == 1) RL1 = RL1 - RL2;
				if (Cosa == 2) RL1 = RL1 * RL2;
				if (Cosa == 3) RL1 = RL1 / RL2;
				// The shared numeric format is created on first use, so the float text always uses
				// the same number formatting.
				if (ValueConverter._ni == null)
					ValueConverter.CreateNumericInfo();
				var S = RL1.ToString(ValueConverter._ni);
				AreaSt[Punta] = "PUSH #" + S + ",1,FLOAT";
			}
			// Shifts everything from Punta+3 down by two, which drops the second operand and the
			// entry after it. The stack count falls by 2.
			for (W = Punta + 3; W < PuntAreaSt; W++)
				AreaSt[W - 2] = AreaSt[W];
			PuntAreaSt = PuntAreaSt - 2;
		}

		/// <summary>
		/// Reads three space-separated words: a property name, a function name and a kind. For
		/// example, "Speed SetSpeed PropertyLet" adds a LetVarObj entry named "SPEED" with Fcall
		/// "CALL SETSPEED".
		/// </summary>
		private void InsertVarObj(string Linea) { /* inserisce i nomi delle Call e Let */
			string NomeL = string.Empty;
			string NomeF = string.Empty;
			string CN;
			string Type = string.Empty;
			int Ap;
			Ap = BuilderUtils.InStr(0, Linea, " ");
			BuilderUtils.strncpy(ref NomeL, Linea, Ap);
			NomeL = NomeL.ToUpper().Trim();
			var Ap1 = BuilderUtils.InStr(Ap + 1, Linea, " ");
			BuilderUtils.strncpy(ref NomeF, Linea.Substring(Ap), Ap1 - Ap - 1);
			NomeF = NomeF.ToUpper().Trim();
			CN = string.Format("CALL {0}", NomeF);
			Ap = BuilderUtils.InStr(Ap1 + 1, Linea, " ");
			// With no fourth word, the kind runs to the end of the line. Otherwise it stops at the
			// next space and NomeF takes the rest, after CN has already been built.
			if (Ap == -1) {
				BuilderUtils.strncpy(ref Type, Linea.Substring(Ap1), Linea.Length - Ap1);
			}
			else {
				BuilderUtils.strncpy(ref Type, Linea.Substring(Ap1), Ap - Ap1 - 1);
				BuilderUtils.strncpy(ref NomeF, Linea.Substring(Ap), Linea.Length - Ap);
				NomeF = NomeF.Trim();
			}
			Type = Type.ToUpper().Trim();
			// Only these three kinds are stored; any other kind adds nothing. Fstringa is 1 only
			// for PROPERTYLETSTRING, and Index always starts at -1.
			if (Type == "PROPERTYLET") {
				LetVarObj[PuntLetVarObj].Nome = NomeL;
				LetVarObj[PuntLetVarObj].Fcall = CN;
				LetVarObj[PuntLetVarObj].Fstringa = 0;
				LetVarObj[PuntLetVarObj].Index = -1;
				PuntLetVarObj++;
				return;
			}
			if (Type == "PROPERTYGET") {
				GetVarObj[PuntGetVarObj].Nome = NomeL;
				GetVarObj[PuntGetVarObj].Fcall = CN;
				GetVarObj[PuntGetVarObj].Fstringa = 0;
				GetVarObj[PuntGetVarObj].Index = -1;
				PuntGetVarObj++;
				return;
			}
			if (Type == "PROPERTYLETSTRING") {
				LetVarObj[PuntLetVarObj].Nome = NomeL;
				LetVarObj[PuntLetVarObj].Fcall = CN;
				LetVarObj[PuntLetVarObj].Fstringa = 1;
				LetVarObj[PuntLetVarObj].Index = -1;
				PuntLetVarObj++;
				return;
			}
		}

		/// <summary>
		/// Handles the lines of a TYPE block. TYPE names the structure at PuntStruVar, every member
		/// line is allocated through CercaVar, and ENDTYPE closes the structure. Because ENDTYPE
		/// resets TotalVar and Nvar, member addresses are offsets inside the type.
		/// </summary>
		private void InsertStru(string Lint) {
			int BptV, i;
			string SV = string.Empty;
			string CompareLine = Lint;
			DiscrDefine(Lint, ref CompareLine);
			Lint = CompareLine;
			BptV = BuilderUtils.InStr(0, Lint, " ");
			if (BptV == -1)
				SV = Lint;
			else
				BuilderUtils.strncpy(ref SV, Lint, BptV - 1);
			SV = SV.ToUpper().Trim();
			if (SV == "TYPE") {
				BuilderUtils.strncpy(ref SV, Lint.Substring(BptV), Lint.Length - 1);
				SV = SV.ToUpper().Trim();
				StruVar[PuntStruVar].NomeStru = SV;
				return;
			}
			// Copies the first Nvar entries of ListVar in as the members of this structure.
			if (SV == "ENDTYPE") {
				for (i = 0; i < Nvar; i++) {
					StruVar[PuntStruVar].Addr[i] = ListVar[i].Addr;
					StruVar[PuntStruVar].BitOrg[i] = ListVar[i].BitOrg;
					StruVar[PuntStruVar].Code[i] = ListVar[i].Code;
					StruVar[PuntStruVar].Nome[i] = ListVar[i].Nome;
					StruVar[PuntStruVar].Tipo[i] = ListVar[i].Tipo;
					StruVar[PuntStruVar].TipoOrg[i] = ListVar[i].TipoOrg;
					StruVar[PuntStruVar].Vect[i] = ListVar[i].Vect;
					StruVar[PuntStruVar].Vettore[i] = ListVar[i].Vettore;
				}
				// Rounds the structure size up to a multiple of 2 when VersListCmd is 3 or less,
				// otherwise to a multiple of 4. For example, 7 becomes 8 in both cases, while 6
				// becomes 8 only in the second.
				if (VersListCmd <= 3) {
					BptV = TotalVar / 2;
					if ((BptV * 2) != TotalVar)
						TotalVar++;
				}
				else {
					BptV = TotalVar / 4;
					if ((BptV * 4) != TotalVar)
						TotalVar = TotalVar + (4 - (TotalVar - (BptV * 4)));
				}
				StruVar[PuntStruVar].Lstru = TotalVar;
				StruVar[PuntStruVar].TotalVar = Nvar;
				PuntStruVar++;
				TotalVar = 0;
				Nvar = 0;
			}
			else {
				// NocontrStru is 1 only for the length of this CercaVar call.
				NocontrStru = 1;
				CercaVar(Lint);
				NocontrStru = 0;
			}
		}

		/// <summary>
		/// Declares one global variable from a line of the form "NAME[(dim)] AS TYPE" with an
		/// optional "*" or export marker, then allocates it in near or far memory. Errors stop the
		/// method before anything is added to ListVar.
		/// </summary>
		private void CercaVar(string s) {
			bool ContrDupStru, Stru;
			sbyte Vettore;
			int TrQuanti;
			string NomeVar = string.Empty;
			string TrVettore = string.Empty;
			string Lin = string.Empty;
			string LinB = String.Empty;
			string TipoV = String.Empty;
			string TipoS = String.Empty;
			int TrType;
			int iVarType;
			string expStr;
			bool ExpF;
			int j;
			int k;
			int space;
			int apex;
			bool vectNearOver;
			Lin = s.Trim();
			if(String.IsNullOrEmpty(Lin)) return;
			
			
			string CompareLine = string.Empty;
			DiscrDefine(Lin, ref CompareLine);
			Lin = CompareLine;
			Lin = Lin.ToUpper();
			Lin = Lin.TrimEnd();

			TipoV = string.Empty;
			vectNearOver = false;
			Stru = false;
			var primaDiIsAs = 0;

			// Runs a second pass only when TrovaStru reports the type as a structure. TrovaStru
			// may rewrite Lin, which is then reparsed with Stru set. LinB keeps the structure type
			// name.
			while (true) {
				j = BuilderUtils.InStr(0, Lin, " ");
				if (j == -1) {
					ErrorRaise(SyntaxError[3], -1, Lin, 3);
					return;
				}
				primaDiIsAs = j;
				BuilderUtils.strncpy(ref NomeVar, Lin, j - 1);
				TrQuanti = 1;
				Vettore = 0;
				// Finds the parenthesis that matches the first "(" by counting depth. For
				// "A(2*(3+1))", TrVettore becomes "2*(3+1)", which goes to ValEspr, and the name
				// becomes "A".
				j = BuilderUtils.InStr(0, NomeVar, "(");
				if (j != -1) {
					k = NomeVar.Length;
					space = 0;
					apex = j - 1;
					for (; apex < k; apex++) {
						if (NomeVar[apex] == '(')
							space = space + 1;
						if (NomeVar[apex] == ')')
							space = space - 1;
						if (space == 0)
							break;
					}
					if (space != 0) {
						ErrorRaise(SyntaxError[1], -1, NomeVar, 1);
						return;
					}
					BuilderUtils.strncpy(ref TrVettore, NomeVar.Substring(j), apex - j);
					TrQuanti = ValEspr(TrVettore);
					NomeVar = NomeVar.Substring(0, j - 1);
					Vettore = 1;
				}
				if (ContrDup(NomeVar)) {
					ErrorRaise(SyntaxError[2], -1, NomeVar, 2);
					return;
				}
				// The export text is taken from CompareLine, which keeps its original case, and is
				// removed from both strings before the type is parsed. It is written to ExpVar
				// only while CountTask is 2.
				j = BuilderUtils.InStr(0, Lin, " $_EXPORT_$");			/* vede se deve esportare */
				if (j != -1) {
					expStr = String.Concat(CompareLine.Substring(j + 11)).Trim();
					Lin = String.Concat(Lin.Substring(0, j - 1)).Trim();
					CompareLine = String.Concat(CompareLine.Substring(0, j - 1)).Trim();
					if (CountTask == 2) {
						BuilderUtils.fprintf(ExpVar, "{0} {1}\n", NomeVar, expStr);
					}
					if (CountTask > 2) {
						WarningRaise("The Variable type EXPORT is used only in the TASK MAIN", NlineaReal, "");
						AddError();
					}
				}
				j = BuilderUtils.InStr(primaDiIsAs, Lin, "AS");          /* Vede il tipo */
				TipoV = "CHAR";
				if (j == -1) {
					ErrorRaise(SyntaxError[3], -1, Lin, 3);
					return;
				}
				// A "*" after AS makes the type PUNT and stores the text from the asterisk in
				// TipoDef. Otherwise TipoDef stays "CHAR".
				k = BuilderUtils.InStr(j, Lin, "*");
				if (k == -1) { 	/* Non c'e' asteris */
					TipoS = Lin.Substring(j + 2, Lin.Length - (j + 2));
				}
				else {
					TipoS = "PUNT";
					TipoV = Lin.Substring(k).Trim();
				}
				TipoS = TipoS.Trim();
				// DELEGATE is stored as a LONG with the Delegate flag set.
				if (TipoS == "DELEGATE") {
					ExpF = true;
					TipoS = "LONG";
				}
				else
					ExpF = false;
				if (!Stru)
					ContrDupStru = TrovaStru(TipoS, ref Lin, NomeVar) != 0;
				else
					ContrDupStru = false;
				if (!ContrDupStru)
					break;
				Stru = true;
				LinB = TipoS;
			}

			// The type name is matched against table entries 1 to 53. If none match, the syntax
			// error at the end is raised.
			for (iVarType = 1; iVarType <= 53; iVarType++) {	/* 53 sono i types */
				if (TipiVar[iVarType].Tipo == TipoS) {
					ListVar[Nvar].NomeSTruttura = LinB;
					ListVar[Nvar].Delegate = ExpF;
					ListVar[Nvar].Code = TipiVar[iVarType].Code;
					ListVar[Nvar].Nome = NomeVar;
					ListVar[Nvar].Tipo = (sbyte)iVarType;
					ListVar[Nvar].IsFunc = 0;
					ListVar[Nvar].Vettore = Vettore;
					ListVar[Nvar].TipoDef = TipoV;
					TrType = ListVar[Nvar].Tipo;

					// vectNearOver is local, so each declaration is judged on its own. A variable
					// moves to far memory once TotalVar has reached the near limit minus one, or
					// once Nbyte times the count would pass that limit. A later, smaller variable
					// can still land in near memory.
					if (VersListCmd <= 3) {
						if (TotalVar == MaxMemNear - 1)
							vectNearOver = true;   /* Fine memoria near */
						if ((TotalVar + (TipiVar[iVarType].Nbyte * TrQuanti)) > (MaxMemNear - 1))
							vectNearOver = true;   /* Fine memoria near */
						// Up to VersListCmd 3, every type except index 1, and every structure,
						// starts on an even address in whichever area it lands in.
						if (TrType != 1 && TrType != 1 && TrType != 1 || Stru) {
							if (!vectNearOver) {
								TrType = TotalVar / 2;
								if ((TrType * 2) != TotalVar)
									TotalVar++;
							}
							else {
								TrType = TotalVarFar / 2;
								if ((TrType * 2) != TotalVarFar)
									TotalVarFar++;
							}
						}
					}
					else {
						if (TotalVar == MaxNearNg - 1)
							vectNearOver = true;   /* Fine memoria near */
						if ((TotalVar + (TipiVar[iVarType].Nbyte * TrQuanti)) > (MaxNearNg - 1))
							vectNearOver = true;   /* Fine memoria near */
					}
					if (VersListCmd > 3) {
						bool var_stru = false;
						if (Stru) var_stru = true;

						// From VersListCmd 4 on, types 1, 4 and 8 are left unaligned unless they
						// are a structure. Types 2 and 5 are rounded to a multiple of 2 and all
						// others to 4; for example, a counter of 13 becomes 16.
						if ((TrType != 1 && TrType != 4 && TrType != 8) || var_stru) {
							if (!vectNearOver) {
								if (TrType == 5 || TrType == 2) {
									TrType = TotalVar / 2;
									if ((TrType * 2) != TotalVar)
										TotalVar++;
								}
								else {
									TrType = TotalVar / 4;
									if ((TrType * 4) != TotalVar)
										TotalVar = TotalVar + (4 - (TotalVar - (TrType * 4)));
								}

							}
							else {
								if (TrType == 5 || TrType == 2) {
									TrType = TotalVarFar / 2;
									if ((TrType * 2) != TotalVarFar)
										TotalVarFar++;
								}
								else {
									TrType = TotalVarFar / 4;
									if ((TrType * 4) != TotalVarFar)
										TotalVarFar = TotalVarFar + (4 - (TotalVarFar - (TrType * 4)));
								}
							}
						}
					}


					// A near variable takes the current TotalVar as its address, and the counter
					// then advances by Nbyte times the element count.
					if (!vectNearOver) {
						ListVar[Nvar].Addr = TotalVar;
						if (Stru) {
							AddrStru[PuntAddrStru] = TotalVar;   /* Cella di inizio struttura */
							PuntAddrStru++;
						}
						ListVar[Nvar].LenTot = (TipiVar[iVarType].Nbyte * TrQuanti);
						TotalVar = TotalVar + (TipiVar[iVarType].Nbyte * TrQuanti);
						ListVar[Nvar].Vect = TrQuanti;

					}
					else {
						// Far addresses are offset by OFFSET_MEM_FAR plus MaxMemNear (VersListCmd
						// 3 or less) or by StartFarNg minus StartNearNg (newer versions), while
						// TotalVarFar itself counts from its own start.
						if (VersListCmd <= 3) {
							ListVar[Nvar].Addr = TotalVarFar + OFFSET_MEM_FAR + MaxMemNear;
							if (Stru) {
								AddrStru[PuntAddrStru] = TotalVarFar + OFFSET_MEM_FAR + MaxMemNear;   /* Cella di inizio struttura */
								PuntAddrStru++;
							}
							ListVar[Nvar].LenTot = (TipiVar[iVarType].Nbyte * TrQuanti);
							TotalVarFar = TotalVarFar + (TipiVar[iVarType].Nbyte * TrQuanti);
							ListVar[Nvar].Vect = TrQuanti;
						}
						else {
							ListVar[Nvar].Addr = TotalVarFar - StartNearNg + StartFarNg;
							if (Stru) {
								AddrStru[PuntAddrStru] = TotalVarFar - StartNearNg + StartFarNg;   /* Cella di inizio struttura */
								PuntAddrStru++;
							}
							ListVar[Nvar].LenTot = (TipiVar[iVarType].Nbyte * TrQuanti);
							TotalVarFar = TotalVarFar + (TipiVar[iVarType].Nbyte * TrQuanti);
							ListVar[Nvar].Vect = TrQuanti;
						}
					}
					IncNvar();
					return;
				}
			}
			ErrorRaise(SyntaxError[3], -1, Lin, 3);
			return;
		}

		/// <summary>
		/// Works like CercaVar but for static variables. The size inside parentheses is read with
		/// Val, from the first "(" to the first ")", with no nesting. Only table types whose Code
		/// is 8 are accepted, and space comes from TotalVarStatic.
		/// </summary>
		private void CercaVarStatic(string str) {
			int iVarType;
			bool ContrDupStru, Stru;
			sbyte Vettore;
			int j, k, ApiceD;
			int TrQuanti, TrType;
			string NomeVar = string.Empty;
			string TrVettore = string.Empty;
			string Lin = string.Empty;
			string LinB = string.Empty;
			string TipoV = string.Empty;
			DiscrDefine(str, ref LinB);
			Lin = String.Concat(LinB.ToUpper().TrimEnd());

			TipoV = string.Empty;
			Stru = false;

			while (true) {
				j = BuilderUtils.InStr(0, Lin, " ");
				k = j;
				BuilderUtils.strncpy(ref NomeVar, Lin, j - 1);
				TrQuanti = 1;
				Vettore = 0;
				j = BuilderUtils.InStr(0, NomeVar, "(");
				if (j != -1) {
					ApiceD = BuilderUtils.InStr(0, NomeVar, ")");
					if (ApiceD == -1) {
						ErrorRaise(SyntaxError[1], -1, NomeVar, 1);
						return;
					}
					BuilderUtils.strncpy(ref TrVettore, NomeVar.Substring(j), ApiceD - j - 1);
					TrQuanti = ValueConverter.Val(TrVettore);
					NomeVar = NomeVar.Substring(0, j - 1);
					Vettore = 1;
				}
				if (ContrDup(NomeVar)) {
					ErrorRaise(SyntaxError[2], -1, NomeVar, 2);
					return;
				}
				j = BuilderUtils.InStr(k, Lin, "AS");
				if (j == -1) {
					ErrorRaise(SyntaxError[3], -1, Lin, 3);
					return;
				}
				// Everything after AS is taken as the type, so no "*" or export handling applies
				// here.
				TipoV = Lin.Substring(j + 2).Trim();
				if (!Stru)
					ContrDupStru = TrovaStru(TipoV, ref Lin, NomeVar) != 0;
				else
					ContrDupStru = false;
				if (!ContrDupStru)
					break;
				Stru = true;
			}

			for (iVarType = 1; iVarType <= 53; iVarType++) {    /* 53 sono i types */
				if (TipiVar[iVarType].Tipo == TipoV && TipiVar[iVarType].Code == 8) {
					ListVar[Nvar].Code = TipiVar[iVarType].Code;
					ListVar[Nvar].Nome = NomeVar;
					ListVar[Nvar].Tipo = (sbyte)iVarType; //type
					ListVar[Nvar].Vettore = Vettore;
					TrType = ListVar[Nvar].Tipo;
					ListVar[Nvar].IsFunc = 0;
					if (VersListCmd <= 3) {
						if (TrType != 1 && TrType != 1 && TrType != 1) { /* Difende gli INT */
							TrType = TotalVarStatic / 2;
							if ((TrType * 2) != TotalVarStatic)
								TotalVarStatic++;
						}
					}
					else {
						// The same alignment as CercaVar for newer versions, except that
						// structures get no extra alignment here.
						switch (TrType) {
							case 1:
							case 4:
							case 8:
								break;
							default:
								if (TrType == 5 || TrType == 2) {
									TrType = TotalVarStatic / 2;
									if ((TrType * 2) != TotalVarStatic)
										TotalVarStatic++;
								}
								else {
									TrType = TotalVarStatic / 4;
									if ((TrType * 4) != TotalVarStatic)
										TotalVarStatic = TotalVarStatic + (4 - (TotalVarStatic - (TrType * 4)));
								}
								break;
						}

					}
					ListVar[Nvar].Addr = TotalVarStatic;
					if (Stru) {
						AddrStru[PuntAddrStru] = TotalVarStatic;      /* Cella di inizio struttura */
						PuntAddrStru++;
					}
					TotalVarStatic += (TipiVar[iVarType].Nbyte * TrQuanti);
					ListVar[Nvar].LenTot = (TipiVar[iVarType].Nbyte * TrQuanti);
					ListVar[Nvar].Vect = TrQuanti;
					IncNvar();
					return;
				}
			}
			ErrorRaise(SyntaxError[3], -1, Lin, 3);
			return;
		}

		/// <summary>
		/// Declares a variable on the positive stack. Arrays are rejected. The duplicate check
		/// looks only at entries already marked IsFunc, and only types with Code 9 match. The
		/// address is the current TotalVarStack, which grows by Nbyte with no alignment. No
		/// structure start is recorded.
		/// </summary>
		private void CercaVarStack(string str) {
			int iVarType;
			bool ContrDupStru, Stru;
			sbyte Vettore;
			int j, k;
			int TrQuanti, TrType;
			string NomeVar = string.Empty;
			string Lin = string.Empty;
			string LinB = String.Empty;
			string TipoV = String.Empty;
			string Tipo = String.Empty;
			DiscrDefine(str, ref LinB);
			Lin = LinB.ToUpper().TrimEnd();

			TipoV = string.Empty;
			Stru = false;

			while (true) {
				j = BuilderUtils.InStr(0, Lin, " ");
				k = j;
				BuilderUtils.strncpy(ref NomeVar, Lin, j - 1);
				TrQuanti = 1;
				Vettore = 0;
				j = BuilderUtils.InStr(0, NomeVar, "(");
				if (j != -1) {
					ErrorRaise(SyntaxError[11], -1, NomeVar, 11);
					return;
				}
				if (ContrDupVarFunc(NomeVar)) {
					ErrorRaise(SyntaxError[2], -1, NomeVar, 2);
					return;
				}
				j = BuilderUtils.InStr(k, Lin, "AS");
				TipoV = "CHAR";
				if (j == -1) {
					ErrorRaise(SyntaxError[3], -1, Lin, 3);
					return;
				}
				k = BuilderUtils.InStr(j, Lin, "*");
				if (k == -1) {
					Tipo = Lin.Substring(j + 2);
				}
				else {
					Tipo = "PUNT";
					TipoV = Lin.Substring(k);
					TipoV = TipoV.Trim();
				}
				Tipo = Tipo.Trim();
				if (!Stru)
					ContrDupStru = TrovaStru(Tipo, ref Lin, NomeVar) != 0;
				else
					ContrDupStru = false;
				if (!ContrDupStru)
					break;
				Stru = true;
			}
			for (iVarType = 1; iVarType <= 53; iVarType++) {    /* 53 sono i types */
				if (TipiVar[iVarType].Tipo == Tipo && TipiVar[iVarType].Code == 9) {
					ListVar[Nvar].Code = TipiVar[iVarType].Code;
					ListVar[Nvar].Nome = NomeVar;
					ListVar[Nvar].Tipo = (sbyte)iVarType;
					ListVar[Nvar].IsFunc = 1;
					ListVar[Nvar].Vettore = Vettore;
					ListVar[Nvar].TipoDef = TipoV;
					TrType = ListVar[Nvar].Tipo;
					ListVar[Nvar].Addr = TotalVarStack;
					TotalVarStack += (TipiVar[iVarType].Nbyte);
					ListVar[Nvar].Vect = TrQuanti;
					IncNvar();
					return;
				}
			}
			ErrorRaise(SyntaxError[3], -1, Lin, 3);
			return;
		}

		/// <summary>
		/// Declares a local variable at a negative stack offset, which is allowed only while
		/// CompFunc is nonzero. Arrays are rejected, and only types with Code 9 match.
		/// </summary>
		private void CercaVarStackNeg(string str) {
			sbyte ContrStru;
			int iVarType;
			bool Stru;
			sbyte Vettore;
			int j = 0, k;
			int TrQuanti, TrType;
			string NomeVar = string.Empty;
			string Lin = string.Empty;
			string TipoV = String.Empty;
			string Tipo = String.Empty;
			string LinBis = str;
			if (CompFunc == 0) { /* No loccation */
				ErrorRaise(SyntaxError[10], NlineaReal, "", 10);
				return;
			}
			DiscrDefine(str, ref LinBis);
			Lin = String.Concat(LinBis.ToUpper()).TrimEnd();  /* upper and trim end */

			Stru = false;

			while (true) {
				j = BuilderUtils.InStr(0, Lin, " ");
				k = j;
				BuilderUtils.strncpy(ref NomeVar, Lin, j - 1);
				TrQuanti = 1;
				Vettore = 0;
				j = BuilderUtils.InStr(0, NomeVar, "(");
				if (j != -1) {
					ErrorRaise(SyntaxError[ISTR_PLC_OUT], -1, NomeVar, ISTR_PLC_OUT);
					return;
				}

				if (ContrDupVarFunc(NomeVar)) {
					ErrorRaise(SyntaxError[2], -1, NomeVar, 2);
					return;
				}
				j = BuilderUtils.InStr(k, Lin, "AS");
				TipoV = "CHAR";
				if (j == -1) {
					ErrorRaise(SyntaxError[3], -1, Lin, 3);
					return;
				}
				k = BuilderUtils.InStr(j, Lin, "*");
				if (k == -1) {
					Tipo = Lin.Substring(j + 2);
				}
				else {
					Tipo = "PUNT";
					TipoV = Lin.Substring(k);
					TipoV = TipoV.Trim();
				}
				Tipo = Tipo.Trim();
				if (!Stru)
					ContrStru = TrovaStru(Tipo, ref Lin, NomeVar);
				else
					ContrStru = 0;
				if (ContrStru == 0)
					break;
				Stru = true;
			}
			for (iVarType = 1; iVarType <= 53; iVarType++) {    /* 53 sono i types */
				if (TipiVar[iVarType].Tipo == Tipo && TipiVar[iVarType].Code == 9) {
					ListVar[Nvar].Code = TipiVar[iVarType].Code;
					ListVar[Nvar].Nome = NomeVar;
					ListVar[Nvar].Tipo = (sbyte)iVarType;
					ListVar[Nvar].IsFunc = 1;
					ListVar[Nvar].Vettore = Vettore;
					ListVar[Nvar].TipoDef = TipoV;
					TrType = ListVar[Nvar].Tipo;
					// The first variable reserves its own size before taking its address. For
					// example, sizes 2 then 4 give addresses -2 and -4, while TotalVarStackNeg
					// goes from 0 to 4 to 8.
					if (TotalVarStackNeg == 0)
						TotalVarStackNeg += (TipiVar[iVarType].Nbyte * TrQuanti);
					ListVar[Nvar].Addr = -TotalVarStackNeg;
					if (Stru) {
						AddrStru[PuntAddrStru] = -TotalVarStackNeg;      /* Cella di inizio struttura */
						PuntAddrStru++;
					}
					TotalVarStackNeg += (TipiVar[iVarType].Nbyte * TrQuanti);
					// StackSize for the current function adds up only the declared sizes (6 in the
					// example above), not the counter's padding.
					StackSize[PuntStackSize] += (TipiVar[iVarType].Nbyte * TrQuanti);
					ListVar[Nvar].Vect = TrQuanti;
					IncNvar();
					return;
				}
			}
			ErrorRaise(SyntaxError[3], -1, Lin, 3);
			return;
		}

		/// <summary>
		/// Sets AddrListVar to the index of the first entry with the same name. It stays 0 when
		/// there is no match or when ListVar is empty.
		/// </summary>
		private bool ContrDup(string Nome) {
			int i;
			AddrListVar = 0;
			if (Nvar == 0) return false;
			for (i = 0; i < Nvar; i++)
				if (ListVar[i].Nome == Nome) {
					AddrListVar = i;
					return true;
				}
			return false;
		}

		/// <summary>
		/// Same search as ContrDup, but only entries with IsFunc 1 count as duplicates.
		/// </summary>
		private bool ContrDupVarFunc(string Nome) {
			int i;
			AddrListVar = 0;
			if (Nvar == 0)
				return false;
			for (i = 0; i < Nvar; i++)
				if (ListVar[i].Nome == Nome && ListVar[i].IsFunc == 1) {
					AddrListVar = i;
					return true;
				}
			return false;
		}
		#endregion
	}
}
