/*
 * Runs the CANopen configuration steps in order: load the EDS definitions, fill a node from one of
 * them, save it as XML and reload it. The reloaded node is then handed to the manager, which lays
 * out the addresses and writes the .cop file. Device is the object the manager receives, and it
 * only exposes the node data and reports CANopen as enabled. The manager works on the node read
 * back from node5.xml, not on the one built in memory.
 */
using System;
using System.IO;
using EldeTro.CANOpen;
using EldeTro.CANOpen.DeviceInfo;
using EldeTro.CANOpen.Lib;

namespace EldeTroExample
{
    /// <summary>
    /// The caller's part of a CANopen configuration: one device object that carries a node.
    /// </summary>
    class Device : IVTBCANOpenInfo
    {
        public bool IsCANOpenCfgEnabled { get { return true; } }
        public VTBObjectCANOpenNodeData CANOpenData { get; set; }
    }

    /// <summary>
    /// Reads eds/demo_io.eds, makes node 5 with a TX and an RX PDO and one parameter, saves and
    /// reloads the node XML, writes the .cop through the manager and prints the defines.
    /// Usage: EldeTroExample [outFolder]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // An output folder given as the first argument replaces the program folder.
            string outDir = args.Length > 0 ? args[0] : baseDir;
            Directory.CreateDirectory(outDir);

            VTBCANOpenDevicesDefinitionsManager defs = VTBCANOpenDevicesDefinitionsManager.Instance;
            // Definitions are loaded from the eds subfolder, then one file is looked up by name.
            defs.LoadDefs(Path.Combine(baseDir, "eds"));
            VTBCANOpenDeviceFile eds = defs.FindDefinitionsData("demo_io.eds");
            Console.WriteLine("EDS: {0} by {1}, {2} TX / {3} RX PDO", eds.FileName, eds.Vendor, eds.NumberOfTXPDO, eds.NumberOfRXPDO);

            VTBObjectCANOpenNodeData node = new VTBObjectCANOpenNodeData();
            node.Node = 5;
            // Node is set to 5 before the EDS fills in the node's data, including the PDOs the
            // loop below goes through.
            eds.SetObjectCANOpenData(node);
            foreach (VTBObjectCANOpenPDO pdo in node.PDOs)
            {
                pdo.Mode = PDOModality.Fast;
                VTBObjectCANOpenData d = pdo.Nmap.AddNew();
                d.Name = pdo.PdoType == PDOType.TX ? "InputsNode5" : "OutputsNode5";
                // 0x6000 and 0x6200 are the digital input and output objects of the CiA 401 device
                // profile; each PDO maps one byte at subindex 1.
                d.Index = pdo.PdoType == PDOType.TX ? 0x6000 : 0x6200;
                d.Subindex = 1;
                d.Dimension = 1;
            }
            // In the CANopen predefined set, node 5's first TX PDO is 0x180 + 5 = 0x185 and its
            // first RX PDO is 0x200 + 5 = 0x205.
            node.PDOs.UpdateCobIds(node.Node);
            VTBObjectCANOpenParameter par = node.Parameters.AddNew();
            par.Name = "Heartbeat";
            // 0x1017 is the producer heartbeat time, a 16-bit value in milliseconds, which fits
            // Dimension 2, and 500 means one heartbeat every 500 ms.
            par.Index = 0x1017;
            par.Dimension = 2;
            par.Value = 500;

            string lib = Path.Combine(outDir, "node5.xml");
            VTBCANOpenFileLib file = new VTBCANOpenFileLib();
            file.Version = "1";
            file.Description = "Demo node";
            file.NodeData = node;
            file.Save(lib);
            VTBCANOpenFileLib loaded = new VTBCANOpenFileLib();
            // A separate instance loads the saved file, so the counts printed come from the XML
            // rather than from node.
            loaded.Load(lib);
            Console.WriteLine("Node XML: {0}, node {1}, {2} PDOs, {3} parameters", lib, loaded.NodeData.Node, loaded.NodeData.PDOs.Count, loaded.NodeData.Parameters.Count);

            VTBObjectCANOpenManager manager = new VTBObjectCANOpenManager();
            manager.AddObject(new Device { CANOpenData = loaded.NodeData });
            int addr = 0;
            // addr starts at 0 and is passed by ref so the manager can move it, and the returned
            // value is printed as the CAN block size.
            int size = manager.CalculateCANOpenAddr(ref addr);
            string cop = Path.Combine(outDir, "demo.cop");
            manager.CreateCopFile(cop);
            Console.WriteLine(".cop: {0}, CAN block {1} bytes", cop, size);
            Console.Write(File.ReadAllText(cop));
            Console.WriteLine("Defines:{0}", manager.GetDefineVars());
        }
    }
}
