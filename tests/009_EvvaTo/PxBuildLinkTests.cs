/*
 * Drives the LINK task of PxBuild on generated projects and checks its outputs and failures.
 * MakeProject writes a throwaway folder of linker inputs and saves a build configuration that
 * names them. Each test passes that file to PxBuild.Generate, or to a Build object directly, and
 * then inspects the image prj.bin, the S-record file, the per-page listings or the builder's error
 * lists. ExportTests reuses MakeProject as its base and queues EXPORT on top of the LINK task.
 */
using System;
using System.IO;
using System.Linq;
using EvvaTo;
using Xunit;

namespace VTB2.Tests.Builder
{
    public class PxBuildLinkTests
    {
        /// <summary>
        /// Writes list.cmd, mem.cfg, the target memory file and one module per page, and a build
        /// configuration that runs LINK only; returns the configuration file.
        /// </summary>
        internal static string MakeProject(string cpu, int pages, string module)
        {
            // Each call gets its own random temp folder, so tests do not share or overwrite each
            // other's outputs.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The same DATA, VCB, SYSTEM and STATIC lines go into both mem.cfg and target.mem;
            // only the CODE line differs, and target.mem gives CODE both a start and an end,
            // 0x00010000 to 0x00100000.
            string mem = "DATA 0x20000 0x30000\nVCB 0x30000\nSYSTEM 0x40000\nSTATIC 0x50000\n";
            File.WriteAllText(Path.Combine(dir, "mem.cfg"), "CODE 0x10000\n" + mem);
            File.WriteAllText(Path.Combine(dir, "target.mem"), "MEMORY\nCODE\t0x00010000 0x00100000\n" + mem);
            string list = "LIST v.4\n";
            // Pages are numbered from 1: with pages = 2, list.cmd names pagina1 and pagina2, and
            // both .OBJ files get the same module text.
            for (int i = 1; i <= pages; i++)
            {
                list += "pagina" + i + " ABS\n";
                File.WriteAllText(Path.Combine(dir, "pagina" + i + ".OBJ"), module);
            }
            File.WriteAllText(Path.Combine(dir, "list.cmd"), list);
            // ContaPag is set to the same page count that list.cmd lists, and all paths point at
            // dir, so every output lands beside the inputs.
            PxBuildFileManager cfg = new PxBuildFileManager {
                CPUType = cpu, ApplicationPath = dir, SystemPath = dir, TargetPath = dir, TargetMemFile = "target.mem",
                ProjectName = "prj", ContaPag = pages, CANOpenProtocollName = "NESSUNO", EthercatProtocollName = "NESSUNO" };
            // Only LINK is queued here; callers that need more tasks load the saved file and add
            // them, as ExportTests does with EXPORT.
            cfg.Tasks.Add(PxBuild.CMD_LINK);
            string file = Path.Combine(dir, "build.xml");
            cfg.Save(file);
            return file;
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void LinkPlacesEveryPageAfterTheFlashHeader(string cpu)
        {
            string cfg = MakeProject(cpu, 2, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            PxBuild build = new PxBuild();
            // On failure, the assertion message joins every log entry's Error text, so the failing
            // linker step shows in the test output.
            Assert.True(build.Generate(cfg), string.Join("\n", build.Logs.Select(l => l.Error)));

            string dir = Path.GetDirectoryName(cfg);
            byte[] bin = File.ReadAllBytes(Path.Combine(dir, "prj.bin"));
            Assert.StartsWith("S2", File.ReadAllText(Path.Combine(dir, "prj.srec")));
            // pagina1 sits in table slot 1 and pagina2 in slot 3; each 21-byte record follows the
            // CAN record and holds the page's offset in the image after its ID byte.
            foreach (int slot in new[] { 1, 3 })
            {
                // The first six lines of each .COD file are skipped as a header; the remaining
                // space-separated hex tokens are parsed into the page's code bytes.
                string cod = File.ReadAllText(Path.Combine(dir, "pagina" + (slot == 1 ? 1 : 2) + ".COD"));
                byte[] code = cod.Split('\n').Skip(6).SelectMany(l => l.Split(' '))
                    .Where(s => s.Trim() != "").Select(s => Convert.ToByte(s.Trim(), 16)).ToArray();
                Assert.NotEmpty(code);
                // Worked offsets: slot 1 reads the Int32 at 21 × 1 + 1 = 22 and slot 3 reads it at
                // 21 × 3 + 1 = 64; the page's bytes must appear in prj.bin starting at the value
                // read there.
                Assert.Equal(code, bin.Skip(BitConverter.ToInt32(bin, 21 * slot + 1)).Take(code.Length));
            }
        }

        [Fact]
        public void ColdFireModuleWithoutTaskFailsWithTheEntryPointError()
        {
            PxBuild build = new PxBuild();
            // Unlike the other modules in these tests, this one defines $INIT but has no LABEL
            // $TASK.
            Assert.False(build.Generate(MakeProject("COLDFIRE", 1, "LABEL $INIT\r\nRETURN\r\n")));
            Assert.Contains(build.LinkerErrors, e => e.Error.StartsWith("EL0009"));
        }

        [Theory]
        [InlineData("CALL NOWHERE\r\n")]
        [InlineData("PROPL\r\nPUSH #1,1,LONG\r\nPUSH #2,1,LONG\r\nJMLT NOWHERE\r\n")]
        public void ArmUnknownLabelFailsWithTheLabelError(string task)
        {
            // A CALL is resolved in the patch pass across modules, a branch inside its module.
            PxBuild build = new PxBuild();
            // The task body either calls or branches to NOWHERE, a label that the module never
            // defines.
            Assert.False(build.Generate(MakeProject("ARM", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\n" + task + "RETURN\r\n")));
            Assert.Contains(build.LinkerErrors, e => e.Error == "EL0001 : Label <NOWHERE> not found");
        }

        [Theory]
        [InlineData("COLDFIRE", "PROPL\r\nPUSH #5,1,LONG\r\nCALL G,LONG,ULONG,\r\nASSIGN @ 96,1,LONG\r\n", @"JSR.L G[^\n]*\n\s*LEA A7@\(4\),A7")]
        [InlineData("ARM", "PROPL\r\nPUSH #-1,1,LONG\r\nASSIGN @ 96,1,LONG\r\n", @"movw r0,#FFFFH[^\n]*\n\s*movt r0,#FFFFH")]
        [InlineData("ARM", "PROPL\r\nPUSH @ 96,1,LONG\r\nJMPF $L\r\nLABEL $L\r\n", @"ldr r0,\[r6,#0\][^\n]*\n\s*cmp r0,#0")]
        [InlineData("ARM", "SETBIT @ 97,1,1,CHAR\r\n", @"ldrb r0,\[r6,#0\][^\n]*\n\s*movs r1,#02H[^\n]*\n[^\n]*\n\s*strb r0")]
        [InlineData("ARM", "PROPL\r\nPUSH #5,1,LONG\r\nCALL G,LONG,ULONG,\r\nASSIGN @ 96,1,LONG\r\n", @"blx r5[^\n]*\n\s*add sp,#4")]
        public void TaskInstructionsAreListedAsEmitted(string cpu, string task, string code)
        {
            // Each task's instructions, as the listing shows them with the bytes emitted.
            string cfg = MakeProject(cpu, 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\n" + task + "RETURN\r\nLABEL G\r\nRETURN\r\n");
            // Each row pairs a CPU and a task body with a regex that must match consecutive lines
            // of the listing pagina1.$$$. G is defined after the task, so the CALL rows resolve.
            Assert.True(new PxBuild().Generate(cfg));
            Assert.Matches(code, File.ReadAllText(Path.Combine(Path.GetDirectoryName(cfg), "pagina1.$$$")));
        }

        [Theory]
        [InlineData("COLDFIRE")]
        [InlineData("ARM")]
        public void LinkWithAModuleLeftUnreadFailsInsteadOfKeepingTheOldImage(string cpu)
        {
            // The first Generate leaves a good prj.bin behind. After pagina1.OBJ is deleted, the
            // second run must return false rather than succeed with the earlier image still
            // present.
            string cfg = MakeProject(cpu, 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            Assert.True(new PxBuild().Generate(cfg));
            File.Delete(Path.Combine(Path.GetDirectoryName(cfg), "pagina1.OBJ"));
            Assert.False(new PxBuild().Generate(cfg));
        }

        [Fact]
        public void ProjectWithoutProtocolNamesLinksWithoutCanAndEthercat()
        {
            string file = MakeProject("ARM", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            PxBuildFileManager cfg = PxBuildFileManager.Load(file);
            // MakeProject gives both protocol names a value; here both become null, and the link
            // must still succeed.
            cfg.CANOpenProtocollName = null;
            cfg.EthercatProtocollName = null;
            cfg.Save(file);
            Assert.True(new PxBuild().Generate(file));
        }

        [Fact]
        public void ColdFirePlcContactsReadTheBitsByteAtItsFullAddress()
        {
            // Bit 0 of the LONG at DATA 0x20000 + 96 is in its last byte, 0x20063.
            string cfg = MakeProject("COLDFIRE", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nPLC_LD @ 96,0,1,LONG\r\nPLC_AND @ 96,0,1,LONG\r\nRETURN\r\n");
            Assert.True(new PxBuild().Generate(cfg));
            string listing = File.ReadAllText(Path.Combine(Path.GetDirectoryName(cfg), "pagina1.$$$"));
            Assert.Contains("MOVE.B (20063H),D7", listing);
            Assert.Contains("MOVE.B (20063H),D0", listing);
        }

        [Fact]
        public void ImageBuiltTwiceByOneBuilderIsTheSame()
        {
            // Board type 0 with record memory: the free-memory field starts anew on each run.
            string file = MakeProject("COLDFIRE", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            Assert.True(new PxBuild().Generate(file));
            PxBuildFileManager cfg = PxBuildFileManager.Load(file);
            cfg.MemBl = 1;
            cfg.MemProg = 4;
            string bin = Path.Combine(Path.GetDirectoryName(file), "prj.bin");
            // The same Build object runs Compila twice on one configuration, so any state it
            // carried between runs would show up as differing bytes in prj.bin.
            EvvaTo.Linkers.Build builder = new EvvaTo.Linkers.Build();
            Assert.True(builder.Compila(cfg));
            byte[] first = File.ReadAllBytes(bin);
            Assert.True(builder.Compila(cfg));
            Assert.Equal(first, File.ReadAllBytes(bin));
        }
    }
}
