/*
 * Checks a set of utility classes: the worker thread, the external process runner, the network
 * card list, XML serialization with its color and font converters, the recursive directory
 * helpers, the natural string comparer and a string extension. Each test stands alone and deletes
 * the files it creates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Velrazo.Core.Diagnostics;
using Velrazo.Core.Extensions;
using Velrazo.Core.IO;
using Velrazo.Core.Networking;
using Velrazo.Core.Serialization;
using Velrazo.Core.Threading;
using Velrazo.Core.Utility;
using Xunit;

namespace VTB2.Tests.VelrazoCore
{
    public class UtilityTests
    {
        [Fact]
        public void WorkerThreadRunsItsJobAndStops()
        {
            // SumWorker adds 1..ThreadParameter while it runs; 1 + 2 + ... + 100 = 5050.
            SumWorker worker = new SumWorker();
            worker.ThreadParameter = 100;
            worker.Start();
            // Gives the thread time to finish before Stop, which would otherwise cut the loop
            // short.
            Thread.Sleep(200);
            worker.Stop();
            Assert.Equal(5050, worker.Sum);
        }

        [Fact]
        public void WorkerThreadRunsAgainAfterAStop()
        {
            SumWorker worker = new SumWorker();
            // This run is stopped at once; if it went on, Sum would pass 5050 and wrap around.
            worker.ThreadParameter = int.MaxValue;
            worker.Start();
            worker.Stop();
            // The sum after the second run is 5050 only if the first run added nothing after this
            // reset and the restart begins a new run.
            worker.Sum = 0;
            worker.ThreadParameter = 100;
            worker.Start();
            Thread.Sleep(200);
            worker.Stop();
            Assert.Equal(5050, worker.Sum);
        }

        [Fact]
        public void ProcessOutputReachesTheSinkAndAFailedStartGivesMinusOne()
        {
            Output output = new Output();
            PxProcess process = new PxProcess { RedirectOutput = true, ProcessOutput = output };
            // RunExecutable returns the exit code. Each output line reaches the sink through
            // WriteLine, hence the trailing newline.
            Assert.Equal(0, process.RunExecutable("echo", "hello"));
            Assert.Equal("hello\n", output.Text);
            // A program that cannot start gives -1.
            Assert.Equal(-1, new PxProcess { ProcessOutput = output }.RunExecutable("no-such-program-here", ""));
        }

        [Fact]
        public void ProcessPastItsTimeOutIsKilled()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The shell would touch the file after 0.5 s; with TimeOut 100 it is killed first, and
            // the call returns 999.
            Assert.Equal(999, new PxProcess { TimeOut = 100 }.RunExecutable("sh", "-c \"sleep 0.5; touch " + file + "\""));
            // Waits longer than the shell would have needed, so a file here would mean the process
            // survived.
            Thread.Sleep(1000);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void NetCardsHaveColonSeparatedMacs()
        {
            foreach (PxNetCard card in PxNetCards.GetNetCards())
            {
                // Each MAC is two uppercase hex digits per byte, joined by colons; with no cards
                // the loop asserts nothing.
                Assert.Matches(new Regex("^[0-9A-F]{2}(:[0-9A-F]{2})*$"), card.MAC);
            }
        }

        [Fact]
        public void SerializerAndConvertersRoundTrip()
        {
            string file = Path.GetTempFileName();
            Look look = new Look { Back = PxXmlColorSerializerConverter.Serialize(Color.FromArgb(255, 10, 20, 30)), Named = PxXmlColorSerializerConverter.Serialize(Color.Red) };
            new PxXmlSerializer<Look>().Serialize(look, file);
            Look back = new PxXmlSerializer<Look>().Deserialize(file);
            // A color built from ARGB values is stored as ARGBColor followed by its four
            // components.
            Assert.Equal("ARGBColor:255:10:20:30", back.Back);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), PxXmlColorSerializerConverter.Deserialize(back.Back).ToArgb());
            // Color equality also compares whether a color is a named one, so the named color must
            // come back as Red, not only with Red's ARGB value.
            Assert.Equal(Color.Red, PxXmlColorSerializerConverter.Deserialize(back.Named));
            File.WriteAllText(file, "not xml");
            // Text that is not XML gives null rather than an exception.
            Assert.Null(new PxXmlSerializer<Look>().Deserialize(file));
            File.Delete(file);

            Font font = PxXmlFontSerializerConverter.Deserialize(PxXmlFontSerializerConverter.Serialize(new Font(FontFamily.GenericSansSerif, 8.25f)));
            Assert.Equal(8.25f, font.Size);
        }

        [Fact]
        public void DirectoryCopiesListsAndDeletesTrees()
        {
            string src = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), dst = src + "-copy";
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(src, "sub", "c.bak"), "c");
            // The last argument is a regular expression for names to leave out, so c.bak is not
            // copied.
            PxDirectory.DeepCopy(new DirectoryInfo(src), Directory.CreateDirectory(dst), @"\.bak$");

            // The listing walks into subfolders; here it gives the top folder's file before the
            // subfolder's.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Array.ConvertAll(PxDirectory.DeepGetFiles(new DirectoryInfo(dst)), Path.GetFileName));
            Assert.True(PxDirectory.DeepDelete(src));
            Assert.True(PxDirectory.DeepDelete(dst));
            Assert.False(Directory.Exists(dst));
        }

        [Fact]
        public void LogicalComparerSortsNaturallyAndExtensionInsertsPattern()
        {
            List<string> names = new List<string> { "axis10", "Axis2", "axis1", "", null, "x007", "x07" };
            names.Sort(StringLogicalComparer.Compare);
            // Nulls sort first, then empty strings. Digit runs compare by value and case is
            // ignored, so axis1 < Axis2 < axis10, and of two equal values the one with more
            // leading zeros comes first.
            Assert.Equal(new[] { null, "", "axis1", "Axis2", "axis10", "x007", "x07" }, names);
            // Inserts the string 3 times at index 1. At index 2, the end of "ab", nothing is
            // inserted.
            Assert.Equal("a---b", "ab".AddCharsAtPosition("-", 3, 1));
            Assert.Equal("ab", "ab".AddCharsAtPosition("-", 3, 2));
        }

        class SumWorker : PxWorkerThread
        {
            public int Sum;
            protected override void OnRun(object obj)
            {
                // RunningEnabled is checked on each step, so Stop ends the loop early.
                for (int i = 1; i <= (int)obj && RunningEnabled; i++) { Sum += i; }
            }
        }

        class Output : IPxProcessOutput
        {
            public string Text = "";
            public void Write(string str) { Text += str; }
            public void WriteLine(string text) { Text += text + "\n"; }
        }

        public class Look
        {
            public string Back;
            public string Named;
        }
    }
}
