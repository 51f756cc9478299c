/*
 * Runs VTB source through the COMPILE and LINK tasks of PxBuild and checks the module pagina1.obj,
 * the image and the reported errors. Build writes a complete project folder around a code snippet
 * placed after LABEL $TASK, then returns the builder together with its success flag and folder.
 * Compiled adds the success checks and returns the module's instruction lines, normalised for
 * comparison. Most tests assert on those lines for both ColdFire and ARM. The error tests call
 * Build directly, or edit its files and run Generate again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvvaTo;
using Xunit;

namespace VTB2.Tests.Builder
{
    public class VtbCompileTests
    {
        /// <summary>
        /// Writes a project with one module pagina1.pre (fixed declarations, the given code after
        /// LABEL $TASK) and the folder files COMPILE and LINK read, then runs both through
        /// PxBuild.Generate; dir receives the project folder.
        /// </summary>
        private static PxBuild Build(string cpu, string code, out bool ok, out string dir)
        {
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string mem = "DATA 0x00020000 0x00030000\nVCB 0x00030000\nSYSTEM 0x00040000\nSTATIC 0x00050000\n";
            File.WriteAllText(Path.Combine(dir, "mem.cfg"), "CODE 0x00010000\n" + mem);
            File.WriteAllText(Path.Combine(dir, "target.mem"), "MEMORY\nCODE\t0x00010000 0x00100000\n" + mem);
            File.WriteAllText(Path.Combine(dir, "cfgdbg.ini"), "#TIPOH NG35_$32BIT\n");
            // ifscall35.inf lists ABSL with 131200, the number that a call to ABSL compiles to
            // (CALL #131200); tests append further entries in the same form.
            File.WriteAllText(Path.Combine(dir, "ifscall35.inf"), "ABSL,131200,5,1,5\n");
            File.WriteAllText(Path.Combine(dir, "list.cmd"), "LIST v.4\npagina1 ABS\n");
            string pre = "";
            // Every declaration section is written in this fixed order as BEGIN name … END name.
            // Only VAR GEN, STRUCT, VAR BIT and VAR STATIC_NEW get contents; the others stay
            // empty.
            foreach (string s in new[] { "DEFINE", "VAR OBJ", "STRUCT", "VAR SDO", "VAR GEN", "VAR VSD", "VAR VCB", "VAR STATIC_NEW", "VAR BIT", "VAR SYSTEM", "VAR STATIC" })
            {
                // IN1 and OUT1 are declared as bits 0 and 1 of L, which is why the PLC and SETBIT
                // lines address a LONG with bit 0 or 1.
                pre += "BEGIN " + s + "\n" + (s == "VAR GEN" ? "C AS CHAR\nUC AS UCHAR\nI AS INT\nUI AS UINT\nL AS LONG\nUL AS ULONG\n" +
                    "F AS FLOAT\nA AS LONG\nB AS LONG\nD AS LONG\nN AS LONG\nV(10) AS INT\nP AS *LONG\nCO AS COORD\nPV AS PT\nQ AS *COORD\n" :
                    s == "STRUCT" ? "TYPE COORD\nX AS LONG\nY AS INT\nENDTYPE\nTYPE PT\nV AS LONG\nENDTYPE\n" : s == "VAR BIT" ? "IN1 AS L.0\nOUT1 AS L.1\n" :
                    s == "VAR STATIC_NEW" ? "S AS LONG\n" : "") + "END " + s + "\n";
            }
            File.WriteAllText(Path.Combine(dir, "pagina1.pre"), pre + "BEGIN CODE\nLABEL $INIT\nRETURN\nLABEL $TASK\n" + code + "\nEND CODE\n");
            PxBuildFileManager cfg = new PxBuildFileManager {
                CPUType = cpu, CodeType = "VTB", ApplicationPath = dir, SystemPath = dir, TargetPath = dir, TargetMemFile = "target.mem",
                ProjectName = "prj", ContaPag = 1, CANOpenProtocollName = "NESSUNO", EthercatProtocollName = "NESSUNO" };
            // COMPILE is queued before LINK, so the linker reads the module that COMPILE has just
            // written.
            cfg.Tasks.Add(PxBuild.CMD_COMPILE);
            cfg.Tasks.Add(PxBuild.CMD_LINK);
            cfg.Save(Path.Combine(dir, "build.xml"));
            PxBuild build = new PxBuild();
            // Generate's result is handed back through ok instead of being asserted here, so the
            // error tests can expect false.
            ok = build.Generate(Path.Combine(dir, "build.xml"));
            return build;
        }

        /// <summary>
        /// Builds the code for the linker and checks that the module compiled and linked into
        /// prj.bin with no error (the ARM linker lists its errors in pagina1.err); returns the
        /// module's lines without debug records and with variable addresses blanked.
        /// </summary>
        private static string[] Compiled(string cpu, string code)
        {
            PxBuild build = Build(cpu, code, out bool ok, out string dir);
            // On failure, the message lists every compiler and linker error together with its
            // code.
            Assert.True(ok, string.Join("\n", build.CompilerErrors.Concat(build.LinkerErrors).Select(e => e.Error + " " + e.Code)));
            Assert.True(File.Exists(Path.Combine(dir, "prj.bin")));
            string err = Path.Combine(dir, "pagina1.err");
            // A missing pagina1.err counts the same as an empty one.
            Assert.Equal("", File.Exists(err) ? File.ReadAllText(err).Trim() : "");
            // _$STB records are dropped and addresses stripped, so PUSH @ 96,1,LONG becomes PUSH
            // @,1,LONG; assertions then do not depend on where variables are placed.
            return File.ReadAllLines(Path.Combine(dir, "pagina1.obj")).Where(l => !l.StartsWith("_$STB"))
                .Select(l => Regex.Replace(l, @"@ ?\d+", "@")).ToArray();
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void ExpressionsOnEachTypeCompileWithOperatorPrecedence(string cpu)
        {
            string obj = string.Join("\n", Compiled(cpu, "C = 1\nUC = 2\nI = -3\nUI = 4\nL = 100000\nF = 1.5 * F\nS = 7\nP = 0\nV(2) = I\nIN1 = 1\n" +
                "OUT1 = IN1\nA = B + D * N\nA = (B + D) * N - B / 2\nA = B ^ D & L | N\nA = ~B + (B << 2) + (L >> 1)\n" +
                "N = (B = D) || (B <> D) && !(B < D)\nN = (B <= D) + (B > D) + (B >= D)\nRETURN"));
            // p is one normalised PUSH of a LONG variable. For A = B + D * N, the code must push
            // B, D and N and apply * before +.
            string p = "PUSH @,1,LONG\n";
            Assert.Contains("PROPL\n" + p + p + p + "*\n+\nASSIGN @,1,LONG", obj);
            // For (B + D) * N - B / 2, the sum comes first, then the *, then B / 2, and the
            // subtraction comes last.
            Assert.Contains("PROPL\n" + p + p + "+\n" + p + "*\n" + p + "PUSH #2,1,LONG\n/\n-\n", obj);
            Assert.Contains(p + p + "^\n" + p + "&\n" + p + "|\n", obj);
            Assert.Contains("<\n!\n&&\n||\n", obj);
            // F = 1.5 * F uses the float prelude PROPF and FLOAT operands in place of PROPL and
            // LONG.
            Assert.Contains("PROPF\nPUSH #1.5,1,FLOAT\nPUSH @,1,FLOAT\n*\nASSIGN @,1,FLOAT", obj);
            // IN1 = 1 sets bit 0 of L through SETBIT rather than through an ASSIGN.
            Assert.Contains("SETBIT @,0,1,LONG", obj);
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void IfWhileForSelectAndGosubCompileIntoJumpsAndLabels(string cpu)
        {
            string[] obj = Compiled(cpu, "IF A > B\nA = A - 1\nELSE\nA = A + 1\nENDIF\nWHILE N < 10\nINC N\nLOOP\n" +
                "FOR N = 1 TO N <= B\nD = D + N\nNEXT\nSELECT A\nCASE 1\nB = 1\nCASE 2,3\nB = 2\nCASE 4 TO 6\nB = 3\nCASE ELSE\nB = 0\nENDSELECT\n" +
                "GOSUB SUB1\nGOSUB TUB1\nRETURN\nLABEL SUB1\nDEC D\nRETURN\nLABEL TUB1\nRETURN");
            // Labels are matched as whole lines, including the numeric suffix each construct gets;
            // the SELECT is expected to end at $END_SELET1.
            foreach (string line in new[] { "JMLE $_ELSE0", "JMP $END_IF0", "LABEL $_ELSE0", "LABEL $END_IF0", "LABEL $INIT_WHILE0",
                "JMP $INIT_WHILE0", "LABEL $END_WHILE0", "LABEL $INIT_FOR0", "JMP $INIT_FOR0", "LABEL $END_FOR0",
                "JMP $END_SELET1", "LABEL $END_SELET1", "CALL SUB1", "LABEL SUB1", "DEC @,1,LONG", "LABEL TUB1" })
            {
                Assert.Contains(line, obj);
            }
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void FunctionsWithParametersAndMathFunctionsCompileIntoCalls(string cpu)
        {
            string[] obj = Compiled(cpu, "A = SUM(B, D)\nA = ABSL(B)\nF = SIN(F) + SQR(F)\nRETURN\n" +
                "FUNCTION SUM(X AS LONG, Y AS LONG) AS LONG\nSUM = X + Y\nENDFUNCTION");
            // ABSL compiles to a call to the number listed for it in ifscall35.inf. SUM, declared
            // in the module, is called by name with its parameter and return types.
            foreach (string line in new[] { "CALL SUM,LONG,LONG,LONG,", "CALL #131200,LONG,LONG,", "SIN", "SQR", "LABEL  SUM ",
                "PUSH @,9,LONG", "RETURN_FUNCTION LONG " })
            {
                Assert.Contains(line, obj);
            }
            // A module that declares a function is also expected to carry a _$STACK_SIZE line.
            Assert.Contains(obj, l => l.StartsWith("_$STACK_SIZE "));
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void PlcContactInstructionsCompileOnBitVariables(string cpu)
        {
            string[] obj = Compiled(cpu, "PLC_LD IN1\nPLC_OR OUT1\nPLC_ANDN IN1\nPLC_OUT OUT1\nPLC_LDN IN1\nPLC_ORN OUT1\nPLC_AND IN1\n" +
                "PLC_OUTN OUT1\nPLC_PUSH\nPLC_LD IN1\nPLC_ANDS\nPLC_PUSH\nPLC_LD OUT1\nPLC_ORS\nPLC_SET OUT1\nPLC_RES OUT1\nRETURN");
            // The normalised lines keep each bit index: IN1 is bit 0 and OUT1 is bit 1, both of
            // the LONG L.
            foreach (string line in new[] { "PLC_LD @,0,1,LONG", "PLC_OR @,1,1,LONG", "PLC_ANDN @,0,1,LONG", "PLC_OUTN @,1,1,LONG",
                "PLC_PUSH", "PLC_ANDS", "PLC_ORS", "PLC_SET @,1,1,LONG", "PLC_RES @,1,1,LONG" })
            {
                Assert.Contains(line, obj);
            }
        }

        /// <summary>
        /// The expected constants fit a COORD of 8 bytes and a PT of 4: Q(1)-&gt;Y pushes 12 = 1 ×
        /// 8 + 4 for Y after X, and SIZEOF(COORD) * 10 + SIZEOF(PT) is folded to 84 = 8 × 10 + 4.
        /// </summary>
        [Theory]
        [InlineData("A = Q(1)->Y + 1", "PUSH #12,1,LONG")]
        [InlineData("A = SIZEOF(COORD) * 10 + SIZEOF(PT)", "PUSH #84,1,LONG")]
        [InlineData("POP A", "ASSIGN @,1,LONG")]
        [InlineData("SELECT A\nCASE 1\nSELECT B\nCASE ELSE\nD = 2\nENDSELECT\nENDSELECT", "LABEL $END_SELET1")]
        public void StructurePointersSizeofPopAndNestedSelectsCompile(string code, string line)
        {
            Assert.Contains(line, Compiled("COLDFIRE", code + "\nRETURN"));
        }

        [Fact]
        public void CodePastTheCodeAreaFailsTheMemoryCheck()
        {
            // A first build with the normal CODE range must succeed, so the later failure comes
            // from the narrowed range alone.
            Build("COLDFIRE", "RETURN", out bool ok, out string dir);
            Assert.True(ok);
            string mem = Path.Combine(dir, "target.mem");
            // The CODE end moves from 0x00100000 to 0x00010010, which leaves 0x10 bytes past the
            // CODE start at 0x00010000.
            File.WriteAllText(mem, File.ReadAllText(mem).Replace("0x00100000", "0x00010010"));
            PxBuild build = new PxBuild();
            string report = "";
            // The memory report arrives through BuildStarting, so its text is collected there and
            // then searched for "(Exceeded)".
            build.BuildStarting += (s, e) => report += e.Message;
            Assert.False(build.Generate(Path.Combine(dir, "build.xml")));
            Assert.Contains("(Exceeded)", report);
            Assert.Equal("CODE MEMORY ERROR", Assert.Single(build.MemoryErrors).Error);
        }

        [Theory]
        [InlineData("A = B\nA B", 25, "Missing assignment operator: A", "", 5)]
        [InlineData("A = B\nA = ZZ + 1", 4, "Variable not declared: ", "ZZ", 5)]
        [InlineData("' no #ERROR\nA B", 25, "Missing assignment operator: A", "", 5)]
        [InlineData("#IF 0\n#ERROR off\n#ENDIF\nA B", 25, "Missing assignment operator: A", "", 7)]
        public void SourceErrorsStopTheBuildWithTheirMessageAndLine(string code, int number, string message, string info, int line)
        {
            PxBuild build = Build("COLDFIRE", code + "\nRETURN", out bool ok, out _);
            Assert.False(ok);
            // Each row expects exactly one compiler error, with its number, message, extra info
            // and line.
            PxBuildError error = Assert.Single(build.CompilerErrors);
            Assert.Equal(number, error.ErroNumber);
            Assert.Equal(message, error.Error);
            Assert.Equal(info, error.AddInfo);
            // Lines count from the one after BEGIN CODE: LABEL $INIT, RETURN, LABEL $TASK, then the code.
            Assert.Equal(line, error.Nline);
        }

        [Fact]
        public void AStringPropertySetToATooLongLiteralIsReported()
        {
            // This first build only creates the folder; its result is ignored, and the files are
            // edited before a second Generate.
            Build("COLDFIRE", "RETURN", out _, out string dir);
            string pre = Path.Combine(dir, "pagina1.pre");
            // TXT is declared in VAR OBJ with SETTXT and PROPERTYLETSTRING, then assigned a
            // 120-character literal as the task's first line.
            File.WriteAllText(pre, File.ReadAllText(pre).Replace("BEGIN VAR OBJ\n", "BEGIN VAR OBJ\nTXT SETTXT PROPERTYLETSTRING\n")
                .Replace("LABEL $TASK\n", "LABEL $TASK\nTXT = \"" + new string('X', 120) + "\"\n"));
            // A STRCPY entry is added beside ABSL; the expected error names the property TXT in
            // AddInfo.
            File.AppendAllText(Path.Combine(dir, "ifscall35.inf"), "STRCPY,131300,0,2,9,9\n");
            PxBuild build = new PxBuild();
            Assert.False(build.Generate(Path.Combine(dir, "build.xml")));
            PxBuildError error = Assert.Single(build.CompilerErrors);
            Assert.Equal("String parameter too long", error.Error);
            Assert.Equal("TXT", error.AddInfo);
        }

        [Fact]
        public void AFunctionDeclaredWithoutReturnTypeReturnsNothing()
        {
            // CLR is declared with no AS type, so its call carries VOID as the return type.
            Assert.Contains("CALL CLR,VOID,", Compiled("COLDFIRE", "CLR()\nRETURN\nFUNCTION CLR()\nA = 0\nENDFUNCTION"));
        }

        [Fact]
        public void ALineWithErrorInsideAStringIsCompiled()
        {
            Build("COLDFIRE", "RETURN", out _, out string dir);
            // MSG is added to ifscall35.inf and called with a literal that contains #ERROR. The
            // build must still succeed, with the call written unnormalised in pagina1.obj.
            File.AppendAllText(Path.Combine(dir, "ifscall35.inf"), "MSG,131208,0,1,9\n");
            string pre = Path.Combine(dir, "pagina1.pre");
            File.WriteAllText(pre, File.ReadAllText(pre).Replace("LABEL $TASK\n", "LABEL $TASK\nMSG(\"NO #ERROR HERE\")\n"));
            Assert.True(new PxBuild().Generate(Path.Combine(dir, "build.xml")));
            Assert.Contains("CALL #131208,VOID,PUNT,", File.ReadAllLines(Path.Combine(dir, "pagina1.obj")));
        }
    }
}
