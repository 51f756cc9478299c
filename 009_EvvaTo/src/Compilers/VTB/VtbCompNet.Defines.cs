/*
 * Prepares VTB source for compilation and turns its expressions into emitted code. SostituteDefine
 * copies the source to a work file, resolving defines, SizeOf and encoded blocks. PresetVar reads
 * the declaration sections, in a fixed order, into the variable and structure tables. The line
 * helpers strip comments and spaces, split off line numbers and turn #For headers into step
 * statements. insert_operator takes expression tokens one at a time, keeps three 1-based stacks
 * (values, operators, unary flags) guided by priority_matrix, and calls get_result to reduce,
 * emitting each push, operator or function through InsertBox. Shared fields such as VarStep,
 * IsAddr, Epunt and FlagU carry state from one call to the next.
 */
using System;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Compilers.VTB
{
	/// <summary>
	/// Versione pura.NET del compilatore VTB
	/// </summary>
	public partial class VtbCompNet
	{
		/// <summary>
		/// Emits the queued StruEpunt entries through InsertBox: entries 1 to PEpunt-1 first, entry
		/// 0 last, then empties the queue. Epunt is cleared in every case. With exactly one queued
		/// entry it returns 1 at once, emitting nothing and leaving PEpunt at 1. With zero entries
		/// it still emits entry 0. Example: PEpunt 3 emits entries 1, 2, 0 and returns 0.
		/// </summary>
		private int Scarica()
		{
			Epunt = 0;
			if (PEpunt == 1)
			{
				return 1;
			}
			for (int x = 1; x < PEpunt; x++)
			{
				InsertBox(StruEpunt[x]);
			}
			InsertBox(StruEpunt[0]);
			PEpunt = 0;
			return 0;
		}

		/// <summary>
		/// Pushes an operand value and clears last_is_operator and LastElement, so the LastElement
		/// check in insert_operator starts fresh after a value.
		/// </summary>
		private void insert_value(double element)
		{
			in_stack_value(element);
			last_is_operator = 0;
			LastElement = 0;
		}

		/// <summary>
		/// All three stacks are 1-based: pushes pre-increment the pointer, so slot 0 is never
		/// written and a pointer of 0 means empty. Popping an empty operator stack yields an empty
		/// string, which insert_operator's reduce loop uses as its stop signal.
		/// </summary>
		void out_stack_operator(ref string Rets) {
			if (PuntInStackOperator == 0) {
				Rets = string.Empty;
				return;
			}
			Rets = operator_stack[PuntInStackOperator--];
		}

		/// <summary>
		/// UnSoloValue is cleared on every call and set to 1 only when the stack is empty. In that
		/// case the method returns 0, and get_result reports error 12 for the operator that lacked
		/// an operand.
		/// </summary>
		private double out_stack_value()
		{
			UnSoloValue = 0;
			if (PuntInStackValue == 0) {
				UnSoloValue = 1;
				return 0;
			}

			return value_stack[PuntInStackValue--];
		}

		/// <summary>
		/// Pops the unary flag that belongs to the operator just popped. Operators and flags are
		/// always pushed and popped in pairs, so both pointers stay equal. An empty stack gives 0,
		/// meaning binary.
		/// </summary>
		void out_stack_unary(ref sbyte Rets)
		{
			if (PuntInStackUnary == 0) {
				Rets = 0;
				return;
			}
			Rets = unary_stack[PuntInStackUnary--];
		}

		void in_stack_operator(string element)
		{
			PuntInStackOperator++;		
			operator_stack[PuntInStackOperator] = element;
		}

		void in_stack_unary(sbyte element)
		{
			PuntInStackUnary++;
			unary_stack[PuntInStackUnary] = element;
		}

		private void in_stack_value(double element)
		{
			PuntInStackValue++;
			value_stack[PuntInStackValue] = element;
		}

		/// <summary>
		/// Looks up the relation between the stacked operator (value1) and the incoming one
		/// (value2) by their operator_index positions. insert_operator reads -1 as stop and
		/// discard, 1 as reduce now, and any other value as push back and stop.
		/// </summary>
		private int get_priority(string value1, string value2)
		{
			int x; int y;

			x = operator_index(value1);
			y = operator_index(value2);

			return priority_matrix[x, y];
		}

		/// <summary>
		/// Interpreta l'istruzione #For 
		/// </summary>
		/// <param name="Str"></param>
		/// <param name="Nlinea"></param>
		/// <returns></returns>
		int PrendiExpFor(string Str, int Nlinea)
		{
			int pos, pos2, pos3;
			string Step;
			string Nvar;
			string pp = string.Empty;
			string Str1;

			// Works on an upper-cased copy so that TO and STEP match in any case. Fills StrFor1
			// (the assignment), StrFor2 (the limit) and StrFor3 (the step clause). Returns 1 on
			// success and 0 after raising an error.
			Str1 = Str.ToUpper();
			Step = string.Empty;
			//1 Ricavo la prima espressione
			pos = BuilderUtils.InStr(0, Str1, " ");
			// The search for TO starts after the first space, which ends the #For keyword. A
			// header without TO is error 12.
			pos2 = BuilderUtils.InStr(pos + 1, Str1, " TO ");

			//Controllo se c'è l'errore di sintassi
			if (pos2 == -1)
			{
				//#For senza TO
				ErrorRaise(SyntaxError[12], NlineaReal, Str1, 12);
				return 0;
			}
			// pos2 is moved onto TO; the assignment is the text between the first space and TO.
			pos2++;
			BuilderUtils.strncpy(ref StrFor1, Str1.Substring(pos), pos2 - pos-1);
			StrFor1 = StrFor1.Trim();

			//Cerco la variabile del For
			pos3 = BuilderUtils.InStr(0, StrFor1, "=");
			// A header without '=' has no loop variable and is also error 12. pp takes the trimmed
			// text before '=', so I=1 TO 10 gives I.
			if (pos3==-1)
			{
				ErrorRaise(SyntaxError[12], NlineaReal, Str1, 12);
				return 0;
			}
			BuilderUtils.strncpy(ref pp, StrFor1, pos3 - 1);
			pp = pp.Trim();
			pos = BuilderUtils.InStr(1, Str1, "STEP ");
			// Without a STEP clause the step defaults to STEP1 and the limit is everything after
			// TO. With a STEP clause the limit is the text between TO and STEP, and StrFor3 keeps
			// the clause from STEP on.
			if (pos == -1)
			{
				StrFor3 = "STEP1";
				StrFor2 = Str1.Substring(pos2 + 2).Trim();
			}
			else
			{
				StrFor3 = Str1.Substring((pos - 1)).Trim();
				BuilderUtils.strncpy(ref StrFor2, Str1.Substring((pos2 + 2)), pos - (pos2 + 2) - 1);
				StrFor2 = StrFor2.Substring(0 ,pos - (pos2 + 2) - 1).Trim();
				
			}
			// A purely numeric limit is rejected with error 13.
			if (BuilderUtils.IsNumeric(StrFor2))
			{
				ErrorRaise(SyntaxError[13], NlineaReal, Str1, 13);
				return 0;
			}
			//Cerco il valore dello step
			pos = BuilderUtils.InStr(0, StrFor3, "STEP");
			// Step is the text that follows the STEP keyword, e.g. 1 for the default STEP1.
			Step = StrFor3.Substring((pos + 3)).Trim();
			if (Step == "1" || Step == "-1")
			{
				if (Step == "1") {
					BuilderUtils.sprintf(ref ListFor[PuntFor].Nstep, "INC {0}", pp);
				}
				else {
					BuilderUtils.sprintf(ref ListFor[PuntFor].Nstep, "DEC {0}", pp);
				}
			}
			else
			{
				BuilderUtils.sprintf(ref ListFor[PuntFor].Nstep, "{0}={1}+{2}'code121$$$ {3}", pp, pp, Step, NlineaReal);
			}
			return 1;
		}

		/// <summary>
		/// Ricava Nlinea Memorizzato nella linea di codice
		/// </summary>
		/// <param name="Lint"></param>
		/// <param name="Nlinear"></param>
		void PrendiNlinea(string Lint, ref int Nlinear, ref string Rets)
		{
			int pos;
			string pp = string.Empty;
			string Nlic;
			string Resto;

			// The line begins with a one-character prefix, then the line number, then optionally
			// the code after a space. Without a space, everything after the prefix is the number
			// and Rets is empty. Otherwise Rets gets the trimmed text after the first space, and
			// the number is read from the part before it, minus the prefix.
			pos = BuilderUtils.InStr(1, Lint, " ");
			if (pos == -1)
			{
				Nlinear = (int)ValueConverter.Val(Lint.Substring(1));
				Rets = string.Empty;
				return;
			}
			BuilderUtils.strncpy(ref pp, Lint, pos);
			Resto = Lint.Substring((pos));
			Rets = Resto.Trim();
			Nlic = pp.Substring(1);
			Nlinear = (int)ValueConverter.Val(Nlic);
		}

		private void PresetVar()
		{
			string Linear = string.Empty;
			sbyte Num = 0;
			int VarCont;

			PuntDefine = 0;
			ErrorPresetVF = 0;     //Quando sono solo interessato all'errore di chiusura del file
			FileLst = FileDaCompilare;
			PuntGetVarObj = 0;
			PuntLetVarObj = 0;
			Nvar = 0;
			Num = 0;

			// A missing source file is reported as a warning with LastError 3, and no section is
			// read.
			if (!System.IO.File.Exists(FileLst))
			{
				var errore = SyntaxError[ISTR_PLC_CMP] + "(" + FileLst + ")";
				AddWarning(ISTR_PLC_CMP, errore);
				LastError = 3;
				return;
			}
			// Any reader still open from an earlier pass is closed before the file is reopened.
			if (Stream1 != null)
			{
				Stream1.Close();
				Stream1 = null;
			}
			Stream1 = new StreamReader(FileLst);

			// One sequential reader serves every section, so they must appear in this order:
			// DEFINE, VAR OBJ, STRUCT, VAR SDO, VAR GEN, VAR VSD, VAR VCB, VAR STATIC_NEW, VAR
			// BIT, VAR SYSTEM, VAR STATIC. Each loop skips lines until its BEGIN marker and stops
			// at its END marker. If a section is absent, its loop reads to end of file and every
			// later loop sees null at once. The BEGIN line itself is not processed, because Num is
			// set after the check.
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END DEFINE")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaDefine(Linear);
				}
				if (Linear == "BEGIN DEFINE")
				{
					Num = 1;
					
				}
			} while (true);
			// Alias substitution runs once every define is collected and before any variable
			// section is read.
			SostituteAlias();

			//Ciclo per la ricerca delle variabili Var_obj
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR OBJ") {
					break;
				}
				if ((Num != 0) && Linear != "")
				{
					InsertVarObj(Linear);
				}
				if (Linear == "BEGIN VAR OBJ")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle Struct

			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END STRUCT")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					InsertStru(Linear);
				}
				if (Linear == "BEGIN STRUCT")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle Var_Sdo
			Num = 0;
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR SDO")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarSdo(Linear);
				}
				if (Linear == "BEGIN VAR SDO")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile generiche
			Num = 0;
			AddVarTemp();
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR GEN")
				{
					break;
				}
				if (Num != 0)
				{
					if (Linear != "")
					{
						CercaVar(Linear);
					}
					// After each line of the section, including empty ones, this check runs. If
					// PrimaMain is positive and the variable count Nvar equals AddrSaveVarMain,
					// the saved main variables in SaveVarMain are declared again at that point.
					if (PrimaMain > 0 && Nvar == AddrSaveVarMain)
					{
						for (VarCont = 0; VarCont < PuntVarMain; VarCont++)
						{
							CercaVar(SaveVarMain[VarCont]);
						}
					}
				}
				if (Linear == "BEGIN VAR GEN")
				{
					Num = 1;
				}
			} while (true);
			// While PrimaMain is below 3, AddrSaveVarMain records the variable count reached after
			// the generic section; the check above compares Nvar with this value.
			if (PrimaMain < 3)
			{
				AddrSaveVarMain = Nvar;
			}

			//Ciclo per la ricerca delle variabile VSD
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR VSD")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarVSD(Linear);
				}
				if (Linear == "BEGIN VAR VSD")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile VCB
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR VCB")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarVcb(Linear);
				}
				if (Linear == "BEGIN VAR VCB")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile STATIC
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR STATIC_NEW")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarStatic(Linear);
				}
				if (Linear == "BEGIN VAR STATIC_NEW") {
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile BIT
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR BIT")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					// Bit variables are declared with type code 8, the type that insert_operator
					// emits as PUSB using BitOrg and TipoOrg.
					CercaVarBit(ref Linear, 8);
				}
				if (Linear == "BEGIN VAR BIT")
				{
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile SYSTEM
			Num = 0;
			do
			{

				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR SYSTEM")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarSystem(Linear);
				}
				if (Linear == "BEGIN VAR SYSTEM") {
					Num = 1;
				}
			} while (true);

			//Ciclo per la ricerca delle variabile VARAIBILI CONDIVISE
			Num = 0;
			do
			{
				Linear = Stream1.ReadLine();
				if (Linear == null || Linear == "END VAR STATIC")
				{
					break;
				}

				if ((Num != 0) && Linear != "")
				{
					CercaVarCondivisa(Linear);
				}
				if (Linear == "BEGIN VAR STATIC") {
					Num = 1;
				}
			} while (true);
			// The reader is closed only after the last section has been read.
			Stream1.Close();
			Stream1 = null;
		}

		private void CercaVarCondivisa(string str)
		{
			int pos, x;
			// Takes the upper-cased name before any '('. If ContrVar finds it, the variable is
			// marked Prot = 1 and VarCondivise is set; unknown names are ignored.
			string str1 = str.ToUpper();
			pos = BuilderUtils.InStr(0, str1, "(");
			if (pos != -1)
			{
				str1 = str1.Substring(0, (pos - 1));
			}
			str1 = str1.Trim();
			x = ContrVar(str1);
			if (x != -1)
			{
				ListVar[x].Prot = 1;
				VarCondivise = 1;
			}
		}

		private void SettaFunc(string LineT, sbyte IsExternal)
		{
			int PosSeg = 0;
			int PosVirg = 0;
			int PosSin;
			string f = string.Empty;
			int x;
			sbyte count;   //Numero di parametri
			// Parses one comma-separated function descriptor into TabFunc[Nfunc]: name, address,
			// return type, parameter count, one type per parameter, and an optional @ after the
			// count that sets EscludiPlc. Example: F,100,2,2,1,3 gives name F, address 100, return
			// type 2, and two parameters of types 1 and 3. Blank lines are ignored; every other
			// line advances Nfunc.
			LineT = LineT.Trim();
			if (string.IsNullOrEmpty(LineT)) {
				return;
			}
			PosVirg = BuilderUtils.InStr(0, LineT, ",");
			BuilderUtils.strncpy(ref f, LineT, PosVirg - 1);
			TabFunc[Nfunc].Nome = f;

			PosSeg = PosVirg;
			PosVirg = BuilderUtils.InStr(PosSeg + 1, LineT, ",");
			BuilderUtils.strncpy(ref f, LineT.Substring(PosSeg), PosVirg - PosSeg - 1);
			TabFunc[Nfunc].Addr = (int)ValueConverter.Val(f);
			TabFunc[Nfunc].IsExternal = IsExternal;
			PosSeg = PosVirg;
			PosVirg = BuilderUtils.InStr(PosSeg + 1, LineT, ",");
			// A descriptor that ends after the return type leaves Npar unchanged in that slot.
			if (PosVirg == -1)
			{
				f = LineT.Substring(PosSeg);
				TabFunc[Nfunc].TipoReturn = (sbyte)ValueConverter.Val(f);
				Nfunc++;
				return;
			}
			BuilderUtils.strncpy(ref f, LineT.Substring(PosSeg), PosVirg - PosSeg - 1);
			TabFunc[Nfunc].TipoReturn = (sbyte)ValueConverter.Val(f);
			PosSeg = PosVirg;
			PosVirg = BuilderUtils.InStr(PosSeg + 1, LineT, ",");
			
			// With no comma after the count field, Npar is set to 0 whatever that field says, so
			// F,100,2,2 records no parameters.
			if (PosVirg == -1)
			{
				TabFunc[Nfunc].Npar = 0;
				Nfunc++;
				return;
			}
			BuilderUtils.strncpy(ref f, LineT.Substring(PosSeg), PosVirg - PosSeg - 1);
			count = (sbyte)ValueConverter.Val(f);
			TabFunc[Nfunc].Npar = count;
			PosSeg = PosVirg;
			// The @ is searched only from the count field on. When it is found, the line is cut
			// there so the parameter types are read from the part before it.
			PosSin = BuilderUtils.InStr(PosSeg, LineT, "@");
			TabFunc[Nfunc].EscludiPlc = 0;
			if (PosSin != -1)
			{
				LineT = LineT.Substring(0, (PosSin - 1)).Trim();
				TabFunc[Nfunc].EscludiPlc = 1;
			}
			
			for (x = 0; x < count; x++)
			{
				// The last parameter has no trailing comma, so the end of the line is used
				// instead. OnlyNumber then keeps only the leading sign and digit characters of
				// each field.
				PosVirg = BuilderUtils.InStr(PosSeg + 1, LineT, ",");
				if (PosVirg == -1) {
					PosVirg = LineT.Length + 1;
				}
				BuilderUtils.strncpy(ref f, LineT.Substring(PosSeg), PosVirg - PosSeg -1);
				f = OnlyNumber(f);
				TabFunc[Nfunc].TipoPar[x] = (sbyte)ValueConverter.Val(f);
				PosSeg = PosVirg;
			}
			Nfunc++;
		}
		string OnlyNumber(string Ft)
		{
			// Returns the prefix made only of digits, '+' and '-', stopping at the first other
			// character, e.g. 3) gives 3.
			var Tot = "";
			for(var x = 0; x < Ft.Length; x++)
			{
				if (Ft[x] != '-' && Ft[x] != '+' && !(Ft[x]>='0' && Ft[x]<='9'))
				{
					break;
				}
				
				Tot = Tot + Ft[x];
			}
			return Tot;
		}

		private void SostituteDefine()
		{
			string fin;
			string fout;
			sbyte flag;
			string f1 = string.Empty;
			StreamWriter out_stream = null;
			StreamReader in_stream = null;

			// Copies FileDaCompilare line by line into code121_1.$$$ under ApplicationPath and
			// stops after writing END CODE, so later lines are not copied. Define and SizeOf
			// expansion applies only to lines after BEGIN CODE. Failure to open either file sets
			// LastError 3.
			fin = FileDaCompilare;
			fout = ApplicationPath + "code121_1.$$$";

			try
			{
				in_stream = new StreamReader(fin);
			}
			catch
			{
				LastError = 3;
				return;
			}

			try
			{
				out_stream = new StreamWriter(fout);
			}
			catch
			{
				LastError = 3;
				return;
			}
			flag = 0;
			while ((f1 = in_stream.ReadLine()) != null)
			{
				if (f1.Equals("END CODE"))
				{
					BuilderUtils.fprintf(out_stream, "{0}\n", f1);
					break;
				}

				// The hex block markers are replaced by the comment lines '_s.... and '_e.... and
				// toggle CriptCode. Lines between them pass through UnCrpit before the define
				// steps.
				if (f1.Equals("$$BEGIN_CODE_HEX"))
				{
					CriptCode = true;
					BuilderUtils.fprintf(out_stream, "{0}\n", "'_s....");
					continue;
				}
				else if (f1.Equals("$$END_CODE_HEX"))
				{
					CriptCode = false;
					BuilderUtils.fprintf(out_stream, "{0}\n", "'_e....");
					continue;
				}
				if (CriptCode)
				{
					UnCrpit(f1, ref f1);
				}
				// Define expansion runs first, and SizeOf expansion then works on its result.
				if (flag != 0)
				{
					DiscrDefine(f1, ref f1);
				}
				if (flag != 0)
				{
					DiscrSizeOf(f1, ref f1);
				}
				// flag is set only after this check, so the BEGIN CODE line itself is copied
				// unchanged and expansion starts with the next line.
				if (f1. Equals("BEGIN CODE"))
				{
					flag = 1;
				}
				BuilderUtils.fprintf(out_stream, "{0}\n", f1);
			} 
			in_stream.Close();
			out_stream.Flush();
			out_stream.Close();
		}

        void EliminaSp(string LineT, ref string Rets)
        {
            int i, j;
            char c;
            int k;
            string Lint = string.Empty;
            sbyte nf = 0;
            sbyte fs = 0;
            sbyte fa = 0;

            // Drops characters up to ' ' (spaces, tabs, control characters) inside () and [].
            // Quoted text and text outside brackets are copied unchanged. Example: A = F( x , y )
            // becomes A = F(x,y).
            LineT = LineT.Trim();
            k = 0;
            for (j = LineT.Length, i = 0; i < j; i++)
            {
                c = LineT[i];
                // nf counts quotes: the opening quote sets it to 1 and the closing quote to 2,
                // which is copied and then reset to 0.
                if (c == '"')
                    nf++;
                // fs and fa are on/off flags, not depth counters. In F(G(a ) ,b) the first )
                // clears fs, so the space before ,b is kept.
                if (c == '(')
                    fs = 1;
                if (c == ')')
                    fs = 0;
                if (c == '[')
                    fa = 1;
                if (c == ']')
                    fa = 0;
                if (nf != 0)
                {
                    BuilderUtils.SetChar(ref Lint, k++, c);
                    if (nf == 2) nf = 0;
                }
                else
                    if (fa == 1 || fs == 1)
                {
                    if (c > ' ')
                        BuilderUtils.SetChar(ref Lint, k++, c);
                }
                else
                    BuilderUtils.SetChar(ref Lint, k++, c);
            }
            Rets = Lint;
        }

        void EliminaCommento(string LineT, ref string Rets)
        {
            int i, j, k;
            bool Ins = false;
            string Lint = string.Empty;
            string StepS = string.Empty;


            // The code121$$$ marker written by PrendiExpFor is detected before the comment is
            // removed. VarStep becomes 1 and LineaStep the number after the marker, e.g. 40 from
            // I=I+2'code121$$$ 40.
            k = BuilderUtils.InStr(0, LineT, "code121$$$");
            if (k != -1)
            {
                VarStep = 1;
                StepS = LineT.Substring(k + 10);
                LineaStep = ValueConverter.Val(StepS);
            }
            LineT = LineT.Trim();
            Lint = string.Empty;
            Ins = false;
            // Everything from the first ' outside double quotes is dropped. Ins toggles on each
            // quote, so an apostrophe inside a string literal is kept. The remaining text goes
            // through EliminaTab.
            for (j = LineT.Length, i = 0; i < j; i++)
            {
                if (LineT[i] == '"')
                {
                    if (Ins)
                        Ins = false;
                    else
                        Ins = true;
                }

                if ((LineT[i] == '\'') && !Ins)
                    break;
                Lint = Lint + LineT[i];
            }
            EliminaTab(Lint, ref Rets);
        }

        double get_result(double value1, double value2, string _operator)
        {
            double ret_val = 0;
            int i;
            string elem = string.Empty;
            // value1 is the left operand and value2 the right one; for unary entries
            // insert_operator passes 0 as value1. n1 and n2 are the operands truncated toward
            // zero, used by the integer cases.
            var n1 = (int)value1;
            var n2 = (int)value2;

            // Names recognised by ContrFunMat (1 to 9) are applied to value2 only and emitted
            // under their own name.
            i = ContrFunMat(_operator);
            if (i > 0)
            {
                ContrInt32Float(0, 1);
                switch (i)
                {
                    case 1: ret_val = Math.Sin(value2); break;
                    case 2: ret_val = Math.Cos(value2); break;
                    case 3: ret_val = Math.Log(value2); break;
                    case 4: ret_val = Math.Exp(value2); break;
                    case 5: ret_val = Math.Sqrt(value2); break;
                    case 6: ret_val = Math.Tan(value2); break;
                    case 7: ret_val = Math.Atan(value2); break;
                    case 8: ret_val = Math.Asin(value2); break;
                    case 9: ret_val = Math.Acos(value2); break;
                }
                InsertBox(_operator);
                return ret_val;
            }

            // Operator indices come from operator_index. A missing operand shows up as UnSoloValue
            // and raises error 12, but the computation still goes on.
            i = operator_index(_operator);
            if (i > 0)
            {
                if (UnSoloValue != 0)
                    ErrorRaise(SyntaxError[12], NlineaReal, "", 12);
                switch (i)
                {
                    // For 3 and 4, FlagU tells whether the entry was unary. A unary 3 emits
                    // nothing. A unary 4 computes 0 - x and emits NEG instead of the operator;
                    // e.g. on 5 it gives -5.
                    case 3:
                        ret_val = value1 + value2;
                        if (FlagU == 0)
                            InsertBox(_operator);
                        return ret_val;
                    case 4:
                        ret_val = value1 - value2;
                        if (FlagU == 0)
                            InsertBox(_operator);
                        else
                            InsertBox("NEG");
                        return ret_val;
                    case 5: ret_val = value1 * value2; break;
                    case 6: ret_val = value1 / value2; break;
                    case 7: ret_val = Math.Pow(value1, value2); break;
                    case 11:
                        if (value1 > value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 12:
                        if (value1 < value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 13:
                        if (value1 >= value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 14:
                        if (value1 <= value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 15:
                        if (value1 != value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 16:
                        if (value1 == value2) ret_val = 1;
                        else ret_val = 0;
                        break;
                    // 17 and 18 give 1 when the truncated sum or product is non-zero; 21 gives 1
                    // only when n2 is 0.
                    case 17:
                        if (n1 + n2 != 0) ret_val = 1;
                        else ret_val = 0;
                        break;
                    case 18:
                        if (n1 * n2 != 0) ret_val = 1;
                        else ret_val = 0;
                        break;
                    // Cases 19, 20, 22, 24 and 25 set NoFloat to 1 in addition to computing their
                    // result.
                    case 19:
                        NoFloat = 1;
                        ret_val = value1 + value2;
                        break;
                    case 20:
                        NoFloat = 1;
                        ret_val = n1 & n2;
                        break;
                    case 21:
                        if (n2 != 0) ret_val = 0;
                        else ret_val = 1;
                        break;
                    case 22:
                        NoFloat = 1;
                        ret_val = ~n2;
                        break;
                    case 23: ret_val = n1 % n2; break;
                    case 24:
                        NoFloat = 1;
                        ret_val = n1 >> n2;
                        break;
                    case 25:
                        NoFloat = 1;
                        ret_val = n1 << n2;
                        break;
                }
                InsertBox(_operator);
                return ret_val;
            }

            // Any other name is an array variable that insert_operator stacked as a unary entry.
            // It emits VECT with the variable's address and type codes and passes the index value
            // through unchanged.
            Define_Ctrl = -1;
            ret_val = value2;
            var lvar = ContrVar(_operator);
            BuilderUtils.sprintf(ref elem, "VECT @ {0},{1},{2}", ListVar[lvar].Addr,
                TipiVar[ListVar[lvar].Tipo].Code, TipiVar[ListVar[lvar].Tipo].Tipo);
            InsertBox(elem);
            return ret_val;
        }

        bool insert_operator(string element, sbyte unary)
        {
            int j, l;
            double value1, value2;
            bool out_of_stack;
            double ret;

            string Codice_Operator = string.Empty;
            string Codice_Operatore = string.Empty;
            string elemento = string.Empty;
            sbyte flag_unary = 0;
            string VarObj = string.Empty;
            string elem = string.Empty;

            // Feeds one token to the operator-precedence translator. Returns true when the token
            // was rejected (an error was raised or the variable lookup failed), false otherwise.
            element = element.Trim();
            if (string.IsNullOrEmpty(element))
                return false;

            out_of_stack = true;
            // j is 0 for operands. Operator index 3, the addition in get_result, moves VarStep
            // from 1 to 2, tying the step marker found by EliminaCommento to the step statement.
            j = operator_index(element);

            //Auto Step
            if (j == 3 && VarStep == 1)
                VarStep = 2;
            // An index 2 element directly after an index 8 element is error 12.
            if (LastElement == 8 && j == 2)
            {
                ErrorRaise(SyntaxError[12], NlineaReal, "", 12);
                return true;
            }
            LastElement = (sbyte)j;
            if (j == 0) //operand
            {
                // An unknown variable (-1) is error 4 and, unless Sost_Define is set, clears
                // Define_Ctrl. Other negative lookups return true without raising a new error.
                if (ContrFunMat(element) == 0)
                {
                    l = ContrVar(element);
                    if (l < 0)
                    {
                        if (l == -1)
                        {
                            if (Sost_Define == 0) Define_Ctrl = 0;
                            ErrorRaise(SyntaxError[4], NlineaReal, element, 4);
                            return true;
                        }
                        return true;
                    }
                    //Verifico che tale variabile sia di tipo delegate
                    if (UseDelegate && IsAddr != 1)
                    {
                        // While UseDelegate is pending, the operand must be a delegate variable;
                        // the first operand that passes clears the requirement.
                        if (!ListVar[l].Delegate)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_TON], NlineaReal, element, ISTR_PLC_TON);
                            return true;
                        }
                        UseDelegate = false;
                    }

                    // Scalars, and arrays taken by address, push 1 on the value stack and emit a
                    // push at once. Types 9 and 53 emit PUSH with LONG, or PUSX with TipoDef when
                    // Epunt is non-zero. Bit type 8 emits PUSB. Other types emit PUSP when IsAddr
                    // is set, else PUSH.
                    if (ListVar[l].Vettore == 0 || IsAddr == 1)
                    {
                        insert_value(1);
                        Define_Ctrl = -1;
                        if (ListVar[l].Tipo != 8)
                        {
                            if (ListVar[l].Tipo == 9 || ListVar[l].Tipo == 53)
                            {
                                if (Epunt == 0)
                                    BuilderUtils.sprintf(ref elem, "PUSH @ {0},{1},{2}", ListVar[l].Addr,
                                        TipiVar[ListVar[l].Tipo].Code, "LONG");
                                else
                                {
                                    BuilderUtils.sprintf(ref elem, "PUSX @ {0},{1},{2}", ListVar[l].Addr,
                                        TipiVar[ListVar[l].Tipo].Code, ListVar[l].TipoDef);
                                    // Contro se il PUSX influisce al PROPF
                                    if (ListVar[l].TipoDef == "FLOAT" && BuilderUtils.StrNcmp(StrBox, "PROP", 0)) //se inzia per PROP = PROPF
                                        ContrInt32Float(l, 1);
                                }
                                InsertBox(elem);
                                return false;
                            }
                            // When ContrOggetto is 0, an object getter found by CercaVarObjGet is
                            // emitted before its PUSH. In the non-getter paths IsAddr is reset
                            // after the push, so address mode lasts for one operand.
                            if (ContrOggetto == 0)
                            {
                                CercaVarObjGet(element, ref VarObj);
                                if (VarObj != "")
                                {
                                    InsertBox(VarObj);
                                    BuilderUtils.sprintf(ref elem, "PUSH @ {0},{1},{2}", ListVar[l].Addr,
                                        TipiVar[ListVar[l].Tipo].Code, TipiVar[ListVar[l].Tipo].Tipo);
                                    InsertBox(elem);
                                }
                                else
                                {
                                    if (IsAddr != 0)
                                        BuilderUtils.sprintf(ref elem, "PUSP @ {0},{1},{2}", ListVar[l].Addr,
                                            TipiVar[ListVar[l].Tipo].Code, TipiVar[ListVar[l].Tipo].Tipo);
                                    else
                                        BuilderUtils.sprintf(ref elem, "PUSH @ {0},{1},{2}", ListVar[l].Addr,
                                            TipiVar[ListVar[l].Tipo].Code, TipiVar[ListVar[l].Tipo].Tipo);
                                    IsAddr = 0;
                                    InsertBox(elem);
                                }
                            }
                            else
                            {
                                if (IsAddr != 0)
                                    BuilderUtils.sprintf(ref elem, "PUSP @ {0},{1},{2}", ListVar[l].Addr,
                                        TipiVar[ListVar[l].Tipo].Code, TipiVar[ListVar[l].Tipo].Tipo);
                                else
                                    BuilderUtils.sprintf(ref elem, "PUSH @ {0},{1},{2}", ListVar[l].Addr,
                                        TipiVar[ListVar[l].Tipo].Code, TipiVar[ListVar[l].Tipo].Tipo);
                                IsAddr = 0;
                                InsertBox(elem);
                            }
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref elem, "PUSB @ {0},{1},{2},{3}", ListVar[l].Addr,
                                ListVar[l].BitOrg, TipiVar[ListVar[l].TipoOrg].Code, TipiVar[ListVar[l].TipoOrg].Tipo);
                            InsertBox(elem);
                        }
                        return false;
                    }

                    // An array not taken by address falls through to here, as do names recognised
                    // by ContrFunMat. For arrays, a warning is issued when neither Epunt nor
                    // IsArray is set. Either kind must come with unary set, or it is error 12; it
                    // is then stacked as a unary entry for get_result.
                    if (Epunt == 0 && IsArray == 0)
                        WarningRaise("The Variable " + element +
                                     "should do reference at a pointer ()[] or at Index (n)...", NlineaReal, "");
                }
                if (unary == 0) { ErrorRaise(SyntaxError[12], NlineaReal, "", 12); return true; }
            }
            else if (operator_property[j] == "") unary = 0;
            else
            {
                // Operators with an empty operator_property are always treated as binary.
                // Otherwise the property must contain UNARIO for unary use and BINARIO for binary
                // use, else error 12.
                var FIndexU = BuilderUtils.InStr(0, operator_property[j], "UNARIO");
                var FIndexB = BuilderUtils.InStr(0, operator_property[j], "BINARIO");
                if (((unary == 1) && (FIndexU == -1)) || ((FIndexB == -1) && (unary == 0)))
                { ErrorRaise(SyntaxError[12], NlineaReal, "", 12); return true; }
            }

            // Reduce loop: pop the top operator and its unary flag and compare it with the
            // incoming token, looking up unary entries on either side as FUNZIONE UNARIA. Priority
            // -1 ends the loop and drops both the popped operator and the incoming token. Priority
            // 1 applies the popped operator and repeats. Any other value pushes it back and stops.
            do
            {
                out_stack_operator(ref Codice_Operator);
                if (string.IsNullOrEmpty(Codice_Operator))
                    break;

                out_stack_unary(ref flag_unary);
                Codice_Operatore = flag_unary != 0 ? "FUNZIONE UNARIA" : Codice_Operator;
                elemento = unary != 0 ? "FUNZIONE UNARIA" : element;


                var priority = get_priority(Codice_Operatore, elemento);
                if (priority == -1)
                {
                    out_of_stack = false;
                    break;
                }
                if (priority == 1)
                {
                    // The first pop is the right operand and, for binary entries, the second pop
                    // is the left one. So for a then b with operator index 4, get_result receives
                    // value1 = a and value2 = b.
                    value1 = out_stack_value();
                    value2 = 0;
                    if (flag_unary == 0)
                    {
                        FlagU = 0;
                        value2 = out_stack_value();
                    }
                    else FlagU = 1;

                    ret = get_result(value2, value1, Codice_Operator);
                    insert_value(ret);
                }
                else
                {
                    in_stack_operator(Codice_Operator);
                    in_stack_unary(flag_unary);
                    break;
                }

            } while (true);

            // Unless priority -1 cancelled it, the token is pushed with its unary flag and
            // last_is_operator is set.
            if (out_of_stack)
            {
                in_stack_operator(element);
                in_stack_unary(unary);
                last_is_operator = 1;
            }

            return false;
        }
	}
}
