/*
 * Holds the setup and declaration-parsing helpers of the VTBNet compiler. They reset the shared
 * tables and counters, expand define aliases and SIZEOF expressions in source lines, split each
 * statement into an instruction keyword and its operands, and register declared variables of
 * several memory classes into ListVar at Nvar. Every routine works on fields of the partial class
 * (ListVar, DefineArea, StruVar/StruVarGen, AreaSt, StrBox and the Total* counters), so InitVar
 * must run before a pass, and a define must be stored by CercaDefine before DiscrDefine can
 * substitute it. Generated lines go through InsertBox into AreaSt and StrBox; OttimizzaPush later
 * folds and rebuilds them.
 */
using System;
using VTB2.Utils;
using System.IO;
using Velrazo.Protocolls;

namespace VTBBuilder.VtbCompNet
{
	/// <summary>
	/// Class that contain the compiler for VTBNet
	/// </summary>
	public partial class VtbCompNet
	{
	/// <summary>
	///Inizializza le variabili globali per la compilazione
	/// </summary>
		private void InitVar()
		{
	
			// reinizializzo i valori globali (necessario nel caso di lunghe sessioni di traduzione)
			VarCondivise = 0;
			PuntStackSize = 0;
			PuntLabelTolte = 0;
			CompFunc = 0;
	
			// Reinizializza le variabili
			TotalVar = 0;
			// The Total* counters act as allocation cursors: CercaVarVCB and CercaVarSystem give a
			// variable the current value as its Addr and then advance it by the bytes used, and
			// CercaVarVSD advances TotalVarVSD by 18. They must be zero before the first
			// declaration of a pass.
			TotalVarFar = 0;
			TotalVarVSD = 0;
			TotalVarStatic = 0;
			TotalVarVCB = 0;
			TotalVarSystem = 0;
			TotalVarSdo = 0;
	
			PuntAreaSt = 0;
			StrBox = string.Empty;
			PuntStruVirg = 0;
			StrError = string.Empty;
			PuntLabel = 0;
			PuntFunz = 0;
	
			// These two marker strings are set again on every pass rather than once, together with
			// the other per-session globals.
			PartenzaFunzione = "PARTENZA FUNZIONE";
			FineFunzione = "FINE FUNZIONE";
	
			PuntAddrStru = 0;
			NjumpBit = 0;
			IsAddr = 0;
			PuntStruVar = 0;
			PuntStruVarGen = 0;
			NocontrStru = 0;
	
			// Inizializza le strutture
			Int32 i;
			// Every slot gets a new object instead of being cleared, so no entry from an earlier
			// translation survives. The literal bounds (1000, 3000, 120, 100) are used as array
			// capacities; a shorter array would make these loops throw IndexOutOfRangeException.
			for (i = 0; i < 1000; i++)
			{ 
				StruVar[i] = new VtbCompNetStruVars();
				StruVarGen[i] = new VtbCompNetStruVars();
			}
	
	
			for (i = 0; i < MAX_STRU_SVAR; i++)
			{ 
				// Prot is zeroed explicitly on each fresh variable entry.
				ListVar[i] = new VtbCompNetSvar();    
				ListVar[i].Prot = 0;
			}
	
			for (i = 0; i < 1000; i++)
				LetVarObj[i] = new VtbCompNetSvarObj();
	
			for (i = 0; i < 1000; i++)
				GetVarObj[i] = new VtbCompNetSvarObj();
	
			for (i = 0; i < 1000; i++)
				DefineArea[i] = new VtbCompNetStruDefine();
	
			for (i = 0; i < 3000; i++)
			{ 
				StackSize[i] = 0;
				ListFunz[i] = new VtbCompNetStruFunc();
			}
	
			for (i = 0; i < 3000; i++)
				ListIf[i] = new VtbCompNetStruIf();
	
			for (i = 0; i < 120; i++)
				TotalDefr[i] = string.Empty;
	
			for (i = 0; i < 3000; i++)
				ListWhile[i] = new VtbCompNetStruWhile();
	
			// ListCase is two-dimensional: MAX_STRU_VIRG rows of 100 case entries each, all
			// allocated here.
			for (i = 0; i < MAX_STRU_VIRG; i++)
				for (Int32 j = 0; j < 100; j++)
				{ 

				ListCase[i, j] = new VtbCompNetStruCase();
				}

			for (i = 0; i < 3000; i++)
				ListFor[i] = new VtbCompNetStruFor();
		}
		/// <summary>
		/// Checks whether Tipo names a declared structure and, if it does, creates an instance
		/// named Nome in StruVarGen and rewrites the declaration Lt as a CHAR array large enough to
		/// hold it. Returns 0 when structure checking is disabled (NocontrStru == 1), no structure
		/// exists or Tipo is unknown; otherwise 1.
		/// </summary>
		private sbyte TrovaStru(string Tipo, ref string Lt, string Nome)
		{
			Int32 i, j, len, inps;
			bool trovato;
			string nvett = string.Empty;
			if (NocontrStru == 1 || PuntStruVar == 0)
				return 0;
			trovato = false;
			// The scan includes index PuntStruVar itself; after the break, i is the matching
			// structure and is reused by the copy below.
			for (i = 0; i <= PuntStruVar; i++)
			{
				if (StruVar[i].NomeStru == Tipo)
				{
					trovato = true;
					break;
				}
			}
			if (!trovato)
				return 0;
			sbyte retval = 1;
			// Creo la variabile
			StruVarGen[PuntStruVarGen].NomeStru = Nome;
			StruVarGen[PuntStruVarGen].OrgStru = Tipo;
			// The layout is copied node by node for indexes 0 to TotalVar inclusive, so the
			// instance keeps its own addresses, names and types.
			for (j = 0; j <= StruVar[i].TotalVar; j++)
			{
				// copio il nodo della struttura
				StruVarGen[PuntStruVarGen].Addr[j] = StruVar[i].Addr[j];
				StruVarGen[PuntStruVarGen].BitOrg[j] = StruVar[i].BitOrg[j];
				StruVarGen[PuntStruVarGen].Code[j] = StruVar[i].Code[j];
				StruVarGen[PuntStruVarGen].Nome[j] = StruVar[i].Nome[j];
				StruVarGen[PuntStruVarGen].Tipo[j] = StruVar[i].Tipo[j];
				StruVarGen[PuntStruVarGen].TipoOrg[j] = StruVar[i].TipoOrg[j];
				StruVarGen[PuntStruVarGen].Vect[j] = StruVar[i].Vect[j];
				StruVarGen[PuntStruVarGen].Vettore[j] = StruVar[i].Vettore[j];
			}
			StruVarGen[PuntStruVarGen].Lstru = StruVar[i].Lstru;
			StruVarGen[PuntStruVarGen].TotalVar = StruVar[i].TotalVar;
	
			// ora discrimino se la variabile è un vettore di strutture oppure no
			inps = BuilderUtils.InStr(0, Lt, "(");
			// Without a parenthesis the declaration is a single structure: for Nome "P" and Lstru
			// 12, Lt becomes "P(12) AS CHAR" and VettStru is 1.
			if (inps == -1)
			{
				BuilderUtils.sprintf(ref Lt, "{0}({1}) AS CHAR", Nome, StruVar[i].Lstru);
				StruVarGen[PuntStruVarGen].VettStru = 1;
			}
			else
			{
				// With a parenthesis the element count is read between the brackets and the CHAR
				// size is count times Lstru: 5 elements of a 12-byte structure give "P(60) AS
				// CHAR" and VettStru 5.
				j = BuilderUtils.InStr(inps, Lt, ")");
				BuilderUtils.strncpy(ref nvett, Lt.Substring(inps), (j - inps) - 1);
				Int32 val = ValueConverter.Val(nvett);
				StruVarGen[PuntStruVarGen].VettStru = val;
				Int32 chars = val * StruVar[i].Lstru;
				BuilderUtils.sprintf(ref Lt, "{0}({1}) AS CHAR", Nome, chars);
			}
	
			// PuntStruVarGen advances once per instance and bounds the searches in DiscrSizeOf.
			PuntStruVarGen++;
			return retval;
		}	
		/// <summary>
		/// Linear search over the PuntDefine stored defines; Rets is set to an empty string first,
		/// so callers detect a missing define by its zero length.
		/// </summary>
		private void CercaDef(string Def, ref string Rets)
		{
			Int32 i;
			string Temp = string.Empty;
			Rets = Temp;
			for (i = 0; i < PuntDefine; i++)
			{
				if (Def == DefineArea[i].Nome)
				{
					Rets = DefineArea[i].Alias;
					return;
				}
			}
		}	
		/// <summary>
		/// Rebuilds Lint token by token: a token ends at an operator, space, comma or control
		/// character, is replaced by its define alias when one exists, and is written back followed
		/// by the delimiter. Example: with K defined as 10, "K 'c" gives "10 'c".
		/// </summary>
		private void DiscrDefine(string Lint, ref string Rets)
		{
			Int32 len, i;
			sbyte stringa;
			string StringTurboDef = string.Empty;
			string DefAlias = string.Empty;
			string StringTemp = string.Empty;
			string Lout = string.Empty;
			len = Lint.Length;
			stringa = 0;
			for (i = 0; i < len; i++)
			{
				char tchar = Lint[i];
				// stringa flips on each double quote; it only gates the apostrophe test below,
				// while tokens inside quotes still go through the define lookup.
				if (tchar == '\"')
				{
					if (stringa != 0)
						stringa = 0;
					else
						stringa = 1;
				}
				// An apostrophe outside quotes starts a comment: the pending token is appended as
				// it is, the rest of the line is copied verbatim and the method returns at once.
				if (tchar == '\'' && stringa == 0)
				{
					Lout = Lout + StringTurboDef;
					BuilderUtils.strncpy(ref StringTemp, Lint.Substring(i), Lint.Length - i);
					Lout = Lout + StringTemp;
					Rets = Lout;
					return;
				}
				if (operator_index(tchar.ToString()) > 0 || tchar == ' ' || tchar == ',' || tchar < ' ')
				{
					CercaDef(StringTurboDef, ref DefAlias);
					if (DefAlias.Length != 0)
					{
						BuilderUtils.sprintf(ref StringTemp, "{0}{1}", DefAlias, tchar);
						Lout = Lout + StringTemp;
					}
					else
					{
						BuilderUtils.sprintf(ref StringTemp, "{0}{1}", StringTurboDef, tchar);
						Lout = Lout + StringTemp;
					}
					StringTurboDef = string.Empty;
				}
				else
					StringTurboDef = StringTurboDef + tchar;
			}
			// The last token has no delimiter after it, so it is looked up here after the loop.
			if (StringTurboDef.Length != 0)
			{
				CercaDef(StringTurboDef, ref DefAlias);
				if (DefAlias.Length > 0)
					Lout = Lout + DefAlias;
				else
					Lout = Lout + StringTurboDef;
			}
			Rets = Lout;
		}
		/// <summary>
		/// Replaces each SIZEOF(name) in Lint with the Lstru of the first StruVarGen entry whose
		/// OrgStru equals the upper-cased, trimmed name. Rets is written only when a replacement
		/// happens, so with none it keeps the caller's value. The loop ends when no SIZEOF remains,
		/// a closing parenthesis is missing, or the name matches no instance.
		/// </summary>
		private void DiscrSizeOf(string Lint, ref string Rets)
		{
			Int32 len, p1, p2, i, s;
			string key = string.Empty;
			string StrSpo = string.Empty;
			string Stemp = string.Empty;
			string retstr = string.Empty;
	

			while (true)
			{
				// The keyword is searched on an upper-cased copy so SIZEOF matches in any case,
				// while the text is cut and rebuilt from Lint.
				StrSpo = Lint.ToUpper();
				p2 = BuilderUtils.InStr(0, StrSpo, "SIZEOF(");
				if (p2 == -1)
					return;
				p1 = BuilderUtils.InStr(p2, Lint, ")");
				if (p1 == -1)
					return;
				else
				{
					key = string.Empty;
					i = 0;
					for (s = p2 + 6; s < p1 - 1; s++)
					{
						BuilderUtils.SetChar(ref key, i++, Lint[s]);
					}
					key = key.Trim();
					key = key.ToUpper();
					// OrgStru holds the structure type, so the result is the size of one
					// structure, not of an array instance.
					for (s = 0; s < PuntStruVarGen; s++)
					{
						if (key == StruVarGen[s].OrgStru)
						{
							len = StruVarGen[s].Lstru;
							BuilderUtils.strncpy(ref retstr, Lint, p2 - 1);
							BuilderUtils.sprintf(ref Stemp, "{0}", len);
							retstr = retstr + Stemp;
							StrSpo = Lint.Substring(p1);
							retstr = retstr + StrSpo;
							Lint = retstr;
							Rets = Lint;
							break;
						}
		
					}
					// controllo se ce ne sono altri
					if (s < PuntStruVarGen)
						continue;
					break;
		
				}
			}
		}
		/// <summary>
		/// Ritorna un intero che indica la posizione dell'operatore 
		/// passato come stringa (se non è un operatore valido ritorna 0)
		/// </summary>
		/// <param name="operator_v"></param>
		/// <returns></returns>
		private int operator_index(string operator_v)
		{
		
			// Only indexes 1 to 25 are compared, so slot 0 of operator_list is never matched and 0
			// can mean "not an operator".
			for (int i = 1; i <= 25; i++)
				if (operator_list[i] == operator_v)    // se ho trovato l'operatore ritorna il valore che lo identifica
					return i;
			return 0;
		}	
		/// <summary>
		/// While Epunt is nonzero, lines go to StruEpunt and bypass AreaSt and StrBox. Otherwise
		/// the line is stored in AreaSt without a line end and appended to StrBox with CRLF;
		/// LastString keeps that last CRLF-terminated line.
		/// </summary>
		private void InsertBox(string Strc)
		{
			string s = string.Empty;
			s = Strc;
			if (Epunt != 0)
				StruEpunt[PEpunt++] = s;
			else
			{
				AreaSt[PuntAreaSt] = s;
				PuntAreaSt++;
				s = s + "\r\n";
				StrBox = StrBox + s;
				LastString = s;
			}
		}
		/// <summary>
		/// Looks for two consecutive "PUSH #" immediate lines followed by a line holding only +, -,
		/// * or /, and passes the index of the first push to GetRes with operation code 0, 1, 2 or
		/// 3 respectively.
		/// </summary>
		private void OttimizzaPush()
		{
			Int32 i, len;
			string Stmp = string.Empty;
			i = 0;
			while (true)
			{
				// Fewer than three lines cannot form a push-push-operator triple, so nothing is
				// scanned.
				if (PuntAreaSt < 3)
					break;
				BuilderUtils.strncpy(ref Stmp, AreaSt[i], 6);
				if (Stmp == "PUSH #")
				{
					BuilderUtils.strncpy(ref Stmp, AreaSt[i + 1], 6);
					if (Stmp == "PUSH #")
					{
						if (AreaSt[i + 2] == "+")
						{
							GetRes(i, 0);
							// After every GetRes call the scan restarts at index 0, so the loop
							// only ends after a full pass that finds no foldable triple.
							i = 0;
							continue;
						}
						if (AreaSt[i + 2] == "-")
						{
							GetRes(i, 1);
							i = 0;
							continue;
						}
						if (AreaSt[i + 2] == "*")
						{
							GetRes(i, 2);
							i = 0;
							continue;
						}
						if (AreaSt[i + 2] == "/")
						{
							GetRes(i, 3);
							i = 0;
							continue;
						}
					}
				}
				i++;
				// i stops two lines before the end so that AreaSt[i + 2] always stays inside the
				// stored lines.
				if (i >= PuntAreaSt - 2)
					break;
			}
			// StrBox is rebuilt from the optimised AreaSt. InsertBox also appends to AreaSt, so
			// PuntAreaSt is reset first; the output still depends on Epunt.
			StrBox = string.Empty;
			len = PuntAreaSt;
			PuntAreaSt = 0;
			for (i = 0; i < len; i++)
				InsertBox(AreaSt[i]);
		}
		/// <summary>
		/// Splits Fstr at every comma into trimmed parameters in StruVirg, with PuntStruVirg as the
		/// count. The text after the last comma is always stored, so an empty Fstr still yields one
		/// empty parameter. Commas inside parentheses or quotes also split.
		/// </summary>
		private void PrendiVirgole(string Fstr)
		{
			Int32 p1, p2;
			string SStr = string.Empty;
			PuntStruVirg = 0;
			p2 = 0;
			while (true)
			{
				p1 = BuilderUtils.InStr(p2, Fstr, ",");
				if (p1 == -1)
				{
					SStr = Fstr.Substring(p2).Trim();
					StruVirg[PuntStruVirg].Param = SStr;
					PuntStruVirg++;
                    return;
				}
				else
				{
					BuilderUtils.strncpy(ref SStr, Fstr.Substring(p2), p1 - p2 - 1);
					SStr = SStr.Trim();
		
					StruVirg[PuntStruVirg].Param = SStr;
					PuntStruVirg++;
					p2 = p1;
				}
			}
		}

        /// <summary>
        /// Scrive la variabile e mette a capo ad ogni elemento.
        /// </summary>
		private void Scrivi101(string Str)
		{
			Int32 len = Str.Length;
			Int32 i;
			char[] v = Str.ToCharArray();

			for (i = 0; i < len; i++)
			{
				if (v[i] == '\r')
				{
					Stream101.Write('\n');
					i++;
				}
				else
				{
					Stream101.Write(v[i]);
				}
			}
			
			// An empty string still produces one newline, so every call emits at least one line.
			if (Str == "")
			{
				Stream101.Write('\n');
				return;
			}
			// A final newline is added unless the text already ended in CR followed by one
			// character: "STRING" becomes "STRING\n", and "A\r\n" becomes "A\n" without a second
			// newline.
			if (len < 2 || Str[len - 2] != '\r') 
				Stream101.Write('\n');
		}

		/// <summary>
		/// Emits the string table as a STRING line, one line per AreaString entry prefixed by a
		/// single double quote with no closing quote, and a final ENDS line.
		/// </summary>
		private void SeletAreaString()
		{
			Int32 i;
			string Spout = string.Empty;
			Scrivi101("STRING");
			for (i = 0; i < PuntAreaString; i++)
			{
				Spout = "\"";
				Spout = Spout + AreaString[i];
				Scrivi101(Spout);
			}
			Scrivi101("ENDS");
		}
		/// <summary>
		/// Exact, case-sensitive search of Istruzioni indexes 0 to 71 inclusive; -1 means the word
		/// is not an instruction, so callers pass upper-cased text.
		/// </summary>
		private Int32 CercaIstr(string Fstring)
		{
			Int32 i;
			for (i = 0; i <= 71; i++)
			{
				if (Istruzioni[i] == Fstring)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Compiles one source statement. The first double-quoted literal is saved in EsprStringa,
		/// the line is upper-cased, and the saved literal is written back over the same positions
		/// so string contents keep their case. Structure references are then expanded by
		/// ContrSeStru and ContrSePuntStru; any new error stops the statement, otherwise the helper
		/// lines in StruTemp are compiled first and the main line last.
		/// </summary>
		private void CercaPrimoOp(string Fstring)
		{
			string FstrSp = string.Empty;
			Int32 Ptn1;
			Int32 Ptn2, ErrConta;
			Int32 i = BuilderUtils.InStr(0, Fstring, "\"");
			Int32 j = 0;
			EsprStringa = string.Empty;
			if (i != -1)
			{
				j = BuilderUtils.InStr(i + 1, Fstring, "\"");
				if (j != -1)
				{
					BuilderUtils.strncpy(ref EsprStringa, Fstring.Substring(i), (j - i) - 1);
				}
			}
			Fstring = Fstring.ToUpper();
			if (EsprStringa != "")
			{
				Int32 k = 0;
				for (Ptn1 = i; Ptn1 < j - 1; Ptn1++)
				{
					BuilderUtils.SetChar(ref Fstring, Ptn1, EsprStringa[k++]);
				}
			}
			// Inizializza variabile strutture supplementari
			PuntAreaSt = 0;
			SpSt = 0;
			P_StruTemp = 0;
			ErrConta = TotalError;
			PStr = false;
			ContrSeStru(ref Fstring, ref FstrSp, -1);
			ContrSePuntStru(ref Fstring, ref FstrSp, -1);
			// A changed TotalError means the structure checks already reported a problem, so
			// nothing is generated for this line.
			if (TotalError != ErrConta)
				return;
			if (P_StruTemp > 0)
			{
				for (Ptn1 = 0; Ptn1 < P_StruTemp; Ptn1++)
				{
					if (ContrSeStru(ref StruTemp[Ptn1], ref FstrSp, Ptn1))
						Ptn1 = 0;
					if (ContrSePuntStru(ref StruTemp[Ptn1], ref FstrSp, Ptn1))
						Ptn1 = 0;
				}
				for (Ptn1 = 0; Ptn1 < P_StruTemp; Ptn1++)
					CercaPrimoOp1(StruTemp[Ptn1]);
			}
			// When PStr is set, the line is cut to begin just before its first "[0]".
			if (PStr)
			{
				i = BuilderUtils.InStr(0, Fstring, "[0]");
				if (i != -1)
					Fstring = Fstring.Substring(i - 1);
			}
			CercaPrimoOp1(Fstring);
		}
		/// <summary>
		/// Splits a normalised statement into keyword and operands using the first space (pint),
		/// parenthesis (posg) and equals sign (itepo). Erre marks call form, a known instruction
		/// directly followed by "(". Otherwise a space before "=" separates a keyword from its
		/// arguments, an earlier "=" marks an assignment target, and a line with no space is taken
		/// whole as the keyword.
		/// </summary>
		private void CercaPrimoOp1(string str)
		{
			Int32 i, j, idx, posg, itepo;
			bool Erre;
			string funz = string.Empty;
			string RetStr = string.Empty;
			string StrSp1 = string.Empty;
			idx = 0;
			NoProp = 0;
			i = 1;
			Int32 pint;
			String StStr1 = str;
			EliminaSp(str, ref StStr1);
			str = StStr1;
			Erre = false;
			pint = BuilderUtils.InStr(0, str, " ");
			posg = BuilderUtils.InStr(0, str, "(");
			itepo = BuilderUtils.InStr(0, str, "=");
			// A parenthesis with no space, or before the first space, suggests call form; it is
			// kept only when the text before it is an instruction in Istruzioni.
			if (pint == -1 && posg != -1)
				Erre = true;
			if (posg != -1 && posg < pint)
				Erre = true;
			if (Erre)
			{
				BuilderUtils.strncpy(ref funz, str, posg - 1);
				idx = CercaIstr(funz);
				if (idx != -1)
					pint = posg;
				else
					Erre = false;
			}
			if (pint != -1 && pint < itepo && !Erre)
			{
				BuilderUtils.strncpy(ref funz, str, pint - 1);
				RetStr = str.Substring(pint);
				i = pint - 1;
			}
			else
			{
				// 30000 stands for "no space" and is larger than any position, so the "="
				// comparison below still works.
				if (pint == -1)
					pint = 30000;
				if (itepo != -1 && itepo < pint && !Erre)
				{
					BuilderUtils.strncpy(ref funz, str, itepo - 1);
					i = itepo - 1;
				}
				else
				{
					if (pint != -1)
					{
						if (Erre)
							RetStr = str.Substring(pint - 1).Trim();
						else
						{
							if (pint == 30000)
							{
								funz = str;
								RetStr = string.Empty;
							}
							else
							{
								BuilderUtils.strncpy(ref funz, str, pint - 1);
								RetStr = str.Substring(pint).Trim();
							}
						}
					}
				}
			}
			if (Erre)
				CodeIstr(idx, RetStr, "");
			else
			{
				// A word that is not an instruction is an assignment if the next non-space
				// character is "=": for "X=5", CodeIstr(100, "X", "5") is called. Anything else
				// raises syntax error 25.
				idx = CercaIstr(funz);
				if (idx == -1)
				{
					while (str[i] == ' ')
						i++;
					if (str[i] == '=')
					{
						RetStr = str.Substring(i + 1).Trim();
						CodeIstr(100, funz, RetStr);
					}
					else
						ErrorRaise(SyntaxError[25] + funz, NlineaReal, "", 25);
				}
				else
					CodeIstr(idx, RetStr, "");
			}
			// Errors collected in StrError while coding the statement are flushed through AddError
			// and the buffer is cleared for the next line.
			if (StrError == "")
				return;
			AddError();
			StrError = string.Empty;
		}	
		/// <summary>
		/// Returns source line Nreal, counted from 1 after the "BEGIN CODE" line of the listing
		/// file FileLst, with its leading tabs removed. Reading stops at "END CODE" or at end of
		/// file; Nreal of zero or less, or a line past the end, gives an empty string. The file is
		/// reopened and read from the top on each call.
		/// </summary>
		private void CercaReal(Int32 Nreal, ref string Rets)
		{
			sbyte ss;
			string TurboStr1;
			Int32 nrealact;
			StreamReader Stream104 = null;
			if (Nreal <= 0)
			{
				Rets = "";
				return;
			}
			Stream104 = new StreamReader(FileLst);
			ss = 0;
			nrealact = 1;
			while (true)
			{
				TurboStr1 = Stream104.ReadLine();
				if (TurboStr1 == null
					|| TurboStr1 == "END CODE")
				{
					break;
				}
				if (ss != 0)
				{
					if (nrealact == Nreal)
					{
						Stream104.Close();
						EliminaTabIniziali(TurboStr1, ref Rets);
						return;
					}
					nrealact++;
				}
				if (TurboStr1 == "BEGIN CODE")
					ss = 1;
			}
			Stream104.Close();
			Rets = string.Empty;
		}
		/// <summary>
		/// Registers a VCB declaration of the form "NAME[(n)] AS TYPE", optionally followed by "
		/// $_EXPORT_$ alias", after define expansion and upper-casing. n sets the element count k
		/// (default 1) and marks the variable as a vector. A duplicate name raises error 2; a
		/// missing or unknown type raises error 3.
		/// </summary>
		private void CercaVarVcb(string str)
		{
			sbyte ss;
			Int32 i, j, k, dup, asp, punp;
			string StVarS = string.Empty;
			string StVarApp1 = string.Empty;
			string ntipoVar = string.Empty;
			string mainAlid = string.Empty;
			Int32 numm;
			string dentr = string.Empty;
			DiscrDefine(str, ref dentr);
			dentr = dentr.ToUpper();
			dentr = dentr.TrimEnd();
			i = BuilderUtils.InStr(0, dentr, " ");
			asp = i;
			BuilderUtils.strncpy(ref StVarS, dentr, i - 1);
			// Elimina la dimensione del vettore ed esegui un controllo
			k = 1;
			ss = 0;
			i = BuilderUtils.InStr(0, StVarS, "(");
			if (i != -1)
			{
				j = BuilderUtils.InStr(0, StVarS, ")");
				if (j == -1)
				{
					ErrorRaise(SyntaxError[1], -1, StVarS, 1);
					return;
				}
				BuilderUtils.strncpy(ref StVarApp1, StVarS.Substring(i), (j - i) - 1);
				k = ValueConverter.Val(StVarApp1);
				StVarS = StVarS.Substring(0, (i - 1));
				ss = 1;
			}
			dup = ContrDup(StVarS) ? 1 : 0;
			if (dup != 0)
			{
				ErrorRaise(SyntaxError[2], -1, StVarS, 2);
				return;
			}
			// Variabili esportate
			punp = BuilderUtils.InStr(0, dentr, " $_EXPORT_$");
			// Exported variables are written as "NAME alias" to ExpVar only while CountTask is 2;
			// with a higher CountTask a warning is raised and counted as an error.
			if (punp != -1)
			{
				mainAlid = dentr.Substring(punp + 11).Trim();
				dentr = dentr.Substring(0, punp).Trim();
				if (CountTask == 2)
					BuilderUtils.fprintf(ExpVar, "{0} {1}\n", StVarS, mainAlid);
				if (CountTask > 2)
				{
					WarningRaise("The Variable type EXPORT is used only in the TASK MAIN", NlineaReal, "");
					AddError();
				}
			}
			// "AS" is searched from the first space onward so a name containing those letters is
			// not mistaken for the keyword.
			i = BuilderUtils.InStr(asp, dentr, "AS");
			if (i != -1)
			{
				StVarApp1 = dentr.Substring(i + 2).Trim();
				for (j = 1; j <= 53; j++)
				{
					// Only types whose TipiVar Code is 3 are accepted here. Space is Nbyte times
					// k: a 2-byte type declared with (10) takes 20 bytes and the next VCB variable
					// starts 20 bytes later.
					if (TipiVar[j].Tipo == StVarApp1 && TipiVar[j].Code == 3)
					{
						ListVar[Nvar].Code = 3;
						ListVar[Nvar].Nome = StVarS;
						ListVar[Nvar].Tipo = (sbyte)j;
						ListVar[Nvar].Vettore = ss;
						ListVar[Nvar].Addr = TotalVarVCB;
						TotalVarVCB = TotalVarVCB + TipiVar[j].Nbyte * k;
						ListVar[Nvar].LenTot = TipiVar[j].Nbyte * k;
						ListVar[Nvar].Vect = k;
						ListVar[Nvar].IsFunc = 0;
						IncNvar();
						return;
					}
				}
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
		}
		/// <summary>
		/// Estrae informazioni sulla variabile di sistema e prepara la struttura per la memoria.
		/// </summary>
		private void CercaVarSystem(string str)
		{
			sbyte ss;
			Int32 i, j, k;
			string StVarS = string.Empty;
			string StVarApp1 = string.Empty;
			string ntipoVar = string.Empty;
			Int32 numm;
			string dentr = str.ToUpper().TrimEnd();

			// Recupera il nome della variabile
			i = BuilderUtils.InStr(0, dentr, " ");
			Int32 asp = i;
			BuilderUtils.strncpy(ref StVarS, dentr, i - 1);

			// La variabile è un vettore?
			k = 1;
			ss = 0;
			i = BuilderUtils.InStr(0, StVarS, "(");
			if (i != -1)
			{
				j = BuilderUtils.InStr(0, StVarS, ")");
				if (j == -1)
				{
					ErrorRaise(SyntaxError[1], -1, StVarS, 1);
					return;
				}
				BuilderUtils.strncpy(ref StVarApp1, StVarS.Substring(i), (j - i) - 1);
				k = ValueConverter.Val(StVarApp1);
				StVarS = StVarS.Substring(0, (i - 1));
				ss = 1;
	
			}

			Int32 dup;
			dup = ContrDup(StVarS) ? 1 : 0;
			if (dup != 0)
			{
				ErrorRaise(SyntaxError[2], -1, StVarS, 2);
				return;
			}
			i = BuilderUtils.InStr(asp, dentr, "AS");
			if (i != -1)
			{
				StVarApp1 = dentr.Substring(i + 2).Trim();
				for (j = 1; j <= 53; j++)
				{
					if (TipiVar[j].Tipo == StVarApp1 && TipiVar[j].Code == 6)
					{
						ListVar[Nvar].Code = 6;
						ListVar[Nvar].Nome = StVarS;
						ListVar[Nvar].Tipo = (sbyte)j;
						ListVar[Nvar].IsFunc = 0;
						ListVar[Nvar].Vettore = ss;
						ListVar[Nvar].Addr = TotalVarSystem;
						TotalVarSystem = TotalVarSystem + TipiVar[j].Nbyte * k;
						ListVar[Nvar].LenTot = TipiVar[j].Nbyte * k;
						ListVar[Nvar].Vect = k;
						IncNvar();
						return;
					}
				}
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
		}
		/// <summary>
		/// Parses "NAME AS TYPE AT n ID m" by cutting the text between the " AS ", " AT " and " ID
		/// " markers, so they are expected in that order. The address packs both numbers as n * 256
		/// + m: AT 3 ID 5 gives 773. Entries are never vectors, and TotalVarSdo counts
		/// declarations, not bytes.
		/// </summary>
		private void CercaVarSdo(string str)
		{
			Int32 i, j, k, punta, punte;
			string nsdeb = string.Empty;
			string nvet = string.Empty;
			string ntipoVar = string.Empty;
			string StrIdPc = string.Empty;
			Int32 addieu;
			string dentr = string.Empty;
			DiscrDefine(str, ref dentr);
			dentr = dentr.ToUpper();
			dentr = dentr.TrimEnd();
			i = BuilderUtils.InStr(0, dentr, " ");
			BuilderUtils.strncpy(ref nsdeb, dentr, i - 1);
			if (ContrDup(nsdeb))
			{
				ErrorRaise(SyntaxError[2], -1, nsdeb, 2);
				return;
			}
			i = BuilderUtils.InStr(0, dentr, " AS ");
			punta = BuilderUtils.InStr(0, dentr, " AT ");
			punte = BuilderUtils.InStr(0, dentr, " ID ");
			BuilderUtils.strncpy(ref ntipoVar, dentr.Substring(i + 3), punta - i - 3);
			ntipoVar = ntipoVar.Trim();
			BuilderUtils.strncpy(ref nvet, dentr.Substring(punta + 3), punte - punta - 3);
			nvet = nvet.Trim();
			StrIdPc = dentr.Substring(punte + 3).Trim();
			addieu = ValueConverter.Val(nvet) * 256;
			j = ValueConverter.Val(StrIdPc);
			addieu = addieu + j;
			if (i != -1)
			{
				for (j = 1; j <= 53; j++)
				{
					if (TipiVar[j].Tipo == ntipoVar && TipiVar[j].Code == 7)
					{
						ListVar[Nvar].Code = 7;
						ListVar[Nvar].Nome = nsdeb;
						ListVar[Nvar].Tipo = (sbyte)j;
						ListVar[Nvar].Addr = addieu;
						ListVar[Nvar].Vettore = 0;
						ListVar[Nvar].Vect = 1;
						ListVar[Nvar].IsFunc = 0;
						TotalVarSdo++;
						IncNvar();
						return;
					}
				}
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
		}
		/// <summary>
		/// Registers a VSD variable with type Code 4. The name "_VETT_VSD()" is special: it maps
		/// the whole VSD area as a vector of LenAreaVSD elements at address 0, with type 24, and
		/// skips the duplicate check and the address cursor.
		/// </summary>
		private void CercaVarVSD(string str)
		{
			sbyte ss;
			Int32 i, j, k;
			string StVarS = string.Empty;
			string StVarApp1 = string.Empty;
			string ntipoVar = string.Empty;
			string dentr = string.Empty;
			DiscrDefine(str, ref dentr);
			dentr = dentr.ToUpper();
			dentr = dentr.TrimEnd();
			i = BuilderUtils.InStr(0, dentr, " ");
			Int32 Asp = i;
			BuilderUtils.strncpy(ref StVarS, dentr, i - 1);
			k = 1;
			ss = 0;
			if (StVarS == "_VETT_VSD()")
			{
				ListVar[Nvar].Nome = "_VETT_VSD";
				ListVar[Nvar].Tipo = 24;    // TIPO DA VETT
				ListVar[Nvar].Addr = 0;
				ListVar[Nvar].Vect = LenAreaVSD;
				ListVar[Nvar].Vettore = 1;
				IncNvar();
				return;
			}
			i = BuilderUtils.InStr(0, StVarS, "(");
			if (i != -1)
			{
				j = BuilderUtils.InStr(0, StVarS, ")");
				if (j == -1)
				{
					ErrorRaise(SyntaxError[1], -1, StVarS, 1);
					return;
				}
				BuilderUtils.strncpy(ref StVarApp1, StVarS.Substring(i), (j - i) - 1);
				k = ValueConverter.Val(StVarApp1);
				StVarS = StVarS.Substring(0, (i - 1));
				ss = 1;
	
			}
			Int32 dup;
			dup = ContrDup(StVarS) ? 1 : 0;
			if (dup != 0)
			{
				ErrorRaise(SyntaxError[2], -1, StVarS, 2);
				return;
			}
			i = BuilderUtils.InStr(Asp, dentr, "AS");
			if (i != -1)
			{
				StVarApp1 = dentr.Substring(i + 2).Trim();
				for (j = 1; j <= 53; j++)
				{
					if (TipiVar[j].Tipo == StVarApp1 && TipiVar[j].Code == 4)
					{
						ListVar[Nvar].Code = 4;
						ListVar[Nvar].Nome = StVarS;
						ListVar[Nvar].Tipo = (sbyte)j;
						ListVar[Nvar].Vettore = ss;
						ListVar[Nvar].Addr = TotalVarVSD;
						// Each VSD declaration advances the cursor by 18 regardless of type or
						// element count: three declarations receive addresses 0, 18 and 36.
						TotalVarVSD = TotalVarVSD + 18;
						ListVar[Nvar].Vect = k;
						ListVar[Nvar].IsFunc = 0;
						IncNvar();
						return;
					}
				}
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[3], -1, dentr, 3);
				return;
			}
		}
		/// <summary>
		/// Dichiara una variabile bit riferita a un bit di un'altra variabile
		/// </summary>
		private void CercaVarBit(ref string Lt, int InpOp)
		{
			Int32 i, j, k;
			string StVarS = string.Empty;
			string StApp1 = string.Empty;
			string punLe = string.Empty;
			string MystrPos = string.Empty;
			string MystrPosApp = string.Empty;
			Int32 vettAppo = -1;
			DiscrDefine(Lt, ref Lt);
			Lt = Lt.ToUpper();
			Lt = Lt.TrimEnd();
			i = BuilderUtils.InStr(0, Lt, " ");
			j = i;
			BuilderUtils.strncpy(ref StVarS, Lt, i - 1);
			Int32 dup;
			dup = ContrDup(StVarS) ? 1 : 0;
			if (dup != 0)
			{
				ErrorRaise(SyntaxError[2], -1, StVarS, 2);
				return;
			}
			i = BuilderUtils.InStr(j, Lt, "AS");
			if (i != -1)
			{
				k = BuilderUtils.InStr(i, Lt, ".");
				if (k == -1)
				{
					ErrorRaise(SyntaxError[3], -1, Lt, 3);
					return;
				}
				Int32 punLt = k;
				while (true)
				{
					k = BuilderUtils.InStr(k + 1, Lt, ".");
					if (k == -1)
						break;
					else
					{
						punLt = k;
						continue;
					}
				}
				k = punLt;
				BuilderUtils.strncpy(ref punLe, Lt.Substring(i + 2), (k - i) - 3);
				punLe = punLe.Trim();
				// Gestione dei vettori di bit
				vettAppo = BuilderUtils.InStr(0, punLe, "(");
				if (vettAppo != -1)
				{
					// ho un vettore
					MystrPosApp = punLe.Substring(vettAppo);
					punLe = punLe.Substring(0, punLe.Length - (punLe.Length - (vettAppo-1)));
					vettAppo = BuilderUtils.InStr(0, MystrPosApp, ")");
					MystrPosApp = MystrPosApp.Substring(0, vettAppo-1).Trim();
					vettAppo = BuilderUtils.atoi(MystrPosApp);
				}
				else
				{
					// non ho alcun vettore
					vettAppo = -1;
				}
				// The parent must already be declared, so here a false result from ContrDup is the
				// error; ListVar[AddrListVar] is then read as the parent entry.
				if (ContrDup(punLe) == false)
				{
					ErrorRaise(SyntaxError[4] + punLe, NlineaReal, "", 4);
					return;
				}
				StApp1 = Lt.Substring(k).Trim();
				if (!BuilderUtils.IsNumeric(StApp1))
				{
					ErrorRaise(SyntaxError[7], -1, punLe + "." + StApp1, 7);
					return;
				}
				if (ListVar[AddrListVar].Tipo == 7)  // SDO NON GESTITO
				{
					ErrorRaise(SyntaxError[7], -1, punLe + "." + StApp1, 7);
					return;
				}
				// The element index becomes a byte offset: times 2 for inWord or outWord parents,
				// times 4 for inRealW, times 1 otherwise. For PARENT(3).5 on a word parent, the
				// address is parent address + 6 and BitOrg is 5.
				if (vettAppo != -1)
				{
					// aggiungo l'offset del vettore
					Int32 app = 1;
					if (ListVar[AddrListVar].Tipo == (Int32)VarType.inWord || ListVar[AddrListVar].Tipo == (Int32)VarType.outWord)	// '2 o 5
						app = 2;
					if (ListVar[AddrListVar].Tipo == (Int32)VarType.inRealW)	// '3 (4)
						app = 4;
					vettAppo = vettAppo * app;
				}
				else
				{
					// non ho alcun offset
					vettAppo = 0;
				}
				k = (int)ValueConverter.Val(StApp1);
				// The bit variable records its own type from InpOp, while TipoOrg and BitOrg keep
				// the parent type and bit so the parent's storage can be addressed.
				ListVar[Nvar].Code = 2;
				ListVar[Nvar].Nome = StVarS;
				ListVar[Nvar].Tipo = (sbyte)(InpOp);
				ListVar[Nvar].Addr = ListVar[AddrListVar].Addr + vettAppo;
				ListVar[Nvar].Vettore = 0;
				ListVar[Nvar].Vect = 1;
				ListVar[Nvar].IsFunc = 0;
				ListVar[Nvar].TipoOrg = ListVar[AddrListVar].Tipo;
				ListVar[Nvar].BitOrg = (sbyte)k;
				IncNvar();
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[3], -1, Lt, 3);
				return;
			}
		}
		/// <summary>
		/// Stores "NAME AS ALIAS": the name is the text before the first space, " AS " is found
		/// case-insensitively, and the alias keeps its original case. A repeated name raises error
		/// 5, a missing AS raises error 6.
		/// </summary>
		private void CercaDefine(string Lt)
		{
	
			Int32 i;
			string defpuntt = string.Empty;
			string stasd = string.Empty;
			string stas = string.Empty;
			i = BuilderUtils.InStr(0, Lt, " ");
			BuilderUtils.strncpy(ref defpuntt, Lt, i);
			defpuntt = defpuntt.Trim();
			if (ContrDupDefine(defpuntt))
			{
				ErrorRaise(SyntaxError[5], -1, "NomeDefine", 5);
				return;
			}
			stas = Lt.ToUpper();
			i = BuilderUtils.InStr(0, stas, " AS ");
			if (i != -1)
			{
				stasd = Lt.Substring(i + 3).Trim();
				DefineArea[PuntDefine].Nome = defpuntt;
				DefineArea[PuntDefine].Alias = stasd;
				PuntDefine++;
				return;
			}
			else
			{
				ErrorRaise(SyntaxError[6], -1, Lt, 6);
				return;
			}
		}
		/// <summary>
		/// Expands define names that appear inside other defines' aliases so that chained defines
		/// resolve to their final text. Matches inside quotes are skipped by restarting the search
		/// just past them, and a match is replaced only when the characters on both sides are
		/// operators, spaces or control characters, or the ends of the alias.
		/// </summary>
		private void SostituteAlias()
		{
			Int32 i, j, g, neww, em;
			string aric1 = string.Empty;
			string aric3 = string.Empty;
			string aric4 = string.Empty;
			string aric5 = string.Empty;
			em = 0;
			neww = 0;
			for (i = 0; i < PuntDefine; i++)
			{
				aric1 = DefineArea[i].Nome;
				for (j = 0; j < PuntDefine; j++)
				{
					while (true)
					{
						g = BuilderUtils.InStr(em, DefineArea[j].Alias, aric1);
						if (ContrFraVirg(g, DefineArea[j].Alias))
						{
							em = g + 1;
							continue;
						}
						em = 0;
						if (g != -1)
						{
							// Controllo se rispetta la sintassi
							neww = 0;
							Boolean prInizioStrg = false;
							// g == 1 is handled as a match at the very start of the alias, where
							// only the character after it needs checking.
							if (g == 1)
							   prInizioStrg = true;

							if (prInizioStrg == false)
							{
								if (g - 1 + aric1.Length == DefineArea[j].Alias.Length)
								{
									if (g > 2)
									{
										BuilderUtils.SetChar(ref aric5, 0, DefineArea[j].Alias[g - 2]);
										if (operator_index(aric5) > 0 || aric5[0] <= ' ')
											neww = 1;
										else
											neww = 0;
									}
									else
										neww = 1;
								}
								else
								{
									BuilderUtils.SetChar(ref aric5, 0, DefineArea[j].Alias[g - 2]);
									if (operator_index(aric5) > 0 || aric5[0] <= ' ')
									{
										if (aric1.Length >= DefineArea[j].Alias.Length)
											BuilderUtils.SetChar(ref aric5, 0, '\0');
										else
											BuilderUtils.SetChar(ref aric5, 0, DefineArea[j].Alias[g - 1 + aric1.Length]);
										if (operator_index(aric5) > 0 || aric5[0] <= ' ')
											neww = 1;
									}
								}
							}
							if (prInizioStrg)
							{
								if (aric1.Length >= DefineArea[j].Alias.Length)
									BuilderUtils.SetChar(ref aric5, 0, '\0');
								else
									BuilderUtils.SetChar(ref aric5, 0, DefineArea[j].Alias[g - 1 + aric1.Length]);
								if (operator_index(aric5) > 0 || aric5[0] <= ' ')
									neww = 1;
							}
							if (neww != 0)
							{
								BuilderUtils.strncpy(ref aric3, DefineArea[j].Alias, g - 1);
								aric4 = DefineArea[j].Alias.Substring(g - 1 + aric1.Length);
								aric3 = aric3 + DefineArea[i].Alias + aric4;
								DefineArea[j].Alias = aric3;
								// j is decremented so the same alias is searched again after the
								// replacement, which catches further occurrences of the name.
								j--;
							}
						}
						break;
					}
				}
			}
		}
	}
}
