/*
 * Runs the Velrazo.Core services one after another from a single Main, printing each result to the
 * console and writing every file under the CoreExample folder in the temp directory. Device is the
 * provider for the parameter, alarm and IO managers, so values they write end up in its two
 * dictionaries. Between calls the example changes those dictionaries directly to show what the
 * managers read back. SumWorker, ConsoleOutput and Look are the small hooks that the worker,
 * process and serializer sections need. The directory copy near the end works on files that the
 * earlier sections wrote into Temp, so it has to stay last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Velrazo.Core.Configuration;
using Velrazo.Core.Diagnostics;
using Velrazo.Core.Extensions;
using Velrazo.Core.Globalization;
using Velrazo.Core.IO;
using Velrazo.Core.Networking;
using Velrazo.Core.NGManagers;
using Velrazo.Core.Serialization;
using Velrazo.Core.Services.Log;
using Velrazo.Core.Threading;
using Velrazo.Core.Utility;

namespace CoreExample
{
    /// <summary>
    /// Runs the jobs of Velrazo.Core as a caller does: it hands in the appenders and the small
    /// providers below (a "device" kept in memory), reads Example.lang and the definitions in
    /// Machine.xml, and prints what each job computed.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The program's own folder, where Example.lang and Machine.xml are looked up.
        /// </summary>
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Main deletes and recreates this folder first, so each run starts empty and the copy step
        /// at the end only sees files from this run.
        /// </summary>
        static readonly string Temp = Path.Combine(Path.GetTempPath(), "CoreExample");

        static void Main(string[] args)
        {
            PxDirectory.DeepDelete(Temp);
            Directory.CreateDirectory(Temp);

            // Log service: file, XML and debug appenders; Debug is turned off by the flag.
            string logFile = Path.Combine(Temp, "log.txt"), xmlFile = Path.Combine(Temp, "log.xml");
            // Debug and Trace share this listener collection, so anything written through either
            // of them also shows up on the console.
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Out));
            PxLogService.Initialize(new PxFileLogAppender(logFile, false));
            PxLogService.Initialize(new PxXmlLogAppender(xmlFile, false));
            PxLogService.Initialize(new PxDebugLogAppender());
            // The four levels are ORed together and cast to int for EnableFlag, and any level not
            // in the mask is off.
            PxLogService.EnableFlag = (int)(LogEnableFlag.leFatalError | LogEnableFlag.leError | LogEnableFlag.leWarning | LogEnableFlag.leInfo);
            Console.WriteLine("== log (debug appender)");
            PxLogService.Info("started");
            PxLogService.Debug("not written: debug level is off");
            // The exception passed with the warning shows how the file and XML appenders record it
            // in the logs printed next.
            PxLogService.Warn("low oil", new InvalidOperationException("pump"));
            Console.WriteLine("== " + logFile + "\n" + File.ReadAllText(logFile) + "== " + xmlFile + "\n" + File.ReadAllText(xmlFile));

            // Configuration: typed values saved and read back.
            string cfgFile = Path.Combine(Temp, "settings.xml");
            // Values of four types (int, double, bool and Int32List) go into one manager and are
            // written to settings.xml.
            PxConfigurationManager cfg = new PxConfigurationManager();
            cfg.SetValue("Port", 502);
            cfg.SetValue("Gain", 0.75);
            cfg.SetValue("Simulate", true);
            cfg.SetValue("Axes", new Int32List { 1, 2, 4 });
            cfg.SaveToFile(cfgFile);
            // A second, fresh manager reads the file, so the printed values come from settings.xml
            // and not from cfg.
            PxConfigurationManager read = new PxConfigurationManager();
            read.LoadFromFile(cfgFile);
            // Each GetValue gets a default of the stored type, and "Missing" was never set, so it
            // shows what an absent key gives. Gain is formatted with the invariant culture, so
            // 0.75 always prints with a dot.
            Console.WriteLine("== settings read back: Port {0}, Gain {1}, Simulate {2}, Axes {3}, Missing {4}",
                read.GetValue("Port", 0), read.GetValue("Gain", 0.0).ToString(CultureInfo.InvariantCulture),
                read.GetValue("Simulate", false), read.GetValue("Axes", new Int32List()).ToString(','), read.GetValue("Missing", "default"));

            // Translations: the key is translated after the culture changes to Italian.
            Locale.Instance.CultureChanged += (s, e) => Console.WriteLine("culture changed to " + e.CultureInfo.ThreeLetterISOLanguageName);
            Locale.Instance.AddDirectory(Dir);
            // "eng" is passed as the default language, and the language list and default are
            // printed on the next line.
            LanguageProvider languages = LanguageProvider.CreateProvider(Dir, "eng");
            Console.WriteLine("== languages: {0}, default {1}", string.Join(" ", Array.ConvertAll(languages.Languages, l => l.Name)), languages.DefaultLanguage.Name);
            Console.WriteLine("'Axis stopped' -> " + Locale.Instance["Axis stopped"]);
            Locale.Instance.CurrentCulture = new CultureInfo("it-IT");
            // The same key is printed before and after the culture is switched to it-IT, and that
            // switch is what the CultureChanged handler above listens for.
            Console.WriteLine("'Axis stopped' -> " + Locale.Instance["Axis stopped"]);

            // Parameters: definitions from Machine.xml, values written to and read from the device.
            Device device = new Device();
            PxParametersManager pars = new PxParametersManager();
            pars.Provider = device;
            // Passing a file that is not in Dir shows LoadDefinitions' result for a missing file
            // before the real definitions load.
            Console.WriteLine("== parameters: LoadDefinitions(missing.xml) = " + pars.LoadDefinitions(Path.Combine(Dir, "missing.xml")));
            pars.LoadDefinitions(Path.Combine(Dir, "Machine.xml"));
            pars.SetDefaultValues();
            // Device.WriteParameter stores each value under the parameter's Id, so after this
            // every defined parameter has an entry in device.Parameters.
            pars.WriteAllParValues();
            // Only the device copy of parameter 1 changes here, so after ReadAllParValues its
            // Value can differ from the default that the others keep.
            device.Parameters[1] = 187;
            pars.ReadAllParValues();
            foreach (PxParameterData p in pars.Parameters)
            {
                // device.Parameters[p.Id] prints the raw value the device holds for the same Id
                // next to the manager's Value.
                Console.WriteLine("{0} ({1}): value {2}, device holds {3}", p.DisplayName, p.ParType, p.Value.ToString(CultureInfo.InvariantCulture), device.Parameters[p.Id]);
            }

            // Alarms: bits 0 and 3 of "alarms" are set on the device.
            PxAlarmsManager alarms = new PxAlarmsManager();
            alarms.Provider = device;
            alarms.LoadDefinitions(Path.Combine(Dir, "Machine.xml"));
            alarms.OnAlarmsUpdated += (s, e) => Console.WriteLine("alarms updated");
            // Device.ReadValue indexes Words by name, so the "alarms" entry has to exist before
            // the manager reads it.
            device.Words["alarms"] = 0x9;
            alarms.ReadAlarm(false);
            string alarmLog = Path.Combine(Temp, "alarms.log");
            // The alarms log is written to Temp and then printed whole.
            alarms.LogAlarms(alarmLog, false);
            Console.WriteLine("== alarms log\n" + File.ReadAllText(alarmLog));
            alarms.CANAlarms.Load(Path.Combine(Dir, "Machine.xml"));
            // 255 is looked up to show the text returned for a CAN error code with no entry.
            Console.WriteLine("CAN error 33 on {0}: {1}; unknown 255: {2}", alarms.CANAlarms.GetNodeText(3), alarms.CANAlarms.GetText(33), alarms.CANAlarms.GetText(255));

            // IO states: read the "inputs" word, then set bit 2 through the manager.
            PxIOStatusManager io = new PxIOStatusManager();
            io.LoadDefinitions(Path.Combine(Dir, "Machine.xml"));
            // Here Provider is set after LoadDefinitions, the other way round from the parameter
            // and alarm managers, and ReadStates runs only once both are in place.
            io.Provider = device;
            device.Words["inputs"] = 0x1;
            io.ReadStates();
            PxIOData inputs = io.IoData[0];
            // With bit 0 already set, adding bit 2 turns 0x1 into 0x5 (binary 101). The word
            // printed below is read straight from device.Words, so it shows whether the write
            // reached Device.WriteStates.
            inputs.UpdateState(inputs.States[2], true);
            io.ReadStates();
            Console.WriteLine("== IO word {0} = 0x{1:X}", inputs.VarName, device.Words["inputs"]);
            foreach (PxIOState st in inputs.States.Values) { Console.WriteLine("  bit {0} {1}: {2}", st.Index, st.Text, st.On ? "on" : "off"); }

            // Worker thread, network cards, an external process.
            SumWorker worker = new SumWorker();
            // OnRun casts this value to int and uses it as the loop's upper bound.
            worker.ThreadParameter = 100;
            worker.Start();
            // The loop checks RunningEnabled on each pass. If it has not finished within these 200
            // ms, Stop leaves a partial sum, and a full run gives 1 + 2 + ... + 100 = 5050.
            Thread.Sleep(200);
            worker.Stop();
            Console.WriteLine("== worker summed 1..100 = " + worker.Sum);
            foreach (PxNetCard card in PxNetCards.GetNetCards()) { Console.Write("== net card\n" + card); }
            PxProcess process = new PxProcess();
            process.RedirectOutput = true;
            // With output redirected, each child line goes to ConsoleOutput, which prefixes
            // WriteLine text with "child says: ".
            process.ProcessOutput = new ConsoleOutput();
            // On Unix echo is run directly with the text. Elsewhere cmd runs it through "/c echo",
            // because echo is a cmd built-in.
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            Console.WriteLine("== process exit code " + process.RunExecutable(unix ? "echo" : "cmd", (unix ? "" : "/c echo ") + "hello from a child process"));

            // XML serializer with the colour and font converters.
            string objFile = Path.Combine(Temp, "look.xml");
            // Colour and font are turned into strings by the converters first, so the serializer
            // only handles plain string fields.
            Look look = new Look { Name = "panel", Back = PxXmlColorSerializerConverter.Serialize(Color.FromArgb(255, 10, 20, 30)), Font = PxXmlFontSerializerConverter.Serialize(new Font(FontFamily.GenericSansSerif, 8.25f)) };
            new PxXmlSerializer<Look>().Serialize(look, objFile);
            Look back = new PxXmlSerializer<Look>().Deserialize(objFile);
            Console.WriteLine("== serialized {0}: back {1} = {2}, font {3} = {4}pt", back.Name, back.Back, PxXmlColorSerializerConverter.Deserialize(back.Back), back.Font, PxXmlFontSerializerConverter.Deserialize(back.Font).Size);

            // Directory copy, natural sort, string extension.
            string copy = Path.Combine(Path.GetTempPath(), "CoreExample-copy");
            PxDirectory.DeepDelete(copy);
            // The pattern \.xml$ matches settings.xml, log.xml and look.xml from earlier sections,
            // and the heading below prints the copy as being without them.
            PxDirectory.DeepCopy(new DirectoryInfo(Temp), Directory.CreateDirectory(copy), @"\.xml$");
            Console.WriteLine("== copied without .xml: " + string.Join(" ", Array.ConvertAll(PxDirectory.DeepGetFiles(new DirectoryInfo(copy)), Path.GetFileName)));
            List<string> names = new List<string> { "axis10", "Axis2", "axis1", "" };
            // A natural comparer compares digit runs as numbers, so "axis2" sorts before "axis10".
            names.Sort(StringLogicalComparer.Compare);
            Console.WriteLine("== natural order: [" + string.Join(", ", names) + "]; \"ab\" with 3 '-' at 1: " + "ab".AddCharsAtPosition("-", 3, 1));
        }
    }

    /// <summary>
    /// An in-memory device: parameters by id (raw values), words by variable name.
    /// </summary>
    class Device : IPxParProvider, IPxAlarmsProvider, IPxIOStateProvider
    {
        public Dictionary<int, double> Parameters = new Dictionary<int, double>();
        public Dictionary<string, ulong> Words = new Dictionary<string, ulong>();

        /// <summary>
        /// Returns the invariant format whatever the machine's culture.
        /// </summary>
        public NumberFormatInfo NumberFormatInfo { get { return NumberFormatInfo.InvariantInfo; } }
        public void WriteParameter(PxParameterData pd, double val) { Parameters[pd.Id] = val; }
        /// <summary>
        /// It indexes the dictionary directly, so an Id that was never written throws
        /// KeyNotFoundException.
        /// </summary>
        public double ReadParameter(PxParameterData pd) { return Parameters[pd.Id]; }

        public bool CommunicationOk { get { return true; } }
        public int ReadValue(string varName) { return (int)Words[varName]; }
        /// <summary>
        /// Returns a new empty list on each call, so the device never reports CAN alarms.
        /// </summary>
        public PxAlarmsDataList ReadCanAlarms() { return new PxAlarmsDataList(); }
        /// <summary>
        /// Resetting clears the whole "alarms" word to 0.
        /// </summary>
        public void ResetAlarms() { Words["alarms"] = 0; }

        /// <summary>
        /// Address-based reads return 0 and address-based writes are dropped; only the name-based
        /// overloads use Words.
        /// </summary>
        public ulong ReadStates(int addr) { return 0; }
        /// <summary>
        /// Throws KeyNotFoundException until Words has an entry for varName.
        /// </summary>
        public ulong ReadStates(string varName) { return Words[varName]; }
        public void WriteStates(int addr, ulong val) { }
        public void WriteStates(string varName, ulong val) { Words[varName] = val; }
    }

    /// <summary>
    /// Passes a child process's output to the console, with Write unchanged and WriteLine prefixed.
    /// </summary>
    class ConsoleOutput : IPxProcessOutput
    {
        public void Write(string str) { Console.Write(str); }
        public void WriteLine(string text) { Console.WriteLine("child says: " + text); }
    }

    /// <summary>
    /// Adds 1 to n into Sum, n being the thread parameter, and stops early once RunningEnabled
    /// turns false.
    /// </summary>
    class SumWorker : PxWorkerThread
    {
        /// <summary>
        /// Sum is never reset, so a second run would add to the earlier total.
        /// </summary>
        public int Sum;
        protected override void OnRun(object obj)
        {
            for (int i = 1; i <= (int)obj && RunningEnabled; i++) { Sum += i; }
        }
    }

    /// <summary>
    /// Has only public string fields, because the colour and font arrive already converted.
    /// </summary>
    public class Look
    {
        public string Name;
        public string Back;
        public string Font;
    }
}
