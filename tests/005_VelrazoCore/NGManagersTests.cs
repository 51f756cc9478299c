/*
 * Checks the parameter, alarm, I/O and CAN code managers against one XML definition file and a
 * fake device. xUnit builds a new instance per test, so each test gets a fresh copy of Definitions
 * in a temp file and a fresh Device. Dispose deletes that file and the two files the save test
 * writes. Each manager loads its definitions from the file and reads and writes values through
 * Device via its Provider property. The tests then assert on Device's dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velrazo.Core.NGManagers;
using Xunit;

namespace VTB2.Tests.VelrazoCore
{
    public class NGManagersTests : IDisposable
    {
        /// <summary>
        /// Defines one double parameter, stored scaled by Resolution 10 and limited to 0..20. It
        /// also defines three alarms on bits 0, 3 and 4 of the word alarms, input bits 0 and 2 of
        /// the word inputs, one CAN error code and one CAN node.
        /// </summary>
        const string Definitions = "<Machine><Parameters>" +
            "<Parameter Id=\"1\" Type=\"System.Double\" Name=\"MaxSpeed\" DefValue=\"12.5\" Description=\"d\" Resolution=\"10\" MinValue=\"0\" MaxValue=\"20\" DecimalDigits=\"1\" />" +
            "</Parameters><AlarmData><VarName>alarms</VarName><Alarms>" +
            "<Alarm Id=\"10\" Bit=\"0\" Text=\"Stop\" /><Alarm Id=\"11\" Bit=\"3\" Text=\"Hot\" /><Alarm Id=\"12\" Bit=\"4\" Text=\"Cold\" /></Alarms></AlarmData>" +
            "<IODatas><IOData><VarName>inputs</VarName><Bits><Bit Id=\"0\" Text=\"Start\" /><Bit Id=\"2\" Text=\"Door\" /></Bits></IOData></IODatas>" +
            "<CANError Code=\"33\" Text=\"Guarding\" /><CANNode Id=\"3\" Text=\"Drive\" /></Machine>";

        readonly string _file = Path.GetTempFileName();
        readonly Device _device = new Device();

        public NGManagersTests() { File.WriteAllText(_file, Definitions); }
        public void Dispose() { File.Delete(_file); File.Delete(_file + ".alarms"); File.Delete(_file + ".io"); }

        [Fact]
        public void ParametersAreDefinedWrittenScaledAndReadBack()
        {
            PxParametersManager pars = new PxParametersManager();
            pars.Provider = _device;
            // A missing file gives false rather than an exception.
            Assert.False(pars.LoadDefinitions(_file + ".missing"));
            Assert.True(pars.LoadDefinitions(_file));
            pars.SetDefaultValues();
            pars.WriteAllParValues();
            // The default 12.5 is written scaled: 12.5 × 10 = 125.
            Assert.Equal(125, _device.Parameters[1]);
            pars.WriteParValue(pars.Parameters[1], 30);
            // 30 is over MaxValue 20, so 20 × 10 = 200 is written.
            Assert.Equal(200, _device.Parameters[1]);
            _device.Parameters[1] = 187;
            pars.ReadAllParValues();
            // Reading divides by the resolution: 187 / 10 = 18.7.
            Assert.Equal(18.7, pars.Parameters[1].Value);
            Assert.Equal(typeof(double), pars.Parameters[1].ParType);
        }

        [Fact]
        public void AlarmsAreReadFromTheProviderAndLogged()
        {
            PxAlarmsManager alarms = new PxAlarmsManager();
            alarms.Provider = _device;
            alarms.LoadDefinitions(_file);
            int updates = 0;
            alarms.OnAlarmsUpdated += (s, e) => updates++;
            // 0x9 sets bits 0 and 3, so alarms 10 and 11 are on and alarm 12 (bit 4) is off.
            _device.Words["alarms"] = 0x9;
            alarms.ReadAlarm(false);
            alarms.ReadAlarm(false);
            // The second read sees the same word and the event fires only once, so it fires on a
            // change, not on every read.
            Assert.Equal(1, updates);
            Assert.Equal(new[] { 10, 11 }, alarms.CurrentsAlarms.ConvertAll(a => a.Id));

            string log = _file + ".log";
            alarms.LogAlarms(log, false);
            string[] lines = File.ReadAllLines(log);
            // lines[2] and lines[3] are the first alarm lines, each written as Id-Text.
            Assert.Equal(new[] { "10-Stop", "11-Hot" }, new[] { lines[2], lines[3] });
            File.Delete(log);

            alarms.ResetAlarms();
            Assert.Empty(alarms.CurrentsAlarms);
        }

        [Fact]
        public void IOStatesAreReadAndSetThroughTheProvider()
        {
            PxIOStatusManager io = new PxIOStatusManager();
            io.LoadDefinitions(_file);
            // Here the provider is set after the definitions are loaded; the alarm test uses the
            // other order, and both work.
            io.Provider = _device;
            _device.Words["inputs"] = 0x1;
            io.ReadStates();
            PxIOData inputs = io.IoData[0];
            Assert.True(inputs.States[0].On);
            Assert.False(inputs.States[2].On);
            // Each UpdateState writes the whole word back with only that bit changed: 0x1 with bit
            // 2 set and bit 0 cleared gives 0x4.
            inputs.UpdateState(inputs.States[2], true);
            inputs.UpdateState(inputs.States[0], false);
            Assert.Equal(0x4UL, _device.Words["inputs"]);
            // ReadStates on the IOData returns true when a state differs from the last read and
            // false when nothing has changed.
            Assert.True(inputs.ReadStates());
            Assert.True(inputs.States[2].On);
            Assert.False(inputs.ReadStates());
        }

        [Fact]
        public void Bit31IsReadAndWrittenLikeTheOtherBits()
        {
            // Replaces the shared definitions with one alarm and one output, both on bit 31.
            File.WriteAllText(_file, "<Machine><AlarmData><VarName>alarms</VarName><Alarms><Alarm Id=\"20\" Bit=\"31\" Text=\"Emergency\" /></Alarms></AlarmData>" +
                "<IODatas><IOData><VarName>outputs</VarName><Bits><Bit Id=\"31\" Text=\"Lamp\" /></Bits></IOData></IODatas></Machine>");
            PxAlarmsManager alarms = new PxAlarmsManager();
            alarms.Provider = _device;
            alarms.LoadDefinitions(_file);
            // Device.ReadValue casts this word to int, which gives a negative value; the alarm
            // must still be found.
            _device.Words["alarms"] = 0x80000000;
            alarms.ReadAlarm(false);
            Assert.Equal(20, Assert.Single(alarms.CurrentsAlarms).Id);

            PxIOStatusManager io = new PxIOStatusManager();
            io.LoadDefinitions(_file);
            io.Provider = _device;
            // Bit 32 is on and bit 31 off, so the lamp reads as off. Setting and then clearing bit
            // 31 must leave bit 32 as it was.
            _device.Words["outputs"] = 0x100000000;
            io.ReadStates();
            PxIOState lamp = io.IoData[0].States[31];
            Assert.False(lamp.On);
            io.IoData[0].UpdateState(lamp, true);
            io.IoData[0].UpdateState(lamp, false);
            Assert.Equal(0x100000000UL, _device.Words["outputs"]);
        }

        [Fact]
        public void DefinitionsAreSavedOnlyUnderTheirOneNodeOrInANewFile()
        {
            PxAlarmsManager alarms = new PxAlarmsManager();
            alarms.LoadDefinitions(_file);
            PxIOStatusManager io = new PxIOStatusManager();
            io.LoadDefinitions(_file);
            // The file has no AlarmsData node: nothing is written.
            Assert.False(alarms.SaveDefinitions(_file));
            Assert.Equal(Definitions, File.ReadAllText(_file));

            // New files are written in full; reloading them must give the same texts in the same
            // order.
            Assert.True(alarms.SaveDefinitions(_file + ".alarms"));
            Assert.True(io.SaveDefinitions(_file + ".io"));
            alarms = new PxAlarmsManager();
            alarms.LoadDefinitions(_file + ".alarms");
            io = new PxIOStatusManager();
            io.LoadDefinitions(_file + ".io");
            Assert.Equal(new[] { "Stop", "Hot", "Cold" }, alarms.AlarmsDefinitions["alarms"].Values.Select(a => a.Text));
            Assert.Equal(new[] { "Start", "Door" }, io.IoData.Single().States.Values.Select(b => b.Text));
        }

        [Fact]
        public void CanCodesGiveTextsAndNodeNames()
        {
            CANCodeManager codes = new CANCodeManager();
            codes.Load(_file);
            Assert.Equal("Guarding", codes.GetText(33));
            // An unknown code gives its number as four hex digits: 255 becomes 00FF.
            Assert.Equal("00FF", codes.GetText(255));
            // A node text is the node's name followed by its id in brackets.
            Assert.Equal("Drive(3)", codes.GetNodeText(3));
        }

        /// <summary>
        /// Keeps parameters by Id and words by variable name. ReadParameter and the word reads
        /// throw KeyNotFoundException for anything not written first. ReadValue keeps only the low
        /// 32 bits of the word.
        /// </summary>
        class Device : IPxParProvider, IPxAlarmsProvider, IPxIOStateProvider
        {
            public Dictionary<int, double> Parameters = new Dictionary<int, double>();
            public Dictionary<string, ulong> Words = new Dictionary<string, ulong>();
            public NumberFormatInfo NumberFormatInfo { get { return NumberFormatInfo.InvariantInfo; } }
            public void WriteParameter(PxParameterData pd, double val) { Parameters[pd.Id] = val; }
            public double ReadParameter(PxParameterData pd) { return Parameters[pd.Id]; }
            public bool CommunicationOk { get { return true; } }
            public int ReadValue(string varName) { return (int)Words[varName]; }
            public PxAlarmsDataList ReadCanAlarms() { return new PxAlarmsDataList(); }
            public void ResetAlarms() { Words["alarms"] = 0; }
            public ulong ReadStates(int addr) { return 0; }
            public ulong ReadStates(string varName) { return Words[varName]; }
            public void WriteStates(int addr, ulong val) { }
            public void WriteStates(string varName, ulong val) { Words[varName] = val; }
        }
    }
}
