using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvvaTo;
using Microsoft.Win32;
using Xunit;

namespace VTB2.Tests.Builder
{
    public class ExportTests
    {
        /// <summary>
        /// A LINK and EXPORT project: the LINK project of PxBuildLinkTests, whose module holds the
        /// breakpoint record of the exported function SUM, the files COMPILE leaves (export lists,
        /// pagina1.dbg with a variable, an array and a structure), cfgdbg.ini, the function file and,
        /// with a target, frmw.cfg naming the class Demo.
        /// </summary>
        internal static string MakeProject(string type, string target)
        {
            string file = PxBuildLinkTests.MakeProject("COLDFIRE", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n_$STB N5 BRK-4 &SUM\r\nLABEL SUM\r\nRETURN\r\n");
            string dir = Path.GetDirectoryName(file);
            Action<string, string> write = (name, text) => File.WriteAllText(Path.Combine(dir, name), text);
            write("_exportvar.exp", "SPEED Motor\nTAB Motor\nPOS\n");
            write("_exportfunction.exp", "SUM,Calc,LONG,2,X,LONG,Y,FLOAT\n");
            write("pagina1.dbg", "--------- NOME,Addr,Tipo,Code,Dimensione,TipoOrg,BitOrg ---------\n#BEGIN STRUCT\n#TYPE DEF\nPOS 1 8\nPOS.X\n#END TYPE\n#END STRUCT\n" +
                "#BEGIN VAR\nSPEED,0,LONG,1,1,4,0\nTAB,4,INT,1,10,2,0\nPOS.X,100,LONG,1,1,4,0\n#END VAR\nTOTAL VAR GEN 24\n");
            write("cfgdbg.ini", "#TIPOH NG35_$32BIT\n");
            write("prj.fnz", "[VELRAZO IFS_FRAMEWORK]\n[CLASSGENERIC_FUNCTION]=Ifs,IfsCalls\n<Ifs>=1\n#HELPSECTION=0\nBEEP,#131204,void,0\n");
            if (target != null)
                write("frmw.cfg", dir + "\nDemo\n" + dir + "\n" + target + "\n");
            PxBuildFileManager cfg = PxBuildFileManager.Load(file);
            cfg.Tasks.Add(PxBuild.CMD_EXPORT);
            cfg.FrameworkData = new PxBuildFrameworkData { FrameworkType = type, FrameworkVersion = "v3.5", CompileDir = dir, FunctionFile = "prj.fnz" };
            cfg.Save(file);
            return file;
        }

        /// <summary>
        /// Points the registry at a new folder as the Compact Framework's install folder: here a
        /// folder holding Mono's own System.dll, or an empty one.
        /// </summary>
        internal static void SetCompactFrameworkFolder(bool withSystemDll)
        {
            string cf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(cf);
            if (withSystemDll)
                File.Copy(typeof(Uri).Assembly.Location, cf + "System.dll");
            foreach (string key in new[] { @"SOFTWARE\Microsoft\", @"SOFTWARE\Wow6432Node\Microsoft\" })
                using (RegistryKey root = Registry.LocalMachine.CreateSubKey(key + @".NETCompactFramework\v3.5.0.0\InstallRoot"))
                    root.SetValue("", cf);
        }

        [Theory]
        [InlineData("CSHARPPC", "PC:v35")]
        [InlineData("CSHARPCE", "WCE:v35")]
        public void ExportCompilesTheProjectClassWithItsVariablesAndFunctions(string type, string target)
        {
            SetCompactFrameworkFolder(true);
            string file = MakeProject(type, target);
            PxBuild build = new PxBuild();
            string failed = "";
            build.BuildFailed += (s, e) => failed += e.Message;
            Assert.True(build.Generate(file), failed);
            Assert.Equal("", failed);

            string dir = Path.GetDirectoryName(file);
            Type demo = Assembly.Load(File.ReadAllBytes(Path.Combine(dir, "Demo.dll"))).GetType("NgFramework.Demo");
            // Variables by class at the DATA start of the mem.cfg the link leaves plus their offset,
            // the array, the structure, the exported function and the function file's class.
            Type motor = demo.GetField("Motor").FieldType;
            Assert.Equal(0x20000, motor.GetMethod("GetAddrSPEED").Invoke(Activator.CreateInstance(motor, new object[] { null }), null));
            Assert.Equal(typeof(short), motor.GetProperty("TAB").PropertyType.GetProperty("Item").PropertyType);
            Assert.Equal(typeof(int), demo.GetField("POS").FieldType.GetProperty("X").PropertyType);
            Assert.Equal(typeof(int), demo.GetField("Calc").FieldType.GetMethod("SUM", new[] { typeof(int), typeof(double) }).ReturnType);
            Assert.NotNull(demo.GetField("Ifs").FieldType.GetMethod("BEEP"));
            // SUM is called at the address of its breakpoint record in the linker's pagina1.BRK.
            string addr = File.ReadAllLines(Path.Combine(dir, "pagina1.BRK")).Single(l => l.Contains("&SUM")).Split('#')[1].Trim();
            Assert.Contains("MainCsNg.CallIfs(" + addr + ",4,2,Param,TypeParam)", File.ReadAllText(Path.Combine(dir, "Demo.cs")));
        }

        /// <summary>
        /// An EXPORT alone finds SUM's address in a pagina1.BRK that holds a blank line before it.
        /// </summary>
        [Fact]
        public void ExportFindsTheFunctionAddressPastABlankBrkLine()
        {
            string file = MakeProject("CSHARPPC", "PC:v35");
            string dir = Path.GetDirectoryName(file);
            PxBuildFileManager cfg = PxBuildFileManager.Load(file);
            cfg.Tasks.Remove(PxBuild.CMD_LINK);
            cfg.Save(file);
            File.WriteAllText(Path.Combine(dir, "pagina1.BRK"), "_$STB N1 BRK-4 &$INIT #65536\r\n\r\n_$STB N5 BRK-4 &SUM #65580\r\n");
            Assert.True(new PxBuild().Generate(file));
            Assert.Contains("MainCsNg.CallIfs(65580,4,2,Param,TypeParam)", File.ReadAllText(Path.Combine(dir, "Demo.cs")));
        }

        /// <summary>
        /// A template without the shipped one's "#pragma warning disable" leaves the generated
        /// code's warnings in the compiler results, which do not fail the build.
        /// </summary>
        [Theory]
        [InlineData("CSHARPPC", "PC:v35")]
        [InlineData("CSHARPCE", "WCE:v35")]
        public void ExportWithOnlyWarningsSucceeds(string type, string target)
        {
            SetCompactFrameworkFolder(true);
            string file = MakeProject(type, target);
            string template = Path.Combine(Path.GetDirectoryName(file), "My.ngs");
            File.WriteAllText(template, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NgSerie.ngs")).Replace("#pragma warning disable", ""));
            PxBuildFileManager cfg = PxBuildFileManager.Load(file);
            cfg.FrameworkData.TemplateFile = template;
            cfg.Save(file);
            PxBuild build = new PxBuild();
            string failed = "";
            build.BuildFailed += (s, e) => failed += e.Message;
            Assert.True(build.Generate(file));
            Assert.Equal("", failed);
        }

        [Fact]
        public void MissingFrmwCfgFailsTheBuildWithItsMessage()
        {
            PxBuild build = new PxBuild();
            string failed = "";
            build.BuildFailed += (s, e) => failed += e.Message;
            Assert.False(build.Generate(MakeProject("CSHARPPC", null)));
            Assert.Equal("File frmw.cfg NON TROVATO...", failed);
        }
    }
}
