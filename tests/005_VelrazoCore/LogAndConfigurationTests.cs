/*
 * Checks the static log service and the configuration manager. PxLogService keeps its appenders
 * and enable mask as shared static state, so the first test removes its appenders and restores the
 * mask to leAll before asserting. The second test writes typed values to a file and reads them
 * back through a new manager.
 */
using System;
using System.IO;
using Velrazo.Core.Configuration;
using Velrazo.Core.Services.Log;
using Xunit;

namespace VTB2.Tests.VelrazoCore
{
    public class LogAndConfigurationTests
    {
        [Fact]
        public void LogServiceWritesEnabledLevelsToFileAndXmlAppenders()
        {
            string txt = Path.GetTempFileName(), xml = Path.GetTempFileName();
            PxFileLogAppender file = new PxFileLogAppender(txt, false);
            PxXmlLogAppender xmlAppender = new PxXmlLogAppender(xml, false);
            PxLogService.Initialize(file);
            PxLogService.Initialize(xmlAppender);
            // The mask is a bit set of levels; with only warning and error on, the Info call below
            // writes nothing.
            PxLogService.EnableFlag = (int)(LogEnableFlag.leWarning | LogEnableFlag.leError);
            PxLogService.Warn("low oil", new InvalidOperationException("pump"));
            PxLogService.Info("info is off");
            PxLogService.Appenders.Remove(file);
            PxLogService.Appenders.Remove(xmlAppender);
            PxLogService.EnableFlag = (int)LogEnableFlag.leAll;

            // The text appender writes the level, a tab, the message and then the exception text,
            // with no separator between the message and the exception.
            Assert.Contains("WARN\tlow oilSystem.InvalidOperationException: pump", File.ReadAllLines(txt));
            string logs = File.ReadAllText(xml);
            Assert.Contains("<Log Type=\"WARN\">", logs);
            Assert.Contains("<Message>low oil</Message>", logs);
            Assert.DoesNotContain("info is off", logs);
            File.Delete(txt);
            File.Delete(xml);
        }

        [Fact]
        public void ConfigurationSavesTypedValuesAndReadsThemBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            PxConfigurationManager cfg = new PxConfigurationManager();
            cfg.SetValue("Port", 502);
            cfg.SetValue("Gain", 0.75);
            cfg.SetValue("Simulate", true);
            cfg.SetValue("Axes", new Int32List { 1, 2, 4 });
            cfg.SetValue("Name", "press");
            cfg.SaveToFile(file);

            PxConfigurationManager read = new PxConfigurationManager();
            read.LoadFromFile(file);
            // GetValue takes its type from the default argument, and a missing key gives the
            // default back, as the 7 shows.
            Assert.Equal(502, read.GetValue("Port", 0));
            Assert.Equal(0.75, read.GetValue("Gain", 0.0));
            Assert.True(read.GetValue("Simulate", false));
            Assert.Equal(new[] { 1, 2, 4 }, read.GetValue("Axes", new Int32List()));
            Assert.Equal("press", read.GetValue("Name", ""));
            Assert.Equal(7, read.GetValue("Missing", 7));
            File.Delete(file);
        }
    }
}
