/*
 * Runs the VTB2Cl command-line tool in a child process and checks its exit codes and printed
 * output: 2 for a bad switch, a malformed project, a failing build or a failing export; 1 for a
 * missing project file; 0 for a build followed by an upload. Every test goes through Run, which
 * captures standard output and fails the test if the tool has not exited within two minutes.
 * Projects come from the PxBuildLinkTests and ExportTests helpers, and the upload is checked
 * against the lines NgProg prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using VTB2.Tests.Builder;
using Xunit;

namespace VTB2.Tests.VTB2Cl
{
    /// <summary>
    /// Runs VTB2Cl.exe as a user does, under the Mono that runs the tests.
    /// </summary>
    public class VTB2ClTests
    {
        /// <summary>
        /// Returns the exit code and, through output, all standard output; args are joined with
        /// single spaces and never quoted, so callers quote paths themselves.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VTB2Cl.exe");
            ProcessStartInfo psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + exe + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // Reading starts before the wait: a tool that filled the redirected pipe with
                // nobody reading would block, and the wait would run out.
                System.Threading.Tasks.Task<string> read = p.StandardOutput.ReadToEndAsync();
                bool exited = p.WaitForExit(120000);
                // A hung tool is killed before the assertion fails, so it does not outlive the
                // test.
                if (!exited)
                    p.Kill();
                Assert.True(exited, "VTB2Cl hangs");
                output = read.Result;
                return p.ExitCode;
            }
        }

        [Fact]
        public void BadArgumentsMissingAndMalformedProjectFail()
        {
            string output;
            Assert.Equal(2, Run(out output, "-x"));
            Assert.Contains("Usage: VTB2Cl", output);
            // A project path that does not exist gives exit code 1, unlike the other failures
            // here.
            Assert.Equal(1, Run(out output, "\"" + Path.Combine(Path.GetTempPath(), "none.xml") + "\"", "-c"));

            string bad = Path.GetTempFileName();
            // The root element is never closed, so the project cannot be loaded as XML.
            File.WriteAllText(bad, "<PxBuildFileManager><Tau>x</Tau>");
            Assert.Equal(2, Run(out output, "\"" + bad + "\"", "-c"));
            Assert.Contains("Error loading project", output);
        }

        [Fact]
        public void CompileSwitchBuildsTheImageAndUploadSendsIt()
        {
            string cfg = PxBuildLinkTests.MakeProject("ARM", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            string output;
            Assert.Equal(0, Run(out output, "\"" + cfg + "\"", "-c", "-u"));
            // The image is expected as prj.bin beside the project, and its size on disk must equal
            // the byte count NgProg prints.
            string bin = Path.Combine(Path.GetDirectoryName(cfg), "prj.bin");
            Assert.Contains("Start build target file...Ok", output);
            Assert.Contains("NgProg: would send '" + bin + "'", output);
            Assert.Contains("NgProg: " + new FileInfo(bin).Length + " bytes", output);
        }

        [Fact]
        public void FailingBuildPrintsItsErrorsAndExits2()
        {
            // Only $INIT is defined, with no $TASK label, so the link reports the missing entry
            // point.
            string cfg = PxBuildLinkTests.MakeProject("ARM", 1, "LABEL $INIT\r\nRETURN\r\n");
            string output;
            Assert.Equal(2, Run(out output, "\"" + cfg + "\"", "-c"));
            Assert.Contains("EL0009 : Entry-point not found", output);
        }

        [Fact]
        public void FailedExportExits2()
        {
            ExportTests.SetCompactFrameworkFolder(false);
            string output;
            Assert.Equal(2, Run(out output, "\"" + ExportTests.MakeProject("CSHARPCE", "WCE:v35") + "\"", "-c"));
            Assert.Contains("System.dll", output);
        }
    }
}
