/*
 * Rewrites the listing in FileLst in three passes that hand the text between two temporary files,
 * turning FOR, WHILE and SELECT into labels, jumps and plain IF blocks and recording where each
 * block lies. Pass one reads FileLst into tempFile1: it copies header lines up to BEGIN CODE, acts
 * on #ERROR anywhere, and in the code section applies #IF/#ENDIF, the PLC scan directives,
 * FUNCTION headers and the loop and SELECT forms. Pass two reads that into tempFile2 and checks
 * each code line with ContrSeFunz; pass three reads it back into tempFile1 and labels every ELSE
 * and ENDIF. The passes share Nlinea, NlineaReal, PuntLabel, TotalLabel and the For, While, Select
 * and If tables on the class, and each pass stops at END CODE. On success Stream1 is left open on
 * tempFile1; any error ends in AddError with ErrorPresetVF set to 1.
 */
using System;
using System.Globalization;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Compilers.VTB;

public partial class VtbCompNet
{
	/// <summary>
	/// Returns nothing; the outcome is ErrorPresetVF, 0 on success and 1 after an error, with
	/// Stream1 then either open on the result or null.
	/// </summary>
	private void PresetFile()
	{
		// Each is-flag marks that the last nonblank code line started a given statement; all are
		// cleared together before a new keyword is read, so those tested before that clear refer
		// to the previous line.
		sbyte inCode;
		sbyte isElse;
		sbyte isEndIf;
		sbyte isFor;
		sbyte isNext;
		sbyte isExitFor;
		sbyte isWhile;
		sbyte isLoop;
		sbyte isExitWhile;
		sbyte isSelect;
		sbyte isEndSelect;
		sbyte isCase;
		// skipBlock is 1 while the lines after a failed #IF are being dropped, and returns to 0 at
		// the next #ENDIF.
		sbyte skipBlock = 0;
		bool hasError = false;
		int position = 0;
		string line = string.Empty;
		string keyword = string.Empty;
		string argument = string.Empty;
		string tempFile1 = string.Empty;
		string tempFile2 = string.Empty;
		string outLine = string.Empty;
		string buffer = string.Empty;
		string condition = string.Empty;
		string rangeFrom = string.Empty;
		string rangeTo = string.Empty;
		// Counters restart on every call, so label numbers, scan sections and block tables start
		// afresh for each file.
		LastLineReal = -1;
		ErrorPresetVF = 0;
		PuntAreaString = 0;
		PuntLabel = 0;
		TotalScanTime = 0;
		int scanCount = 0;
		// FileLst is the input; tempFile1 and tempFile2 swap roles between passes, and tempFile1
		// ends up holding the final text.
		FileLst = this.GetFilePath("code121_1.$$$");
		tempFile1 = this.GetFilePath("code122.$$$");
		this.GetFilePath("code123.$$$");
		this.GetFilePath("code124.$$$");
		tempFile2 = this.GetFilePath("code125.$$$");
		this.GetFilePath("code126.$$$");
		this.SostituteDefine();
		System.Threading.Thread.Sleep(100);
		// Any reader still open on Stream1 is closed first so FileLst can be opened afresh.
		if (this.Stream1 != null)
		{
			this.Stream1.Close();
			this.Stream1 = null;
		}
		this.Stream1 = new StreamReader(FileLst);
		this.Stream2 = new StreamWriter(tempFile1);
		this.PuntWhile = 0;
		this.PuntStackWhile = 0;
		isWhile = 0;
		isLoop = 0;
		isExitWhile = 0;
		inCode = 0;
		this.PuntFor = 0;
		this.PuntStackFor = 0;
		this.PuntIf = 0;
		this.Nlinea = 0;
		this.NlineaReal = 0;
		isFor = 0;
		isNext = 0;
		isExitFor = 0;
		// caseElse holds, per SELECT nesting level, whether the latest CASE at that level was CASE
		// ELSE; selectDepth is the current level, 0 outside any SELECT.
		int[] caseElse = new int[NseletConcatenati];
		this.PuntSelet = 0;
		int selectDepth = 0;
		isSelect = 0;
		isCase = 0;
		isEndSelect = 0;
		while (true)
		{
			// The label limit is checked before each line is read; reaching 5999 stops the pass
			// with error 48 and no line number.
			if (this.PuntLabel == 5999)
			{
				BuilderUtils.sprintf(ref buffer, "MANY LABELS");
				this.ErrorRaise(SyntaxError[48], -1, "", 48);
				hasError = true;
				break;
			}
			line = this.Stream1.ReadLine();
			if (line == null)
			{
				break;
			}
			EliminaTab(line, ref line);
			outLine = line;
			// An #ERROR line inside a skipped #IF block is ignored. It raises an error only when
			// #ERROR starts the trimmed line; any trailing text after a quote is dropped from the
			// message. When #ERROR comes after a quote, the line counts as a comment and is
			// skipped; elsewhere (as in a string) the line is handled as any other. Skipped code
			// lines still count in the line numbers.
			if (BuilderUtils.InStr(0, line, "#ERROR") != -1)
			{
				if (skipBlock != 0)
				{
					this.Nlinea++;
					this.NlineaReal++;
					continue;
				}
				string errorText = line.Trim();
				int errorPos = errorText.IndexOf("#ERROR");
				if (errorPos == 0)
				{
					errorPos += 6;
					errorText = errorText.Substring(errorPos).Trim();
					int quotePos = errorText.IndexOf("'");
					if (quotePos > 0)
					{
						errorText = errorText.Substring(0, quotePos);
					}
					this.ErrorRaise(SyntaxError[52], this.NlineaReal, errorText, 52);
					hasError = true;
					break;
				}
				int commentPos = errorText.IndexOf("'");
				if (commentPos != -1 && commentPos < errorPos)
				{
					if (inCode != 0)
					{
						this.Nlinea++;
						this.NlineaReal++;
					}
					continue;
				}
			}
			// END CODE is copied as is and ends the pass; nothing after it is read or written.
			if (line == "END CODE")
			{
				BuilderUtils.fprintf(this.Stream2, "{0}\n", line);
				break;
			}
			// Lines before BEGIN CODE skip all of this and are written as read apart from tab
			// removal; from here on every code line, even a blank or skipped one, adds one to both
			// line counters.
			if (inCode != 0)
			{
				EliminaCommento(line, ref line);
				this.Nlinea++;
				this.NlineaReal++;
				// A kept #ENDIF, like a true #IF below, is replaced by the comment text '#ENDIF
				// and stripped again instead of being dropped with continue, so it still reaches
				// the write at the bottom.
				if (line == "#ENDIF")
				{
					if (skipBlock == 0)
					{
						line = "'#ENDIF";
						EliminaCommento(line, ref line);
					}
					else
					{
						skipBlock = 0;
						continue;
					}
				}
				// While skipping, every line up to the first #ENDIF is dropped, including any #IF
				// inside the skipped part, since this test comes before the #IF check.
				if (skipBlock == 1)
				{
					continue;
				}
				// Any line containing #IF is evaluated by ContrEspr; a result of 1 keeps the lines
				// that follow, any other result starts skipping them.
				if (BuilderUtils.InStr(0, line, "#IF") != -1)
				{
					if (this.ContrEspr(line) == 1)
					{
						line = "'#IF";
						EliminaCommento(line, ref line);
					}
					else
					{
						skipBlock = 1;
						continue;
					}
				}
				// outLine is taken after comment and directive stripping, so code lines leave this
				// pass without their comments.
				outLine = line;
				if (!(line == ""))
				{
					// The first nonblank line after WHILE becomes that loop's NlineaStart; the
					// WHILE entry is still on top of StackWhile.
					if (isWhile == 1)
					{
						this.ListWhile[this.StackWhile[this.PuntStackWhile - 1]].NlineaStart = this.NlineaReal;
					}
					// LOOP has already popped StackWhile, so StackWhile[PuntStackWhile] is the
					// loop just closed; the next nonblank line replaces the NlineaReal + 1 that
					// LOOP stored as its NlineaEnd.
					if (isLoop == 1)
					{
						this.ListWhile[this.StackWhile[this.PuntStackWhile]].NlineaEnd = this.NlineaReal;
					}
					// The first nonblank line after CASE is recorded as the start of the current
					// case of the innermost SELECT; the guard skips this while PuntStCase for that
					// SELECT is still 0, which makes caseIndex -1.
					if (isCase == 1)
					{
						int selectIndex = this.VeryStackSelect[selectDepth - 1] - 1;
						int caseIndex = this.PuntStCase[this.VeryStackSelect[selectDepth - 1] - 1] - 1;
						if (selectIndex >= 0 && caseIndex >= 0)
						{
							this.ListCase[selectIndex, caseIndex].NlineaStart = this.NlineaReal;
						}
					}
					// Clearing every flag here means each holds only until the next nonblank code
					// line; blank lines leave them set.
					isNext = 0;
					isFor = 0;
					isExitFor = 0;
					isWhile = 0;
					isLoop = 0;
					isExitWhile = 0;
					isCase = 0;
					isSelect = 0;
					isEndSelect = 0;
					// The keyword ends at the first space or at an earlier '('. For "FOR I=1 TO 5"
					// the space is at 1-based position 4, so strncpy copies 3 characters, "FOR";
					// for "LOOP", with neither, the whole line is the keyword.
					position = BuilderUtils.InStr(0, line, " ");
					int parenPos = BuilderUtils.InStr(0, line, "(");
					if (parenPos != -1 && parenPos < position)
					{
						position = parenPos;
					}
					if (position == -1)
					{
						position = BuilderUtils.InStr(0, line, "(");
						if (position == -1)
						{
							keyword = line;
						}
						else
						{
							BuilderUtils.strncpy(ref keyword, line, position - 1);
						}
					}
					else
					{
						BuilderUtils.strncpy(ref keyword, line, position - 1);
					}
					keyword = keyword.ToUpper(CultureInfo.InvariantCulture);
					// position is 1-based, so the text after the separator starts at index
					// position. When no space or paren is found, position is -1 and the whole
					// line is passed.
					this.ContrLabel(keyword, line.Substring(Math.Max(position, 0)), line);
					// A FUNCTION line is checked by ContrFunzNew and never written: -1 raises
					// error 29, -2 error 30, and any other result moves on to the next line.
					if (keyword == "FUNCTION")
					{
						int result = this.ContrFunzNew(line, position);
						if (result == -1)
						{
							this.ErrorRaise(SyntaxError[29], this.NlineaReal, "", 29);
							hasError = true;
							break;
						}
						if (result == -2)
						{
							this.ErrorRaise(SyntaxError[30], this.NlineaReal, "", 30);
							hasError = true;
							break;
						}
						continue;
					}
					// PrendiExpFor returning 0 ends the pass with hasError set and no ErrorRaise
					// here. Otherwise a ListFor entry is made and its index pushed on StackFor;
					// PuntFor only grows, so every FOR in the file has its own n for $INIT_FORn
					// and $END_FORn.
					if (keyword == "FOR")
					{
						if (this.PrendiExpFor(line, this.Nlinea) == 0)
						{
							hasError = true;
							break;
						}
						this.ListFor[this.PuntFor].Nnext = -1;
						this.ListFor[this.PuntFor].Nlinea = this.Nlinea;
						this.ListFor[this.PuntFor].LineGen = line;
						this.StackFor[this.PuntStackFor] = this.PuntFor;
						this.PuntStackFor++;
						this.PuntFor++;
						isFor = 1;
					}
					else
					{
						// The scan directives are dropped unless IsPlcFile is set. #TOTAL_SCAN
						// stores the section count and becomes a line that increments
						// _TASK_SCAN_TIME, written in the directive's own slot Nlinea - 1 as
						// ordinary code lines are.
						if (keyword == "#TOTAL_SCAN")
						{
							if (!this.IsPlcFile)
							{
								continue;
							}
							argument = line.Substring(position).Trim();
							this.TotalScanTime = ValueConverter.Val(argument);
							BuilderUtils.sprintf(ref outLine, "INC _TASK_SCAN_TIME");
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							continue;
						}
						// Each #SCAN_TIME opens section k, counting from 1, as a block guarded by
						// IF _TASK_SCAN_TIME = k.
						if (keyword == "#SCAN_TIME")
						{
							if (!this.IsPlcFile)
							{
								continue;
							}
							scanCount++;
							BuilderUtils.sprintf(ref outLine, "#SCAN_TIME {0}", scanCount);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							BuilderUtils.sprintf(ref outLine, "IF _TASK_SCAN_TIME = {0}", scanCount);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							continue;
						}
						// #END_SCAN closes section k; when k equals the #TOTAL_SCAN value the
						// counter is reset inside that last section. With #TOTAL_SCAN 3 the
						// counter runs 1, 2, 3, is set to 0 in section 3, and the next INC brings
						// it back to 1.
						if (keyword == "#END_SCAN")
						{
							if (!this.IsPlcFile)
							{
								continue;
							}
							if (scanCount == this.TotalScanTime)
							{
								BuilderUtils.sprintf(ref outLine, "_TASK_SCAN_TIME=0");
								this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							}
							BuilderUtils.sprintf(ref outLine, "ENDIF");
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							BuilderUtils.sprintf(ref outLine, "#END_SCAN {0}", scanCount);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
							continue;
						}
						// WHILE stores its condition as the text after the keyword, trimmed:
						// "WHILE X<5" gives Nespr "X<5". Nloop starts at -1 and the entry's index
						// is pushed on StackWhile.
						if (keyword == "WHILE")
						{
							this.ListWhile[this.PuntWhile].Nloop = -1;
							this.ListWhile[this.PuntWhile].Nlinea = this.Nlinea;
							this.ListWhile[this.PuntWhile].NlineaReal = this.NlineaReal;
							this.ListWhile[this.PuntWhile].Nespr = line.Substring(position - 1).Trim();
							this.StackWhile[this.PuntStackWhile] = this.PuntWhile;
							this.PuntStackWhile++;
							this.PuntWhile++;
							isWhile = 1;
						}
						else if (keyword == "SELECT")
						{
							// VeryStackSelect holds 1-based SELECT numbers per level: the third
							// SELECT in the file gets 3, and its case counter is PuntStCase[2].
							// StackSelet at this level counts the CASE lines that have written an
							// IF.
							this.VeryStackSelect[selectDepth] = this.PuntSelet + 1;
							caseElse[selectDepth] = 0;
							this.StackSelet[selectDepth++] = 0;
							this.PuntStCase[this.VeryStackSelect[selectDepth - 1] - 1] = 0;
							this.PuntSelet++;
							isSelect = 1;
						}
						else if (keyword == "CASE")
						{
							// The upper-cased argument drives the ELSE, TO and comma tests and
							// supplies range and list values; a single value is taken from the
							// line in its original case instead.
							argument = line.Substring(position - 1).ToUpper(CultureInfo.InvariantCulture).Trim();
							isCase = 1;
						}
						else if (keyword == "ENDSELECT")
						{
							isEndSelect = 1;
						}
						else if (keyword == "NEXT")
						{
							isNext = 1;
						}
						else if (keyword == "EXITFOR")
						{
							isExitFor = 1;
						}
						else if (keyword == "LOOP")
						{
							isLoop = 1;
						}
						else if (keyword == "EXITWHILE")
						{
							isExitWhile = 1;
						}
					}
					// The FOR line itself is not written; it becomes StrFor1, LABEL $INIT_FORn, an
					// IF that jumps to $END_FORn when StrFor2 is false, and ENDIF. TotalLabel gets
					// the name without the six-character "LABEL " prefix, such as "$INIT_FOR0".
					if (isFor != 0)
					{
						this.ListFor[this.StackFor[this.PuntStackFor - 1]].Nnext = this.Nlinea;
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, this.StrFor1);
						BuilderUtils.sprintf(ref buffer, "LABEL $INIT_FOR{0}", this.StackFor[this.PuntStackFor - 1]);
						this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "IF !({0})", this.StrFor2);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "GOTO $END_FOR{0}", this.StackFor[this.PuntStackFor - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, "ENDIF");
						continue;
					}
					else if (isNext != 0)
					{
						// NEXT closes the innermost FOR with its Nstep line, a jump back to
						// $INIT_FORn and LABEL $END_FORn, then pops StackFor; with no open FOR it
						// is error 14.
						if (this.PuntStackFor == 0)
						{
							this.ErrorRaise(SyntaxError[14], this.NlineaReal, "", 14);
							hasError = true;
							break;
						}
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, this.ListFor[this.StackFor[this.PuntStackFor - 1]].Nstep);
						BuilderUtils.sprintf(ref buffer, "GOTO $INIT_FOR{0}", this.StackFor[this.PuntStackFor - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "LABEL $END_FOR{0}", this.StackFor[this.PuntStackFor - 1]);
						this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						this.PuntStackFor--;
						continue;
					}
					else if (isExitFor != 0)
					{
						// EXITFOR jumps to the end label of the innermost FOR without popping it;
						// with no open FOR it is error 15.
						if (this.PuntStackFor == 0)
						{
							this.ErrorRaise(SyntaxError[15], this.NlineaReal, "", 15);
							hasError = true;
							break;
						}
						BuilderUtils.sprintf(ref buffer, "GOTO $END_FOR{0}", this.StackFor[this.PuntStackFor - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						continue;
					}
					else if (isWhile != 0)
					{
						// WHILE becomes LABEL $INIT_WHILEn followed by an IF that jumps to
						// $END_WHILEn when the stored condition is false, with n the index on top
						// of StackWhile.
						BuilderUtils.sprintf(ref buffer, "LABEL $INIT_WHILE{0}", this.StackWhile[this.PuntStackWhile - 1]);
						this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "IF !({0})", this.ListWhile[this.PuntWhile - 1].Nespr);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "GOTO $END_WHILE{0}", this.StackWhile[this.PuntStackWhile - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, "ENDIF");
						continue;
					}
					else if (isLoop != 0)
					{
						// LOOP closes the innermost WHILE: a jump back to its start label, its end
						// label, NlineaEnd one past the LOOP line, then a pop. With no open WHILE
						// it raises error 16.
						if (this.PuntStackWhile == 0)
						{
							this.ErrorRaise(SyntaxError[16], this.Nlinea, "", 16);
							hasError = true;
							break;
						}
						BuilderUtils.sprintf(ref buffer, "GOTO $INIT_WHILE{0}", this.StackWhile[this.PuntStackWhile - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						BuilderUtils.sprintf(ref buffer, "LABEL $END_WHILE{0}", this.StackWhile[this.PuntStackWhile - 1]);
						this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						this.ListWhile[this.StackWhile[this.PuntStackWhile - 1]].NlineaEnd = this.NlineaReal + 1;
						this.PuntStackWhile--;
						continue;
					}
					else if (isExitWhile != 0)
					{
						// EXITWHILE jumps out of the innermost WHILE and leaves it open; with none
						// open it is error 17.
						if (this.PuntStackWhile == 0)
						{
							this.ErrorRaise(SyntaxError[17], this.NlineaReal, "", 17);
							hasError = true;
							break;
						}
						BuilderUtils.sprintf(ref buffer, "GOTO $END_WHILE{0}", this.StackWhile[this.PuntStackWhile - 1]);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						continue;
					}
					else if (isSelect != 0)
					{
						// selectDepth was already raised by the SELECT branch, so five nested
						// levels pass and a sixth raises error 18. The expression after SELECT is
						// saved for this level: "SELECT MODE" stores "MODE".
						if (selectDepth > 5)
						{
							this.ErrorRaise(SyntaxError[18], this.NlineaReal, "", 18);
							hasError = true;
							break;
						}
						BuilderUtils.sprintf(ref buffer, line.Substring(position - 1));
						buffer = buffer.Trim();
						BuilderUtils.sprintf(ref this.EsprSelect[selectDepth - 1], buffer);
						continue;
					}
					else if (isCase != 0)
					{
						// CASE outside any SELECT is error 19. From the second IF-writing CASE on,
						// the previous case's IF is first closed by a jump to $END_SELETn and
						// ENDIF, so at most one case body runs.
						if (selectDepth == 0)
						{
							this.ErrorRaise(SyntaxError[19], this.NlineaReal, "", 19);
							hasError = true;
							break;
						}
						if (this.StackSelet[selectDepth - 1] > 0)
						{
							BuilderUtils.sprintf(ref buffer, "GOTO $END_SELET{0}", this.VeryStackSelect[selectDepth - 1]);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, "ENDIF");
						}
						// CASE ELSE writes no IF. Its body runs whenever no earlier case jumped
						// out, and caseElse of this depth then stops ENDSELECT from adding an
						// extra ENDIF; a nested SELECT keeps its own flag.
						if (argument == "ELSE")
						{
							caseElse[selectDepth - 1] = 1;
							continue;
						}
						caseElse[selectDepth - 1] = 0;
						// No " TO " and no comma gives IF expr=(value); " TO " gives a range test;
						// commas give an OR of equalities, and when both appear the comma form
						// wins because it is built last. For SELECT X and CASE 1 TO 10, toPos is
						// 2, strncpy takes "1", Substring(4) trims to "10", giving IF (X>=1) &&
						// (X<=10).
						int toPos = BuilderUtils.InStr(0, argument, " TO ");
						int commaPos = BuilderUtils.InStr(0, argument, ",");
						if (toPos == -1 && commaPos == -1)
						{
							BuilderUtils.sprintf(ref buffer, line.Substring(position - 1));
							buffer = buffer.Trim();
							BuilderUtils.sprintf(ref condition, "IF {0}=({1})", this.EsprSelect[selectDepth - 1], buffer);
						}
						if (toPos != -1)
						{
							BuilderUtils.strncpy(ref rangeFrom, argument, toPos - 1);
							rangeFrom = rangeFrom.Trim();
							rangeTo = argument.Substring(toPos + 2).Trim();
							BuilderUtils.sprintf(ref condition, "IF ({0}>={1}) && ({2}<={3})", this.EsprSelect[selectDepth - 1], rangeFrom, this.EsprSelect[selectDepth - 1], rangeTo);
						}
						// PrendiVirgole fills StruVirg with PuntStruVirg values; with SELECT X,
						// CASE 1,2 gives IF (X=1) || (X=2). commaPos is reused as the loop index.
						if (commaPos != -1)
						{
							this.PrendiVirgole(argument);
							condition = string.Empty;
							BuilderUtils.SetChar(ref condition, 0, 'I');
							BuilderUtils.SetChar(ref condition, 1, 'F');
							commaPos = 0;
							for (; commaPos < this.PuntStruVirg; commaPos++)
							{
								BuilderUtils.sprintf(ref buffer, " ({0}={1})", this.EsprSelect[selectDepth - 1], this.StruVirg[commaPos].Param);
								condition += buffer;
								if (commaPos < this.PuntStruVirg - 1)
								{
									condition += " ||";
								}
							}
						}
						// Counting the written test in StackSelet makes the next CASE at this
						// level close it before opening its own.
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, condition);
						this.StackSelet[selectDepth - 1]++;
						continue;
					}
					else if (isEndSelect != 0)
					{
						// ENDSELECT outside any SELECT is error 20. The last case's IF gets its
						// ENDIF unless that case was CASE ELSE, which opened none; then LABEL
						// $END_SELETn is placed where earlier cases jump, and the level is popped.
						if (selectDepth == 0)
						{
							this.ErrorRaise(SyntaxError[20], this.NlineaReal, "", 20);
							hasError = true;
							break;
						}
						// When this SELECT has case entries, the last one ends at the ENDSELECT
						// line.
						if (this.PuntStCase[this.VeryStackSelect[selectDepth - 1] - 1] > 0)
						{
							this.ListCase[this.VeryStackSelect[selectDepth - 1] - 1, this.PuntStCase[this.VeryStackSelect[selectDepth - 1] - 1] - 1].NlineaEnd = this.NlineaReal;
						}
						if (caseElse[selectDepth - 1] == 0)
						{
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, "ENDIF");
						}
						BuilderUtils.sprintf(ref buffer, "LABEL $END_SELET{0}", this.VeryStackSelect[selectDepth - 1]);
						this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						selectDepth--;
						continue;
					}
				}
			}
			// Header lines go straight to Stream2; code lines go through InsertFile at their own
			// slot Nlinea - 1, and its return becomes the new Nlinea.
			if (inCode == 0)
			{
				BuilderUtils.fprintf(this.Stream2, "{0}\n", outLine);
			}
			else
			{
				this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
			}
			// BEGIN CODE is itself written as a header line; code handling starts with the next
			// line.
			if (line == "BEGIN CODE")
			{
				inCode = 1;
			}
		}
		// A SELECT or FOR still open after pass one raises error 38 or 43, and that path falls
		// through to the error cleanup at the end.
		if (!hasError)
		{
			if (selectDepth != 0)
			{
				this.ErrorRaise(SyntaxError[38], this.NlineaReal, "", 38);
			}
			else if (this.PuntStackFor != 0)
			{
				this.ErrorRaise(SyntaxError[43], this.NlineaReal, "", 43);
			}
			else
			{
				// Pass two rereads tempFile1 into tempFile2, with PuntFunz and both line counters
				// restarted.
				this.Stream1.Close();
				this.Stream1 = null;
				this.Stream2.Flush();
				this.Stream2.Close();
				this.Stream1 = new StreamReader(tempFile1);
				this.Stream2 = new StreamWriter(tempFile2);
				inCode = 0;
				this.PuntFunz = 0;
				this.Nlinea = 0;
				this.NlineaReal = 0;
				while (true)
				{
					line = this.Stream1.ReadLine();
					if (line == null)
					{
						break;
					}
					EliminaTab(line, ref line);
					outLine = line;
					if (line == "END CODE")
					{
						BuilderUtils.fprintf(this.Stream2, "{0}\n", line);
						break;
					}
					if (inCode != 0)
					{
						this.Nlinea++;
						// PrendiNlinea updates NlineaReal and line from the stored text, so real
						// line numbers in this pass come from what pass one wrote rather than from
						// counting.
						this.PrendiNlinea(line, ref this.NlineaReal, ref line);
						outLine = line;
						EliminaCommento(line, ref line);
						if (!(line == ""))
						{
							// ContrSeFunz may rewrite line; each negative result maps to its own
							// error: -1 to 12, -2 to 27, -3 to 32, -4 to 39, -5 to 42, -6 to 45.
							position = this.ContrSeFunz(ref line, 1);
							if (position == -6)
							{
								this.ErrorRaise(SyntaxError[45], this.NlineaReal, line, 45);
								hasError = true;
								break;
							}
							if (position == -5)
							{
								this.ErrorRaise(SyntaxError[42], this.NlineaReal, line, 42);
								hasError = true;
								break;
							}
							if (position == -4)
							{
								this.ErrorRaise(SyntaxError[39], this.NlineaReal, line, 39);
								hasError = true;
								break;
							}
							if (position == -1)
							{
								this.ErrorRaise(SyntaxError[12], this.NlineaReal, line, 12);
								hasError = true;
								break;
							}
							if (position == -2)
							{
								this.ErrorRaise(SyntaxError[27], this.NlineaReal, line, 27);
								hasError = true;
								break;
							}
							if (position == -3)
							{
								this.ErrorRaise(SyntaxError[32], this.NlineaReal, line, 32);
								hasError = true;
								break;
							}
							// A result of 0 writes outLine as read, comment included; a positive
							// one writes the rewritten line, and a line that StrNcmp matches with
							// ?FUNC_ is dropped without leaving a blank line.
							if (position != 0)
							{
								if (BuilderUtils.StrNcmp(line, "?FUNC_", 0))
								{
									line = "";
								}
								outLine = line;
								if (outLine == "")
								{
									continue;
								}
							}
						}
					}
					if (inCode == 0)
					{
						BuilderUtils.fprintf(this.Stream2, "{0}\n", outLine);
					}
					else
					{
						this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
					}
					if (line == "BEGIN CODE")
					{
						inCode = 1;
					}
				}
				if (!hasError)
				{
					this.Stream1.Close();
					this.Stream1 = null;
					this.Stream2.Flush();
					this.Stream2.Close();
					// Pass three reads tempFile2 back into tempFile1, so the IF and ENDIF lines
					// made for FOR, WHILE and SELECT are paired and labelled like those in the
					// source.
					this.Stream1 = new StreamReader(tempFile2);
					this.Stream2 = new StreamWriter(tempFile1);
					inCode = 0;
					this.PuntStack = 0;
					this.PuntIf = 0;
					this.Nlinea = 0;
					isElse = 0;
					isEndIf = 0;
					sbyte pendingIf = 0;
					while (true)
					{
						if (this.PuntLabel == 5999)
						{
							this.ErrorRaise(SyntaxError[48], -1, "", 48);
							hasError = true;
							break;
						}
						line = this.Stream1.ReadLine();
						if (line == null)
						{
							break;
						}
						outLine = line;
						if (line == "END CODE")
						{
							BuilderUtils.fprintf(this.Stream2, "{0}\n", line);
							break;
						}
						if (inCode != 0)
						{
							isElse = 0;
							isEndIf = 0;
							this.Nlinea++;
							this.PrendiNlinea(line, ref this.NlineaReal, ref line);
							outLine = line;
							EliminaCommento(line, ref line);
							if (!(line == ""))
							{
								position = BuilderUtils.InStr(0, line, " ");
								int parenPos = BuilderUtils.InStr(0, line, "(");
								if (parenPos != -1 && parenPos < position)
								{
									position = parenPos;
								}
								if (position == -1)
								{
									position = BuilderUtils.InStr(0, line, "(");
									if (position == -1)
									{
										keyword = line;
									}
									else
									{
										BuilderUtils.strncpy(ref keyword, line, position - 1);
									}
								}
								else
								{
									BuilderUtils.strncpy(ref keyword, line, position - 1);
								}
								keyword = keyword.ToUpper(CultureInfo.InvariantCulture);
								// Each IF gets a ListIf entry with Nelse and Nendif at -1 until
								// its ELSE or ENDIF is seen; its index, pushed on StackIf, is the
								// n of $_ELSEn and $END_IFn.
								if (keyword == "IF")
								{
									if (pendingIf != 0 && this.ListIf[this.PuntIf - 1].NlineaReal != this.NlineaReal)
									{
										this.ListIf[this.PuntIf - 1].NextLine = this.NlineaReal;
										pendingIf--;
									}
									this.ListIf[this.PuntIf].Nelse = -1;
									this.ListIf[this.PuntIf].Nendif = -1;
									this.ListIf[this.PuntIf].Nlinea = this.Nlinea;
									this.ListIf[this.PuntIf].NlineaReal = this.NlineaReal;
									this.StackIf[this.PuntStack] = this.PuntIf;
									this.PuntStack++;
									this.PuntIf++;
									pendingIf++;
								}
								else if (pendingIf != 0 && this.ListIf[this.PuntIf - 1].NlineaReal != this.NlineaReal)
								{
									this.ListIf[this.PuntIf - 1].NextLine = this.NlineaReal;
									pendingIf--;
								}
								if (keyword == "ELSE")
								{
									isElse = 1;
								}
								if (keyword == "ENDIF")
								{
									isEndIf = 1;
								}
							}
						}
						if (inCode == 0)
						{
							BuilderUtils.fprintf(this.Stream2, "{0}\n", outLine);
						}
						else
						{
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea - 1, outLine);
						}
						if (line == "BEGIN CODE")
						{
							inCode = 1;
						}
						// ELSE and ENDIF labels are inserted after the keyword line has been
						// written, so they follow it in the output; both attach to the IF on top
						// of StackIf. Without an open IF they raise errors 21 and 22.
						if (isElse != 0)
						{
							if (this.PuntStack == 0)
							{
								this.ErrorRaise(SyntaxError[21], this.NlineaReal, "", 21);
								hasError = true;
								break;
							}
							this.ListIf[this.StackIf[this.PuntStack - 1]].NlineaRElse = this.NlineaReal;
							this.ListIf[this.StackIf[this.PuntStack - 1]].Nelse = this.Nlinea;
							BuilderUtils.sprintf(ref buffer, "LABEL $_ELSE{0}", this.StackIf[this.PuntStack - 1]);
							this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
						}
						// Only ENDIF pops StackIf, after recording its line in Nendif and
						// NlineaREndIf.
						if (isEndIf != 0)
						{
							if (this.PuntStack == 0)
							{
								this.ErrorRaise(SyntaxError[22], this.NlineaReal, "", 22);
								hasError = true;
								break;
							}
							this.ListIf[this.StackIf[this.PuntStack - 1]].NlineaREndIf = this.NlineaReal;
							this.ListIf[this.StackIf[this.PuntStack - 1]].Nendif = this.Nlinea;
							BuilderUtils.sprintf(ref buffer, "LABEL $END_IF{0}", this.StackIf[this.PuntStack - 1]);
							this.TotalLabel[this.PuntLabel++] = buffer.Substring(6);
							this.Nlinea = this.InsertFile(this.NlineaReal, this.Nlinea, buffer);
							this.PuntStack--;
						}
					}
					// An IF still open at the end is error 23 and falls to the cleanup below. On
					// success Stream1 is reopened on tempFile1 for the caller and Stream2 stays
					// closed.
					if (!hasError)
					{
						if (this.PuntStack > 0)
						{
							this.ErrorRaise(SyntaxError[23], this.NlineaReal, "", 23);
						}
						else
						{
							this.Stream1.Close();
							this.Stream1 = null;
							this.Stream2.Flush();
							this.Stream2.Close();
							this.Stream1 = new StreamReader(tempFile1);
							return;
						}
					}
				}
			}
		}
		// Every failure from any pass ends here: AddError runs, ErrorPresetVF becomes 1, and both
		// streams are closed, leaving Stream1 null.
		this.AddError();
		this.ErrorPresetVF = 1;
		this.Stream1.Close();
		this.Stream1 = null;
		this.Stream2.Flush();
		this.Stream2.Close();
	}
}
