/*
 * Drives the per-task build: Compila reads the list command file's version header and loads the
 * function table. Then, for each later list line without " COD", it opens that task's object and
 * debug writers and calls Compila1. Compila1 runs PresetVar and PresetFile, then hands each code
 * line between BEGIN CODE and END CODE to CercaPrimoOp. PresetFile rewrites the task source in
 * three file passes: the first expands FOR, WHILE, SELECT/CASE and scan directives into LABEL,
 * GOTO and IF lines, the second runs ContrSeFunz on each line, and the third numbers IF, ELSE and
 * ENDIF blocks and adds their labels. The passes share the Stream1 and Stream2 fields, the line
 * counters and the label table, so they must run in this order.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using Velrazo.Protocolls;
using VTBBuilder;


namespace VTBBuilder.VtbCompNet
{
    public partial class VtbCompNet
    {
        /// <summary>
        /// Rewrites the code section through three temporary files and leaves Stream1 open on the
        /// result for Compila1. Every failure jumps to L3, which closes both streams and sets
        /// ErrorPresetVF to 1. The only normal exit is the return after the third pass, so callers
        /// must check ErrorPresetVF before reading Stream1.
        /// </summary>
        private void PresetFile()
        {
            sbyte FirstWhile;
            sbyte SecondWhile;
            // FirstIf becomes 1 in the iteration that copies BEGIN CODE; only lines after it are
            // rewritten.
            sbyte FirstIf = 0;
            // CommentIf is 1 while the lines of a false #IF block are being dropped.
            sbyte CommentIf = 0;
            sbyte ElseFound;
            sbyte EndIfFound;
            sbyte OpenIf;
            sbyte ForFound;
            sbyte NextFound;
            sbyte ExitForFound;
            sbyte ExitWhileFound;
            sbyte SelectFound;
            sbyte EndSelectFound;
            sbyte CaseFound;

            int Pos = 0;
            int FuncRet;
            int ToPos;
            int CommaPos;
            int ParPos;
            // PointSelect is the number of open SELECT levels and also the next free slot in the
            // per-level arrays.
            int PointSelect;
            int SelectFlagElse;
            // Per-level flag set when the innermost SELECT's last CASE was CASE ELSE; ENDSELECT
            // then skips its ENDIF. The SELECT check allows at most five nested levels, and a
            // sixth writes index 5 before being rejected, so six slots cover every write.
            int[] SelectFlagElseLevel = new int[6];
            string Line = string.Empty;
            string Word = string.Empty;
            string CaseExpr = string.Empty;
            string LabelLine = string.Empty;
            string Message = string.Empty;
            string OutLine = string.Empty;
            string RangeHigh = string.Empty;
            string RangeLow = string.Empty;
            string FileLst1;
            string FileLst21;

            LastLineReal = -1;
            ErrorPresetVF = 0;
            PuntAreaString = 0;
            PuntLabel = 0;
            TotalScanTime = 0;
            // Numbers #SCAN_TIME blocks in source order; each #END_SCAN compares it with
            // TotalScanTime.
            int Index_Scan_Time = 0;


            // Pass 1 reads code121_1.$$$ and writes code122.$$$. Pass 2 writes code125.$$$, and
            // pass 3 writes code122.$$$ again; that last file is what Compila1 reads.
            FileLst = ApplicationPath + "code121_1.$$$";
            FileLst1 = ApplicationPath + "code122.$$$";
            FileLst21 = ApplicationPath + "code125.$$$";
            SostituteDefine();

            Thread.Sleep(100);

            // Any earlier Stream1 is closed before the field is reused as the pass-1 reader.
            if (Stream1 != null)
            {
                Stream1.Close();
                Stream1 = null;
            }
            Stream1 = new StreamReader(FileLst);
            Stream2 = new StreamWriter(FileLst1);

            PuntWhile = 0;
            PuntStackWhile = 0;
            FirstWhile = 0;
            SecondWhile = 0;
            ExitWhileFound = 0;
            FirstIf = 0;
            PuntFor = 0;
            PuntStackFor = 0;
            PuntIf = 0;
            Nlinea = 0;
            NlineaReal = 0;
            ForFound = 0;
            NextFound = 0;
            ExitForFound = 0;
            SelectFlagElse = 0;
            PuntSelet = 0;
            PointSelect = 0;
            SelectFound = 0;
            CaseFound = 0;
            EndSelectFound = 0;
            // Pass 1: lines before BEGIN CODE are copied unchanged. After it, each line is
            // counted, filtered by #IF blocks and split into a leading keyword, then either
            // expanded through InsertFile or passed to L1. Every expanding branch ends with
            // continue, so the keyword line itself is not copied.
            for (; ; )
            {

                // Checked before each line. A line adds at most one TotalLabel entry in this pass,
                // so the limit is caught exactly at 4999.
                if (PuntLabel == 4999)
                {
                    BuilderUtils.sprintf(ref Message, "MANY LABELS");
                    ErrorRaise(SyntaxError[48], -1, "", 48);
                    goto L3;
                }

                // A null from ReadLine ends the pass at end of file even without END CODE.
                Line = Stream1.ReadLine();

                if (Line == null)
                    break;

                EliminaTab(Line, ref Line);

                OutLine = Line; //leggo la stringa e la metto su OutLine;



                // END CODE is copied and stops the pass, so any lines after it are left out of
                // code122.$$$.
                if (Line == "END CODE")
                { //Se trovo la fine del codice esco dal while
                    BuilderUtils.fprintf(Stream2, "{0}\n", Line);
                    break;
                }


                if (FirstIf != 0)
                {



                    EliminaCommento(Line, ref Line);


                    // Both counters advance even for lines later dropped inside a false #IF block,
                    // so NlineaReal keeps following the source lines.
                    Nlinea++;
                    NlineaReal++;

                    // #ENDIF either closes a block being skipped, and is then dropped itself, or
                    // is turned into a commented form and passed through EliminaCommento.
                    if (Line == "#ENDIF")
                    {
                        if (CommentIf == 0)
                        {
                            Line = "'#ENDIF";
                            EliminaCommento(Line, ref Line);
                        }
                        else
                        {
                            CommentIf = 0;
                            continue;
                        }
                    }

                    // While CommentIf is 1 every line is dropped, including a nested #IF, so the
                    // first #ENDIF ends the skipped block.
                    if (CommentIf == 1)
                        continue;

                    // ContrEspr decides the block. A result of 1 keeps the following lines and
                    // replaces the #IF line by a commented form; 0 starts skipping until #ENDIF.
                    if (BuilderUtils.InStr(0, Line, "#IF") != -1)
                    {
                        if (ContrEspr(Line) == 1)
                        {
                            Line = "'#IF";
                            EliminaCommento(Line, ref Line);
                        }
                        else
                        {
                            CommentIf = 1;
                            continue;
                        }
                    }


                    OutLine = Line;


                    // Blank lines bypass keyword handling and go straight to the output step at
                    // L1.
                    if (Line == "")
                        goto L1;


                    // FirstWhile is only cleared further down, so it is still 1 on the first
                    // non-blank line after a WHILE, and that line's real number becomes the loop's
                    // NlineaStart.
                    if (FirstWhile == 1) // se trova un while mette puntatore su
                                         // stackwhile
                                         // al posto precedente all'apertura del ciclo, quindi
                                         // puntatore-1
                        ListWhile[StackWhile[PuntStackWhile - 1]].NlineaStart = NlineaReal;


                    // LOOP has already decremented PuntStackWhile, so StackWhile[PuntStackWhile]
                    // still names the loop just closed. Its NlineaEnd, first set to NlineaReal + 1
                    // by LOOP, is replaced by the real number of the next non-blank line.
                    if (SecondWhile == 1)
                        ListWhile[StackWhile[PuntStackWhile]].NlineaEnd = NlineaReal;

                    // Same deferred pattern after a CASE: the next non-blank line becomes the
                    // case's NlineaStart. The guard skips the write while either index is below
                    // zero, as when the select's PuntStCase entry is 0, which makes CaseIdx -1.
                    if (CaseFound == 1)
                    {
                        int SelIdx = (VeryStackSelect[PointSelect - 1]) - 1;
                        int CaseIdx = (PuntStCase[(VeryStackSelect[PointSelect - 1]) - 1]) - 1;

                        if ((SelIdx >= 0) && (CaseIdx >= 0))
                            ListCase[SelIdx, CaseIdx].NlineaStart = NlineaReal;
                    }


                    // The one-line flags are cleared only after the deferred updates above have
                    // read them. Each keyword branch below sets at most one of them for the
                    // expansion step.
                    NextFound = 0;
                    ForFound = 0;
                    ExitForFound = 0;
                    FirstWhile = 0;
                    SecondWhile = 0;
                    ExitWhileFound = 0;
                    CaseFound = 0;
                    SelectFound = 0;
                    EndSelectFound = 0;


                    // The keyword ends at the first space or at an earlier '(', so "IF(A)" and "IF
                    // (A)" both give IF. When there is no space, Pos is -1 and ParPos < Pos cannot
                    // hold, hence the second lookup below; with neither character the whole line
                    // is the keyword.
                    Pos = BuilderUtils.InStr(0, Line, " "); // posizione della prima
                                                            // occorrenza dello spazio
                    ParPos = BuilderUtils.InStr(0, Line, "(");
                    if (ParPos != -1 && ParPos < Pos)
                        Pos = ParPos;

                    if (Pos == -1)
                    {
                        Pos = BuilderUtils.InStr(0, Line, "(");
                        if (Pos == -1)
                        {
                            Word = Line;
                            goto L0;
                        }
                    }


                    // Word receives the text before the separator, with Pos - 1 passed as the
                    // length.
                    BuilderUtils.strncpy(ref Word, Line, (Pos - 1));

                    L0:

                    Word = Word.ToUpper();



                    // ContrLabel is given the keyword, the text after the separator (Pos is
                    // 1-based, so it starts at index Pos) and the full line.
                    ContrLabel(Word, Line.Substring(Math.Max(Pos, 0)), Line);

                    // ContrFunzNew returning -1 or -2 raises one of two errors and stops the pass.
                    // Any other value continues the loop, so the FUNCTION line skips the L1 output
                    // step.
                    if (Word == "FUNCTION")
                    {
                        FuncRet = ContrFunzNew(Line, Pos);

                        if (FuncRet == -1)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_LDN], NlineaReal, "", ISTR_PLC_LDN);
                            goto L3;
                        }

                        if (FuncRet == -2)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_AND], NlineaReal, "", ISTR_PLC_AND);
                            goto L3;
                        }

                        continue;
                    }
                    else if (Word == "FOR")
                    {
                        // A result of 0 from PrendiExpFor ends the pass through L3, with no
                        // further ErrorRaise here.
                        if (PrendiExpFor(Line, Nlinea) == 0)
                        {
                            goto L3;
                        }

                        // Nnext starts at -1 and is set by the expansion step in this same
                        // iteration. StackFor keeps the open loops, innermost last. PuntFor gives
                        // each FOR the unique number used in its $INIT_FOR and $END_FOR labels.
                        ListFor[PuntFor].Nnext = -1;
                        ListFor[PuntFor].Nlinea = Nlinea;
                        ListFor[PuntFor].LineGen = Line;
                        StackFor[PuntStackFor] = PuntFor;
                        PuntStackFor++;
                        PuntFor++;
                        ForFound = 1; // controllo su presenza ciclo for
                    }
                    else if (Word == "#TOTAL_SCAN")
                    {
                        // Outside PLC files the scan directives are dropped and produce no output.
                        if (!IsPlcFile)
                            continue;

                        // The text after the keyword is read as a number; for example,
                        // "#TOTAL_SCAN 3" sets TotalScanTime to 3, which #END_SCAN compares with
                        // the block count.
                        CaseExpr = Line.Substring(Pos).Trim();
                        TotalScanTime = Velrazo.Protocolls.ValueConverter.Val(CaseExpr);

                        BuilderUtils.sprintf(ref OutLine, "INC _TASK_SCAN_TIME");
                        // InsertFile returns the new Nlinea, and each call stores it back so that
                        // later insertions follow this one.
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);
                        continue;
                    }
                    else if (Word == "#SCAN_TIME")
                    {
                        if (!IsPlcFile)
                            continue;

                        // Each block k gets a "#SCAN_TIME k" marker and an opening "IF
                        // _TASK_SCAN_TIME = k", so the generated code tests the counter against
                        // the block's number.
                        Index_Scan_Time++;
                        BuilderUtils.sprintf(ref OutLine, "#SCAN_TIME {0}", Index_Scan_Time);
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);

                        BuilderUtils.sprintf(ref OutLine, "IF _TASK_SCAN_TIME = {0}", Index_Scan_Time);
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);

                        continue;
                    }
                    else if (Word == "#END_SCAN")
                    {
                        if (!IsPlcFile)
                            continue;

                        // Example: with "#TOTAL_SCAN 3", the third #END_SCAN also writes
                        // "_TASK_SCAN_TIME=0" before its ENDIF, so the generated counter goes back
                        // to zero after the last block. Every block is then closed with ENDIF and
                        // an "#END_SCAN k" marker.
                        if (Index_Scan_Time == TotalScanTime)
                        {
                            BuilderUtils.sprintf(ref OutLine, "_TASK_SCAN_TIME=0");
                            Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);
                        }

                        BuilderUtils.sprintf(ref OutLine, "ENDIF");
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);

                        BuilderUtils.sprintf(ref OutLine, "#END_SCAN {0}", Index_Scan_Time);
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);

                        continue;


                    }
                    else if (Word == "WHILE")
                    {
                        // Nespr keeps the trimmed condition after WHILE, which the expansion wraps
                        // as IF !(...). FirstWhile drives both that expansion and, on the next
                        // non-blank line, NlineaStart.
                        ListWhile[PuntWhile].Nloop = -1;
                        ListWhile[PuntWhile].Nlinea = Nlinea;
                        ListWhile[PuntWhile].NlineaReal = NlineaReal;
                        ListWhile[PuntWhile].Nespr = Line.Substring(Pos - 1).Trim();


                        StackWhile[PuntStackWhile] = PuntWhile;
                        PuntStackWhile++;
                        PuntWhile++;
                        FirstWhile = 1;
                    }


                    else if (Word == "SELECT")
                    {
                        // VeryStackSelect holds the 1-based number of the select at each level
                        // (PuntSelet + 1). That number appears in $END_SELET labels and, minus 1,
                        // is the ListCase row. StackSelet counts the CASEs emitted at that level.
                        // These writes happen before the nesting check in the SelectFound step.
                        VeryStackSelect[PointSelect] = PuntSelet + 1;
                        SelectFlagElseLevel[PointSelect] = 0;
                        StackSelet[PointSelect++] = 0;
                        PuntStCase[(VeryStackSelect[PointSelect - 1]) - 1] = 0;
                        PuntSelet++;
                        SelectFound = 1;
                    }
                    else if (Word == "CASE")
                    {
                        // CaseExpr is uppercased for the ELSE and " TO " tests. The single-value
                        // form below takes its text from Line instead, keeping the original case.
                        CaseExpr = Line.Substring(Pos - 1).ToUpper().Trim();
                        CaseFound = 1;
                    }
                    else if (Word == "ENDSELECT")
                        EndSelectFound = 1;
                    else if (Word == "NEXT")
                        NextFound = 1; // controllo su presenza ciclo next
                    else if (Word == "EXITFOR")
                        ExitForFound = 1; // controllo su presenza ciclo exitfor
                    else if (Word == "LOOP")
                        SecondWhile = 1;
                    else if (Word == "EXITWHILE")
                        ExitWhileFound = 1;
                }





                // Expansion step: at most one flag is set, so at most one branch runs, and each
                // ends with continue, bypassing L1.
                if (ForFound != 0) // controllo su presenza ciclo for
                {
                    // A FOR becomes StrFor1, then "LABEL $INIT_FORn", "IF !(StrFor2)", "GOTO
                    // $END_FORn" and "ENDIF". For the first FOR (n = 0), TotalLabel gets
                    // "$INIT_FOR0", since Substring(6) drops "LABEL ".
                    ListFor[StackFor[PuntStackFor - 1]].Nnext = Nlinea;
                    Nlinea = InsertFile(NlineaReal, Nlinea, StrFor1);
                    BuilderUtils.sprintf(ref LabelLine, "LABEL $INIT_FOR{0}", StackFor[PuntStackFor - 1]); // ciclo
                                                                                                         // for
                                                                                                         // funziona
                                                                                                         // come
                                                                                                         // while
                    TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "IF !({0})", StrFor2);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "GOTO $END_FOR{0}", StackFor[PuntStackFor - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    Nlinea = InsertFile(NlineaReal, Nlinea, "ENDIF");
                    continue;
                }
                else if (NextFound != 0) // controllo su nextfor
                {
                    if (PuntStackFor == 0)
                    {
                        ErrorRaise(SyntaxError[14], NlineaReal, "", 14);
                        goto L3;
                    }

                    // NEXT closes the innermost FOR with its Nstep line, "GOTO $INIT_FORn" and
                    // "LABEL $END_FORn". The stack is then popped, so a later EXITFOR targets the
                    // enclosing loop.
                    Nlinea = InsertFile(NlineaReal, Nlinea, ListFor[StackFor[PuntStackFor - 1]].Nstep);
                    BuilderUtils.sprintf(ref LabelLine, "GOTO $INIT_FOR{0}", StackFor[PuntStackFor - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "LABEL $END_FOR{0}", StackFor[PuntStackFor - 1]);
                    TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    PuntStackFor--;
                    continue;
                }
                else if (ExitForFound != 0) // controllo su exitfor
                {
                    if (PuntStackFor == 0)
                    {
                        ErrorRaise(SyntaxError[15], NlineaReal, "", 15);
                        goto L3;
                    }

                    // EXITFOR jumps to the innermost open loop's end label and leaves the loop
                    // open.
                    BuilderUtils.sprintf(ref LabelLine, "GOTO $END_FOR{0}", StackFor[PuntStackFor - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    continue;
                }
                else if (FirstWhile != 0) // controllo su presenza ciclo while
                {
                    // ListWhile[PuntWhile - 1] is the WHILE just read, the same entry as the stack
                    // top here. The pattern mirrors FOR: LABEL $INIT_WHILEn, IF !(cond), GOTO
                    // $END_WHILEn, ENDIF.
                    BuilderUtils.sprintf(ref LabelLine, "LABEL $INIT_WHILE{0}", StackWhile[PuntStackWhile - 1]);
                    TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "IF !({0})", ListWhile[PuntWhile - 1].Nespr);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "GOTO $END_WHILE{0}", StackWhile[PuntStackWhile - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    Nlinea = InsertFile(NlineaReal, Nlinea, "ENDIF");
                    continue;
                }
                else if (SecondWhile != 0) // controllo su endwhile
                {
                    if (PuntStackWhile == 0)
                    {
                        ErrorRaise(SyntaxError[16], Nlinea, "", 16);
                        goto L3;
                    }
                    // LOOP jumps back to the start label and then places the end label, so both
                    // the failed test and EXITWHILE land after the loop.
                    BuilderUtils.sprintf(ref LabelLine, "GOTO $INIT_WHILE{0}", StackWhile[PuntStackWhile - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    BuilderUtils.sprintf(ref LabelLine, "LABEL $END_WHILE{0}", StackWhile[PuntStackWhile - 1]);
                    TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    ListWhile[StackWhile[PuntStackWhile - 1]].NlineaEnd = NlineaReal + 1;
                    PuntStackWhile--;
                    continue;


                }
                else if (ExitWhileFound != 0) // controllo su exitwhile
                {
                    if (PuntStackWhile == 0)
                    {
                        ErrorRaise(SyntaxError[17], NlineaReal, "", 17);
                        goto L3;
                    }


                    BuilderUtils.sprintf(ref LabelLine, "GOTO $END_WHILE{0}", StackWhile[PuntStackWhile - 1]);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    continue;
                }
                else if (SelectFound != 0) // controllo su select
                {
                    // PointSelect was already raised by the SELECT branch, so this rejects a sixth
                    // nested level. EsprSelect then stores the trimmed text after the keyword as
                    // the tested expression.
                    if (PointSelect > 5)
                    {
                        ErrorRaise(SyntaxError[18], NlineaReal, "", 18);
                        goto L3;
                    }
                    BuilderUtils.sprintf(ref LabelLine, Line.Substring(Pos - 1));
                    LabelLine = LabelLine.Trim();
                    BuilderUtils.sprintf(ref EsprSelect[PointSelect - 1], LabelLine);
                    continue;
                }
                else if (CaseFound != 0) // controllo su case
                {
                    if (PointSelect == 0)
                    {
                        ErrorRaise(SyntaxError[19], NlineaReal, "", 19);
                        goto L3;
                    }

                    // From the second CASE of a select onward, the previous case's IF is closed
                    // first. The GOTO to the select's end label sits inside that IF, so a matched
                    // case skips all later cases.
                    if (StackSelet[PointSelect - 1] > 0)
                    {
                        BuilderUtils.sprintf(ref LabelLine, "GOTO $END_SELET{0}", VeryStackSelect[PointSelect - 1]);
                        Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                        Nlinea = InsertFile(NlineaReal, Nlinea, "ENDIF");
                    }

                    // CASE ELSE emits no line of its own; its body follows the previous case's
                    // ENDIF and runs when no earlier case jumped to $END_SELET. The level flag
                    // tells ENDSELECT that no IF is left open.
                    if (CaseExpr == "ELSE")
                    {
                        SelectFlagElse = 1;
                        SelectFlagElseLevel[PointSelect - 1] = 1;
                        continue;
                    }

                    SelectFlagElse = 0;
                    SelectFlagElseLevel[PointSelect - 1] = 0;
                    // Example with SELECT X: "CASE 4" gives "IF X=(4)", and "CASE 1 TO 5" gives
                    // "IF (X>=1) && (X<=5)". When both " TO " and a comma occur, the comma branch
                    // runs last and its OutLine is the one written.
                    ToPos = BuilderUtils.InStr(0, CaseExpr, " TO ");
                    CommaPos = BuilderUtils.InStr(0, CaseExpr, ",");
                    if (ToPos == -1 && CommaPos == -1)
                    {
                        BuilderUtils.sprintf(ref LabelLine, Line.Substring(Pos - 1));
                        LabelLine = LabelLine.Trim();
                        BuilderUtils.sprintf(ref OutLine, "IF {0}=({1})", EsprSelect[PointSelect - 1], LabelLine);
                    }
                    if (ToPos != -1)
                    {
                        BuilderUtils.strncpy(ref RangeLow, CaseExpr, ToPos - 1);
                        RangeLow = RangeLow.Trim();
                        RangeHigh = CaseExpr.Substring(ToPos + 2).Trim();


                        BuilderUtils.sprintf(ref OutLine, "IF ({0}>={1}) && ({2}<={3})", EsprSelect[PointSelect - 1], RangeLow,
                                    EsprSelect[PointSelect - 1], RangeHigh);
                    }

                    if (CommaPos != -1)
                    {
                        // PrendiVirgole fills StruVirg and PuntStruVirg from CaseExpr. OutLine
                        // starts as IF, and each entry adds " (X=v)" with " ||" between entries,
                        // so entries 1 and 3 give "IF (X=1) || (X=3)".
                        PrendiVirgole(CaseExpr);
                        OutLine = string.Empty;
                        BuilderUtils.SetChar(ref OutLine, 0, 'I');
                        BuilderUtils.SetChar(ref OutLine, 1, 'F');
                        CommaPos = 0;
                        while (CommaPos < PuntStruVirg)
                        {
                            BuilderUtils.sprintf(ref LabelLine, " ({0}={1})", EsprSelect[PointSelect - 1], StruVirg[CommaPos].Param);
                            OutLine += LabelLine;
                            if (CommaPos < PuntStruVirg - 1)
                                OutLine += " ||";

                            CommaPos++;
                        }
                    }
                    Nlinea = InsertFile(NlineaReal, Nlinea, OutLine);
                    // Counting emitted cases lets the next CASE know it must close this IF.
                    StackSelet[PointSelect - 1]++;
                    continue;
                }
                else if (EndSelectFound != 0) // controllo su endselect
                {
                    if (PointSelect == 0)
                    {
                        ErrorRaise(SyntaxError[20], NlineaReal, "", 20);
                        goto L3;
                    }

                    // ENDSELECT sets the end line of the select's last ListCase entry, if there is
                    // one. It then closes the last case's IF unless that case was CASE ELSE,
                    // places $END_SELETn as the target of every case GOTO, and pops the level.
                    if (PuntStCase[(VeryStackSelect[PointSelect - 1]) - 1] > 0)
                        ListCase[(VeryStackSelect[PointSelect - 1]) - 1,
                               PuntStCase[(VeryStackSelect[PointSelect - 1]) - 1] - 1].NlineaEnd = NlineaReal;

                    if (SelectFlagElseLevel[PointSelect - 1] == 0)
                        Nlinea = InsertFile(NlineaReal, Nlinea, "ENDIF");

                    BuilderUtils.sprintf(ref LabelLine, "LABEL $END_SELET{0}", VeryStackSelect[PointSelect - 1]);
                    TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                    Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    PointSelect--;
                    continue;
                }
                // Output step for lines not expanded above. Before BEGIN CODE they are copied
                // directly; after it they go to InsertFile with Nlinea - 1, the count before this
                // line's increment.
                L1:
                if (FirstIf == 0)
                    BuilderUtils.fprintf(Stream2, "{0}\n", OutLine);
                else
                    Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);

                // Tested after the copy, so BEGIN CODE itself goes out unchanged and only the
                // lines after it are rewritten.
                if (Line == "BEGIN CODE")
                    FirstIf = 1;
            }


            // An unclosed SELECT or FOR is reported here, and that path falls through to L3.
            // Passes 2 and 3 run only when both stacks are empty.
            if (PointSelect != 0)
            {
                ErrorRaise(SyntaxError[ISTR_PLC_PUSH], NlineaReal, "", ISTR_PLC_PUSH);
            }
            else if (PuntStackFor != 0)
            {
                ErrorRaise(SyntaxError[ISTR_PLC_TP], NlineaReal, "", ISTR_PLC_TP);
            }
            else
            {
                Stream1.Close();
                Stream1 = null;
                Stream2.Flush();
                Stream2.Close();

                // Pass 2 reads pass 1's output into code125.$$$, with PuntFunz and both line
                // counters restarted.
                Stream1 = new StreamReader(FileLst1);
                Stream2 = new StreamWriter(FileLst21);
                FirstIf = 0;

                PuntFunz = 0;
                Nlinea = 0;
                NlineaReal = 0;
                for (; ; )
                {
                    Line = Stream1.ReadLine();
                    if (Line == null)
                        break;
                    EliminaTab(Line, ref Line);
                    OutLine = Line;

                    if (Line == "END CODE")
                    {
                        BuilderUtils.fprintf(Stream2, "{0}\n", Line);
                        break;
                    }
                    if (FirstIf != 0)
                    {
                        Nlinea++;
                        // NlineaReal is not counted in this pass; PrendiNlinea takes Line and
                        // gives back NlineaReal and Line. OutLine is taken before EliminaCommento,
                        // so lines that are not rewritten keep their comments.
                        PrendiNlinea(Line, ref NlineaReal, ref Line);
                        OutLine = Line;
                        EliminaCommento(Line, ref Line);
                        if (Line != "")
                        {
                            // ContrSeFunz may rewrite Line. Each of its negative results from -1
                            // to -6 raises its own error and stops the pass.
                            Pos = ContrSeFunz(ref Line, 1);
                            if (Pos == -6)
                            {
                                ErrorRaise(SyntaxError[45], NlineaReal, Line, 45);
                                goto L3;
                            }

                            if (Pos == -5)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_TOFF], NlineaReal, Line, ISTR_PLC_TOFF);
                                goto L3;
                            }

                            if (Pos == -4)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_ANDS], NlineaReal, Line, ISTR_PLC_ANDS);
                                goto L3;
                            }

                            if (Pos == -1)
                            {
                                ErrorRaise(SyntaxError[12], NlineaReal, Line, 12);
                                goto L3;
                            }
                            if (Pos == -2)
                            {
                                ErrorRaise(SyntaxError[ISTR_GESTEVENT], NlineaReal, Line, ISTR_GESTEVENT);
                                goto L3;
                            }

                            if (Pos == -3)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_OR], NlineaReal, Line, ISTR_PLC_OR);
                                goto L3;
                            }


                            // A nonzero result replaces the output with the rewritten,
                            // comment-free Line. A line matching the ?FUNC_ prefix is cleared and,
                            // being empty, dropped. A zero result keeps OutLine as read.
                            if (Pos != 0)
                            {
                                if (BuilderUtils.StrNcmp(Line, "?FUNC_", 0))
                                    Line = "";
                                OutLine = Line;

                                if (OutLine == "")
                                    continue;
                            }
                        }
                    }


                    if (FirstIf == 0)
                        BuilderUtils.fprintf(Stream2, "{0}\n", OutLine);
                    else

                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);
                    if (Line == "BEGIN CODE")
                        FirstIf = 1;
                }
                Stream1.Close();
                Stream1 = null;
                Stream2.Flush();
                Stream2.Close();


                // Pass 3 reads code125.$$$ back into code122.$$$ and matches IF, ELSE and ENDIF
                // lines on StackIf.
                Stream1 = new StreamReader(FileLst21);
                Stream2 = new StreamWriter(FileLst1);
                FirstIf = 0;

                PuntStack = 0;
                PuntIf = 0;
                Nlinea = 0;
                ElseFound = 0;
                EndIfFound = 0;
                OpenIf = 0;
                while (true)
                {
                    // Same label limit as in pass 1; each line here also adds at most one label.
                    if (PuntLabel == 4999)
                    {
                        ErrorRaise(SyntaxError[48], -1, "", 48);
                        goto L3;
                    }



                    Line = Stream1.ReadLine();
                    if (Line == null)
                        break;
                    OutLine = Line;

                    if (Line == "END CODE")
                    {
                        BuilderUtils.fprintf(Stream2, "{0}\n", Line);
                        break;
                    }
                    if (FirstIf != 0)
                    {
                        // ElseFound and EndIfFound apply to the current line only and are acted on
                        // after that line has been written.
                        ElseFound = 0;
                        EndIfFound = 0;
                        Nlinea++;
                        PrendiNlinea(Line, ref NlineaReal, ref Line);


                        OutLine = Line;
                        EliminaCommento(Line, ref Line);
                        if (Line != "")
                        {
                            Pos = BuilderUtils.InStr(0, Line, " ");
                            ParPos = BuilderUtils.InStr(0, Line, "(");
                            if (ParPos != -1 && ParPos < Pos)
                                Pos = ParPos;
                            if (Pos == -1)
                            {
                                Pos = BuilderUtils.InStr(0, Line, "(");
                                if (Pos == -1)
                                {
                                    Word = Line;
                                    goto L2;
                                }
                            }
                            BuilderUtils.strncpy(ref Word, Line, (Pos - 1));
                            L2:
                            Word = Word.ToUpper();
                            // Each IF gets a ListIf entry whose Nelse and Nendif stay -1 until its
                            // ELSE or ENDIF is seen, and its index is pushed on StackIf. OpenIf
                            // counts IFs still waiting for NextLine.
                            if (Word == "IF")
                            {
                                // The latest IF's NextLine becomes the real number of the first
                                // later line with a different NlineaReal, so lines carrying the
                                // IF's own NlineaReal do not count. Only ListIf[PuntIf - 1] is
                                // checked.
                                if (OpenIf != 0 && ListIf[PuntIf - 1].NlineaReal != NlineaReal)
                                {
                                    ListIf[PuntIf - 1].NextLine = NlineaReal;
                                    OpenIf--;
                                }

                                ListIf[PuntIf].Nelse = -1;
                                ListIf[PuntIf].Nendif = -1;
                                ListIf[PuntIf].Nlinea = Nlinea;
                                ListIf[PuntIf].NlineaReal = NlineaReal;
                                StackIf[PuntStack] = PuntIf;
                                PuntStack++;
                                PuntIf++;
                                OpenIf++;
                            }
                            else if (OpenIf != 0 && ListIf[PuntIf - 1].NlineaReal != NlineaReal)
                            {
                                ListIf[PuntIf - 1].NextLine = NlineaReal;
                                OpenIf--;
                            }
                            if (Word == "ELSE")
                                ElseFound = 1;
                            if (Word == "ENDIF")
                                EndIfFound = 1;
                        }





                    }
                    // The ELSE or ENDIF line is written first, so the label inserted below follows
                    // it, and Nelse or Nendif record the Nlinea returned for that line.
                    if (FirstIf == 0)
                        BuilderUtils.fprintf(Stream2, "{0}\n", OutLine);
                    else
                        Nlinea = InsertFile(NlineaReal, Nlinea - 1, OutLine);
                    if (Line == "BEGIN CODE")
                        FirstIf = 1;



                    // ELSE attaches to the innermost open IF without popping it. For IF number 2
                    // the inserted line is "LABEL $_ELSE2", and TotalLabel gets "$_ELSE2".
                    if (ElseFound != 0)
                    {
                        if (PuntStack == 0)
                        {
                            ErrorRaise(SyntaxError[21], NlineaReal, "", 21);
                            goto L3;
                        }
                        ListIf[StackIf[PuntStack - 1]].NlineaRElse = NlineaReal;
                        ListIf[StackIf[PuntStack - 1]].Nelse = Nlinea;
                        BuilderUtils.sprintf(ref LabelLine, "LABEL $_ELSE{0}", StackIf[PuntStack - 1]);
                        TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                        Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                    }
                    // ENDIF records its position in the innermost IF, adds "LABEL $END_IFn" and
                    // pops it, so the next ELSE or ENDIF binds to the enclosing IF.
                    if (EndIfFound != 0)
                    {
                        if (PuntStack == 0)
                        {
                            ErrorRaise(SyntaxError[22], NlineaReal, "", 22);
                            goto L3;
                        }
                        ListIf[StackIf[PuntStack - 1]].NlineaREndIf = NlineaReal;
                        ListIf[StackIf[PuntStack - 1]].Nendif = Nlinea;

                        BuilderUtils.sprintf(ref LabelLine, "LABEL $END_IF{0}", StackIf[PuntStack - 1]);
                        TotalLabel[PuntLabel++] = LabelLine.Substring(6);
                        Nlinea = InsertFile(NlineaReal, Nlinea, LabelLine);
                        PuntStack--;
                    }
                }
                // Any IF left open is an error. Otherwise Stream1 is reopened on the pass-3 output
                // and left open for Compila1.
                if (PuntStack > 0)
                {
                    ErrorRaise(SyntaxError[23], NlineaReal, "", 23);
                }
                else
                {
                    Stream1.Close();
                    Stream1 = null;
                    Stream2.Flush();
                    Stream2.Close();
                    Stream1 = new StreamReader(FileLst1);
                    return;
                }
            }



            // Common exit for every failure: AddError, ErrorPresetVF = 1 and both streams closed,
            // so Compila1 returns before reading Stream1.
            L3:
            AddError();
            ErrorPresetVF = 1;
            Stream1.Close();
            Stream1 = null;
            Stream2.Flush();
            Stream2.Close();
        }
        /// <summary>
        /// Returns early when a configuration load leaves LastError set, when the list file cannot
        /// be opened (LastError 2), or when the function file cannot be read (LastError 1).
        /// Otherwise it builds each task named in the list file, in file order.
        /// </summary>
        public void Compila()
        {
            int Nprogr;
            string dest1 = string.Empty;
            string ObjFile = string.Empty;
            string Line = string.Empty;
            string FileName = string.Empty;
            int Pos;
            string ErrFile = string.Empty;
            string DbgFile = string.Empty;
            string DbFile = string.Empty;
            StreamReader ListFile;
            int SavedNfunc = 0;

            Initialize();
            LoadCfgDbgIni();
            if (LastError != 0)
                return;

            LoadMemCfg();
            if (LastError != 0)
                return;

            // dest1 is the list command file. Its first line carries the options and the version;
            // each later line names a task unless it contains " COD".
            dest1 = ApplicationPath + NAME_LIST_CMD;

            InitVar();

            FileName = (ApplicationPath + "_exportfunction.exp");
            // ExpFunc and ExpVar are opened once here, before any task is built.
            ExpFunc = new StreamWriter(FileName);
            FileName = (ApplicationPath + "_exportvar.exp");
            ExpVar = new StreamWriter(FileName);



            FileName = VTbSystemPath;
            Nprogr = 0;
            LivelloCompila = 4;
            try
            {
                ListFile = new StreamReader(dest1);
            }
            catch
            {
                string msg = SyntaxError[ISTR_PLC_NE];
                AddWarning(ISTR_PLC_NE, msg);
                LastError = 2;
                return;
            }


            Line = ListFile.ReadLine();
            Pos = BuilderUtils.InStr(0, Line, " USE_FULL_DEBUG ");
            if (Pos > 0)
                UseDebug = true;
            UseDebug = true;
            // Line is cut Pos + 2 characters long, so only the character right after "v." reaches
            // Val; a header ending in "v.4" gives VersListCmd 4.
            Pos = BuilderUtils.InStr(0, Line, "v.");
            Line = Line.Substring(0, (Pos) + (2));
            VersListCmd = Velrazo.Protocolls.ValueConverter.Val(Line.Substring(Pos + 1));
            // The version selects the float length, the system function file and the float
            // conversion. Up to 2 gives LenFloat 6 with NAME_IFS_CALL and sets TipoNg to 0; 3 and
            // 4 use LenFloat 8 and set Is32Bit. For version 4 the file depends on TipoNg being 1
            // or 2. With another TipoNg, or any version above 4, FileName stays VTbSystemPath
            // alone.
            if (VersListCmd <= 2)
            {
                FileName = (FileName + (NAME_IFS_CALL));
                LenFloat = 6;

                ChangeFloat16();
                TipoNg = 0;
            }

            if (VersListCmd == 3)
            {
                LenFloat = 8;
                FileName = (FileName + (NAME_IFS_CALL_WE));
                ChangeFloat();
                Is32Bit = true;
            }

            if (VersListCmd == 4)
            {
                LenFloat = 8;
                if (TipoNg == 1)
                    FileName = (FileName + (NAME_IFS_CALL_35));

                if (TipoNg == 2)
                    FileName = (FileName + (NAME_IFS_CALL_13));

                ChangeFloat32();
                Is32Bit = true;
            }


            Nfunc = 0;
            if (Stream1 != null)
            {
                Stream1.Close();
                Stream1 = null;
            }
            try
            {
                // The empty catch leaves Stream1 null on any open failure, and the check below
                // turns that into warning 50 naming the file.
                Stream1 = new StreamReader(FileName);
            }
            catch
            {
            }


            if (Stream1 == null)
            {
                string msg = (SyntaxError[50]) + ("(") + (FileName) + (")");
                AddWarning(50, msg);
                LastError = 1;
                return;
            }


            // TabFunc gets 3000 fresh entries before SettaFunc is given each line of the function
            // file, with Nfunc restarted at 0.
            for (int i = 0; i < 3000; i++)
            {
                TabFunc[i] = new VtbCompNetStruFunc();
            }
            for (; ; )
            {
                Line = Stream1.ReadLine();
                if (Line == null)
                    break;
                SettaFunc(Line, 0);
            }



            Stream1.Close();
            Stream1 = null;
            // PrimaMain is 0 before the first task and is incremented after each Compila1.
            PrimaMain = 0;

            PuntVarMain = 0;
            AddrSaveVarMain = 0;

            for (; ; )
            {
                Line = ListFile.ReadLine();
                if (Line == null)
                    break;
                // Lines containing " COD" are skipped. Otherwise only the first word, such as
                // taskplc, names the task and its files.
                Pos = BuilderUtils.InStr(0, Line, " COD");
                if (Pos == -1)
                {
                    Pos = BuilderUtils.InStr(0, Line, " ");
                    if (Pos != -1)
                        Line = Line.Split(new char[] { ' ' })[0];

                    // Task numbering depends on the version. Below 2, pagina0 is task 1 and every
                    // other non-PLC name is task 2. From 2 on, pagina0 is task 1 with the TASKSLOW
                    // structure name, pagina1 is task 2 and any other name is task 3. Version 2
                    // therefore uses the four-task layout but the 6-byte float settings.
                    if (VersListCmd < 2)
                    {
                        if (Line == "taskplc")
                        {
                            IsPlcFile = true;
                            CountTask = 0;
                            BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKPLC_TEMP_STRU");
                        }
                        else
                        {
                            IsPlcFile = false;
                            if (Line == "pagina0")
                            {
                                BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK0_TEMP_STRU");
                                CountTask = 1;
                            }
                            else
                            {
                                BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK1_TEMP_STRU");
                                CountTask = 2;
                            }
                        }
                    }
                    else
                    {
                        if (Line == "taskplc")
                        {
                            IsPlcFile = true;
                            CountTask = 0;
                            BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKPLC_TEMP_STRU");
                        }
                        else
                        {
                            if (Line == "pagina0")
                            {
                                IsPlcFile = false;
                                CountTask = 1;
                                BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKSLOW_TEMP_STRU");
                            }
                            else
                            {
                                IsPlcFile = false;
                                if (Line == "pagina1")
                                {
                                    BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK0_TEMP_STRU");
                                    CountTask = 2;
                                }
                                else
                                {
                                    BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK1_TEMP_STRU");
                                    CountTask = 3;
                                }
                            }
                        }
                    }

                    // Each task reads <name>.pre and writes <name>.obj, <name>.dbg and <name>._db
                    // under ApplicationPath.
                    BuilderUtils.sprintf(ref FileDaCompilare, "{0}{1}.pre", ApplicationPath, Line);
                    BuilderUtils.sprintf(ref ObjFile, "{0}{1}.obj", ApplicationPath, Line);
                    BuilderUtils.sprintf(ref DbgFile, "{0}{1}.dbg", ApplicationPath, Line);

                    BuilderUtils.sprintf(ref DbFile, "{0}{1}._db", ApplicationPath, Line);
                    // _dbg gets an empty STRUCT section and an open VAR section before Compila1,
                    // and "#END VAR" after it. Stream101 is likewise open only while Compila1
                    // runs, and is closed before OttLevel2 gets the object file name.
                    _dbg = new StreamWriter(DbFile);
                    BuilderUtils.fprintf(_dbg, "#BEGIN STRUCT\n");
                    BuilderUtils.fprintf(_dbg, "#END STRUCT\n");
                    BuilderUtils.fprintf(_dbg, "#BEGIN VAR\n");

                    Stream101 = new StreamWriter(ObjFile); // apre centrale
                    BuilderUtils.sprintf(ref ErrFile, "{0}error{1}.err", ApplicationPath, Nprogr);
                    Compila1();
                    PrimaMain = (PrimaMain + 1);
                    Stream101.Flush();
                    Stream101.Close();
                    BuilderUtils.fprintf(_dbg, "#END VAR\n");
                    _dbg.Flush();
                    _dbg.Close();

                    OttLevel2(ObjFile);

                    CreaDebug(DbgFile);
                    // After the task numbered 1 (four-task layout: 2), Nfunc is saved. After the
                    // next task it is restored, so every later task starts from the count left by
                    // that task. Example: Nfunc 40 after pagina0 and 55 after the next task goes
                    // back to 40.
                    if (VersListCmd < 2)
                    {
                        if (CountTask == 1)
                            SavedNfunc = Nfunc;
                        if (CountTask == 2)
                            Nfunc = SavedNfunc;
                    }
                    else
                    {
                        if (CountTask == 2)
                            SavedNfunc = Nfunc;
                        if (CountTask == 3)
                            Nfunc = SavedNfunc;
                    }

                    Nprogr++;
                }
            }
            ListFile.Close();
            killfile();
        }
        /// <summary>
        /// Builds one task. It resets per-task state, runs PresetVar and PresetFile, then reads the
        /// PresetFile output from Stream1 and gives each non-empty code line to CercaPrimoOp. It
        /// stops early when either preset step sets LastError or ErrorPresetVF.
        /// </summary>
        private void Compila1()
        {
            sbyte COd;
            string st = string.Empty;
            int PuntProvvOk = 0;

            PcastFloat = false;
            InitVar();
            LastElement = 0;

            // Both preset steps report failure through LastError or ErrorPresetVF, and either one
            // stops the task before Stream1 is read.
            PresetVar();
            if (LastError != 0)
                return;

            if (ErrorPresetVF != 0)
                return;

            PresetFile(); // chiama la funzione preset file
            if (LastError != 0)
                return;

            if (ErrorPresetVF != 0)
                return;


            // Azzera la sostituzione dei simboli con i file di include

            Sost_Define = 0;


            EnableProperty = true;
            COd = 0;
            // LineC counts code lines from 1. COd stays 0 until BEGIN CODE, so header lines are
            // skipped.
            LineC = 1;
            ContrOggetto = 0;

            StreamTemp1 = null;

            for (; ; )
            {
                IsAddr = 0;
                // When NormalFile is false, input switches to cptem.$$$ and the current LineC is
                // saved. At that file's end LineC goes back to the saved value, the file is closed
                // and reading resumes from Stream1.
                if (NormalFile == false)
                {
                    StreamTemp1 = new StreamReader("cptem.$$$");
                    NormalFile = true;
                    PuntProvvOk = LineC;
                }

                if (StreamTemp1 == null)
                {
                    st = Stream1.ReadLine();
                    if (st == null)
                        break;
                }
                else
                {
                    st = StreamTemp1.ReadLine();

                    if (st == null)
                    {
                        LineC = PuntProvvOk;
                        StreamTemp1.Close();
                        StreamTemp1 = null;
                        continue;
                    }
                }

                // END CODE ends the loop whichever source it comes from.
                if (st == "END CODE")
                    break;

                if (COd == 1)
                {
                    // A raw empty line does not advance LineC. A line that becomes empty after
                    // PrendiNlinea and EliminaCommento does advance it, without reaching
                    // CercaPrimoOp. VarStep is cleared before each line.
                    if (!(string.IsNullOrEmpty(st)))
                    {
                        VarStep = 0;

                        PrendiNlinea(st, ref NlineaReal, ref st);
                        EliminaCommento(st, ref st);

                        if (string.IsNullOrEmpty(st))
                            LineC++;
                        else
                        {
                            CercaPrimoOp(st);
                            LineC++;
                        }
                    }
                }
                else if (st == "BEGIN CODE")
                    COd = 1;
            }



            // A nonzero CompFunc after the last line is reported at UltimaNlinea with UltimaFunc
            // as its text, then AddError runs.
            if (CompFunc != 0)
            {
                ErrorRaise(SyntaxError[ISTR_PLC_RES], UltimaNlinea, UltimaFunc, ISTR_PLC_RES);
                AddError();
            }
        }
        /// <summary>
        /// Returns 1 only when the line splits on '=' into exactly two parts and the left part,
        /// with #IF removed and trimmed, equals the right part as it stands. "#IF A=A" gives 1.
        /// "#IF A = A" gives 0 because the right part is " A". "#IF A==A" gives 0 because it splits
        /// into three parts.
        /// </summary>
        private sbyte ContrEspr(string Lint)
        {
            string[] Lint1 = Lint.Split(new char[] { '=' });


            if (Lint1.Length != 2)
            {
                return 0;
            }



            Lint1[0] = Lint1[0].Replace("#IF", "").Trim();
            if (Lint1[0] == Lint1[1])
            {
                return 1;
            }

            return 0;
        }

    }
}
