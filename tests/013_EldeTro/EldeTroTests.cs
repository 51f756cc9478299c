/*
 * Tests the CANopen and EtherCAT configuration path. EDS device files are read into device
 * descriptions and a devices folder, node settings with PDOs and parameters are saved and loaded
 * as XML, and the node manager lays out addresses and writes .cop files that three separate .cop
 * readers turn into the binary CAN block. A .PxE parser yields the EtherCAT block, and the last
 * test checks that both blocks land in the built image right after its header. Files go to
 * temporary paths and are deleted by the test that made them.
 */
using System.IO;
using System;
using System.Linq;
using EvvaTo;
using EldeTro.CANOpen;
using EldeTro.CANOpen.COP;
using EldeTro.CANOpen.DeviceInfo;
using EldeTro.CANOpen.DeviceInfo.EDS;
using EldeTro.CANOpen.Lib;
using EldeTro.Ethercat;
using VTB2.Tests.Builder;
using Xunit;
using ProtocollsCANOpen = Velrazo.Protocolls.HW.CANOpen.CANOpenManager;

namespace VTB2.Tests.EldeTroTests
{
    /// <summary>
    /// One class, so the tests that touch the shared devices store run one after another.
    /// </summary>
    public class EldeTroTests
    {
        /// <summary>
        /// EDS sections reused by the tests: file info, device info with granularity 8 and one
        /// receive and two transmit PDOs, and one read-only, mappable object at index 0x6000
        /// subindex 1.
        /// </summary>
        const string FileInfo = "[FileInfo]\nFileName=demo_io.eds\n";
        const string DeviceInfo = "[DeviceInfo]\nVendorName=Demo\nGranularity=8\nNrOfRXPDO=1\nNrOfTXPDO=2\n";
        const string Objects = "[6000sub1]\nParameterName=Inputs\nAccessType=ro\nPDOMapping=1\n";

        /// <summary>
        /// Minimal device for the manager: a flag telling whether its CANopen configuration is
        /// used, and its node data.
        /// </summary>
        class Device : IVTBCANOpenInfo
        {
            public bool IsCANOpenCfgEnabled { get; set; }
            public VTBObjectCANOpenNodeData CANOpenData { get; set; }
        }

        static string Write(string dir, string name, string text)
        {
            Directory.CreateDirectory(dir);
            string f = Path.Combine(dir, name);
            File.WriteAllText(f, text);
            return f;
        }

        static string TempDir()
        {
            // A random name under the temp folder keeps tests apart; the folder is made only when
            // Write first runs.
            return Path.Combine(Path.GetTempPath(), "eldetro_" + Path.GetRandomFileName());
        }

        /// <summary>
        /// Adds to the node one PDO mapping a single object named V, the index in hex, an
        /// underscore and the subindex, so 0x6000 subindex 1 gives V6000_1. dim is a size in bytes
        /// that the CAN block writes in bits, so 1 becomes 8.
        /// </summary>
        static VTBObjectCANOpenPDO AddPdo(VTBObjectCANOpenNodeData n, PDOType type, int id, PDOModality mode, int index, int sub, int dim)
        {
            VTBObjectCANOpenPDO pdo = new VTBObjectCANOpenPDO { PdoType = type, Id = id, Mode = mode };
            VTBObjectCANOpenData d = pdo.Nmap.AddNew();
            d.Name = "V" + index.ToString("X") + "_" + sub;
            d.Index = index;
            d.Subindex = sub;
            d.Dimension = dim;
            n.PDOs.Add(pdo);
            return pdo;
        }

        [Fact]
        public void EdsReadAndDevicesFolder()
        {
            string dir = TempDir();
            string eds = Write(dir, "demo_io.eds", FileInfo + DeviceInfo + Objects);
            Write(dir, "noinfo.eds", FileInfo + Objects);

            // The reader takes FileName, VendorName and Granularity from the two info sections and
            // the object's index and subindex from its [6000sub1] section header.
            VTBCANOpenDeviceFile f = new CANOpenEdsReader().LoadFile(eds);
            Assert.Equal("demo_io.eds", f.FileName);
            Assert.Equal("Demo", f.Vendor);
            Assert.Equal(8, f.GranularityValue);
            VTBCANOpenDeviceObject o = f.FindFromData(0x6000, 1);
            Assert.Equal("Inputs", o.ParameterName);
            Assert.Equal(ObjectAccesType.oatRO, o.AccessType);
            Assert.True(o.PDOMapping);

            VTBObjectCANOpenNodeData node = new VTBObjectCANOpenNodeData();
            f.SetObjectCANOpenData(node);
            // The device counts of one RX and two TX PDOs yield PDOs named TX1, TX2 and RX1,
            // transmit ones first.
            Assert.Equal("TX1 TX2 RX1", string.Join(" ", node.PDOs.ConvertAll(p => p.Name)));

            VTBCANOpenDevicesDefinitionsManager defs = VTBCANOpenDevicesDefinitionsManager.Instance;
            // Loading the folder keys files by vendor in upper case, so Demo becomes DEMO;
            // noinfo.eds, lacking device info, is not added, and lookup by file name is in upper
            // case too.
            defs.LoadDefs(dir);
            Assert.Single(defs["DEMO"].Files);
            Assert.NotNull(defs.FindDefinitionsData("DEMO_IO.EDS"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void EdsWithoutFileInfoOrDeviceInfoIsRejected()
        {
            string dir = TempDir();
            CANOpenEdsReader reader = new CANOpenEdsReader();
            // FileInfo and DeviceInfo are both required: dropping either one, or naming a file
            // that does not exist, gives null rather than an exception.
            Assert.Null(reader.LoadFile(Write(dir, "a.eds", FileInfo + Objects)));
            Assert.Null(reader.LoadFile(Write(dir, "b.eds", DeviceInfo + Objects)));
            Assert.Null(reader.LoadFile(Path.Combine(dir, "missing.eds")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void EdsEntriesWithSpacesOrWithoutValueAreRead()
        {
            string dir = TempDir();
            // Spaces around = are trimmed and a line with no = is skipped, so ParameterName still
            // reads Inputs and PDOMapping 0 gives false.
            VTBCANOpenDeviceFile f = new CANOpenEdsReader().LoadFile(Write(dir, "s.eds", FileInfo + DeviceInfo + "[6000sub1]\nParameterName = Inputs\nDefaultValue\nAccessType = ro\nPDOMapping = 0\n"));
            // The folder is gone before the checks, which run on the loaded object alone.
            Directory.Delete(dir, true);
            VTBCANOpenDeviceObject o = f.FindFromData(0x6000, 1);
            Assert.Equal("Inputs", o.ParameterName);
            Assert.Equal(ObjectAccesType.oatRO, o.AccessType);
            Assert.False(o.PDOMapping);
        }

        [Fact]
        public void NodeXmlRoundTrip()
        {
            // The description holds XML-special characters, so the round trip shows they are
            // escaped and restored.
            VTBCANOpenFileLib lib = new VTBCANOpenFileLib { Version = "2", Description = "I/O <node>" };
            VTBObjectCANOpenNodeData n = lib.NodeData;
            n.Node = 7;
            n.EdsFile = "demo_io.eds";
            n.CfgTimeout.Ripetitions = "5";
            n.CfgTimeout.Timeout = "250";
            VTBObjectCANOpenPDO pdo = AddPdo(n, PDOType.RX, 2, PDOModality.Slow, 0x6200, 0x11, 16);
            pdo.Pcfg.Flags = 0x0E;
            pdo.Pcfg.Inh_Time = 10;
            pdo.Pcfg.Event_Time = 0x1F4;
            pdo.Nmap[0].ObjectName = "Outputs";
            // Recomputes COB-IDs from the node number; for RX PDO 2 on node 7 the CANopen default
            // is 0x300 + 7 = 0x307, checked after loading.
            n.PDOs.UpdateCobIds(n.Node);
            VTBObjectCANOpenParameter par = n.Parameters.AddNew();
            par.Index = 0x1800;
            par.Subindex = 0x10;
            par.Dimension = 2;
            par.Value = 0x1234;
            par.IsHexadecimal = true;

            // Comparing ToString(null) of both nodes checks the timeout, PDO config and parameter
            // in one comparison.
            string file = Path.GetTempFileName();
            lib.Save(file);
            VTBCANOpenFileLib back = new VTBCANOpenFileLib();
            back.Load(file);
            File.Delete(file);

            Assert.Equal("2", back.Version);
            Assert.Equal("I/O <node>", back.Description);
            Assert.Equal("demo_io.eds", back.NodeData.EdsFile);
            Assert.Equal("Outputs", back.NodeData.PDOs[0].Nmap[0].ObjectName);
            Assert.Equal(0x307, back.NodeData.PDOs[0].CobId);
            Assert.Equal(n.ToString(null), back.NodeData.ToString(null));
        }

        [Fact]
        public void PdoCopyFromCopiesTheSource()
        {
            VTBObjectCANOpenNodeData n = new VTBObjectCANOpenNodeData();
            AddPdo(n, PDOType.TX, 1, PDOModality.Fast, 0x6000, 1, 1);
            VTBObjectCANOpenPDOCollection copy = new VTBObjectCANOpenPDOCollection();
            // The copy holds the same mapping in PDO objects of its own.
            copy.CopyFrom(n.PDOs);
            Assert.Equal(0x6000, copy[0].Nmap[0].Index);
            Assert.NotSame(n.PDOs[0], copy[0]);
        }

        [Fact]
        public void CopWrittenByManagerLoadsAndSizesAsComputed()
        {
            // Node 5 comes first in the list but node 3 first in the .cop (sorted).
            VTBObjectCANOpenNodeData n5 = new VTBObjectCANOpenNodeData { Node = 5 };
            AddPdo(n5, PDOType.TX, 1, PDOModality.Fast, 0x6401, 2, 2);
            VTBObjectCANOpenParameter hb = n5.Parameters.AddNew();
            hb.Index = 0x1017;
            hb.Dimension = 2;
            hb.Value = 500;
            VTBObjectCANOpenNodeData n3 = new VTBObjectCANOpenNodeData { Node = 3 };
            VTBObjectCANOpenPDO man = AddPdo(n3, PDOType.TX, 1, PDOModality.Manual, 0x6000, 17, 1);
            man.Pcfg.Flags = 0x0A;
            man.Pcfg.Comm = 0xFF;
            man.Pcfg.Event_Time = 100;
            AddPdo(n3, PDOType.RX, 1, PDOModality.Disabled, 0x6200, 1, 1);
            AddPdo(n3, PDOType.TX, 2, PDOModality.NotConfigured, 0x6000, 2, 1);
            VTBObjectCANOpenParameter par = n3.Parameters.AddNew();
            par.Index = 0x1800;
            par.Subindex = 0x10;
            par.Dimension = 2;
            par.Value = 0x1234;
            par.IsHexadecimal = true;
            n3.PDOs.UpdateCobIds(3);
            n5.PDOs.UpdateCobIds(5);

            VTBObjectCANOpenManager mng = new VTBObjectCANOpenManager();
            mng.AddObject(new Device { IsCANOpenCfgEnabled = true, CANOpenData = n5 });
            mng.AddObject(new Device { IsCANOpenCfgEnabled = true, CANOpenData = n3 });
            // Node 9's configuration is off, so only nodes 5 and 3 are laid out and written.
            mng.AddObject(new Device { IsCANOpenCfgEnabled = false, CANOpenData = new VTBObjectCANOpenNodeData { Node = 9 } });
            int addr = 200;
            // Starting at 200, the manager gives each node its address and returns the total size,
            // moving addr past the block to 200 + size.
            int size = mng.CalculateCANOpenAddr(ref addr);
            Assert.Equal(200 + size, addr);
            // Node 3 sits at 200 since nodes are sorted; node 5 follows at an address the manager
            // chose, read back from StartAddr.
            Assert.Equal("\nCANOPEN_CFG_NODE_5 as " + n5.StartAddr + "\nCANOPEN_CFG_NODE_3 as 200", mng.GetDefineVars());
            string cop = Path.GetTempFileName();
            mng.CreateCopFile(cop);

            CANOpenDataGenerator gen = new CANOpenDataGenerator();
            Assert.True(gen.LoadCOPFile(cop));
            // Only two nodes reach the .cop; Nodi[0] is node 3, with mapped subindex 17 and
            // parameter subindex 0x10 = 16 holding 0x1234, and Nodi[1] is node 5 with its 0x1017
            // value 500.
            Assert.Equal(2, gen.NNodi);
            Assert.Equal(17, gen.Nodi[0].Pdo[0].Mappa[0].SUB_IDX);
            Assert.Equal(16, gen.Nodi[0].Para[0].SUB_IDX);
            Assert.Equal(0x1234, gen.Nodi[0].Para[0].VALO);
            Assert.Equal(500, gen.Nodi[1].Para[0].VALO);
            int a = 200;
            MemoryStream ms = new MemoryStream();
            // Filling the block from address 200 gives the size the manager computed and gives
            // node 5 the same start address.
            Assert.Equal(size, gen.RiempiDatiCan(new BinaryWriter(ms), gen.NNodi, ref a));
            Assert.Equal(n5.StartAddr, gen.Nodi[1].ADDNODO);
            // Node 3, TX1 Manual: id, COB-ID 0x183, mode 0x60, PCFG, COMM, EVENT_TIME 100, NMAP 1,
            // then index 0x6000, subindex 17, 8 bits.
            byte[] block = ms.ToArray();
            Assert.Equal(size, block.Length);
            Assert.Equal(new byte[] { 1, 0x83, 0x01, 0x60, 0x0A, 0xFF, 100, 0, 1, 0x00, 0x60, 17, 8 }, block.Take(13));

            // A second .cop reader loads the same file and, given a null writer, still returns the
            // same size.
            ProtocollsCANOpen p = new ProtocollsCANOpen();
            Assert.True(p.LoadCOPFile(cop));
            Assert.Equal(17, p.Nodi[0].Pdo[0].Mappa[0].SUB_IDX);
            Assert.Equal(16, p.Nodi[0].Para[0].SUB_IDX);
            int b = 200;
            Assert.Equal(size, p.RiempiDatiCan(null, p.NNodi, ref b));
            File.Delete(cop);
        }

        /// <summary>
        /// A .cop written by the manager, with a mapped index and a 4-byte parameter value above
        /// 0x7FFF, loaded into a generator that read another file before, gives its block alone.
        /// </summary>
        [Fact]
        public void SecondCopWithWideIndexAndValueGivesItsOwnBlock()
        {
            VTBObjectCANOpenNodeData n = new VTBObjectCANOpenNodeData { Node = 2 };
            AddPdo(n, PDOType.TX, 1, PDOModality.Slow, 0xA000, 1, 1);
            VTBObjectCANOpenParameter par = n.Parameters.AddNew();
            par.Index = 0x2000;
            par.Dimension = 4;
            par.Value = 0x12345678;
            par.IsHexadecimal = true;
            n.PDOs.UpdateCobIds(2);
            VTBObjectCANOpenManager mng = new VTBObjectCANOpenManager();
            mng.AddObject(new Device { IsCANOpenCfgEnabled = true, CANOpenData = n });
            string cop = Path.GetTempFileName();
            // A different .cop with a node 3 is loaded first, then the manager overwrites the same
            // path and the generator loads it again.
            File.WriteAllText(cop, "NODO,3\nPDO,RX,1\nMODO,FAST\nBYTE,4\nNMAP,0\nNPAR,1\nOBJ,h1017,0\nNBYTE,2\nVAL,500\n");
            CANOpenDataGenerator gen = new CANOpenDataGenerator();
            Assert.True(gen.LoadCOPFile(cop));
            mng.CreateCopFile(cop);
            Assert.True(gen.LoadCOPFile(cop));
            File.Delete(cop);

            int a = 0;
            MemoryStream ms = new MemoryStream();
            gen.RiempiDatiCan(new BinaryWriter(ms), gen.NNodi, ref a);
            // The block holds node 2's data only; nothing of the first file remains.
            Assert.Equal("01-82-01-10-00-01-00-A0-01-08-00-01-00-20-00-04-78-56-34-12", BitConverter.ToString(ms.ToArray()));
        }

        /// <summary>
        /// Inhibit and event times and a parameter index above 0x7FFF, as the manager writes them,
        /// load in the .cop readers of 013, 003 and 009 and reach the block as two bytes each.
        /// </summary>
        [Fact]
        public void CopWithTimesAndParameterIndexAbove7FFFLoadsInEachReader()
        {
            VTBObjectCANOpenNodeData n = new VTBObjectCANOpenNodeData { Node = 2 };
            VTBObjectCANOpenPDO pdo = AddPdo(n, PDOType.TX, 1, PDOModality.Slow, 0x6000, 1, 1);
            pdo.Pcfg.Flags = 0x0C;
            // Inhibit time 0x8000, event time 40000 and parameter index 0xA000 each exceed 0x7FFF,
            // the largest signed 16-bit value.
            pdo.Pcfg.Inh_Time = 0x8000;
            pdo.Pcfg.Event_Time = 40000;
            VTBObjectCANOpenParameter par = n.Parameters.AddNew();
            par.Index = 0xA000;
            par.Dimension = 1;
            n.PDOs.UpdateCobIds(2);
            VTBObjectCANOpenManager mng = new VTBObjectCANOpenManager();
            mng.AddObject(new Device { IsCANOpenCfgEnabled = true, CANOpenData = n });
            string cop = Path.GetTempFileName();
            mng.CreateCopFile(cop);
            CANOpenDataGenerator gen = new CANOpenDataGenerator();
            ProtocollsCANOpen p = new ProtocollsCANOpen();
            // This reader's type shares its name with another manager, so it is spelled out in
            // full.
            EvvaTo.Protocols.CANOpen.CANOpenManager e = new EvvaTo.Protocols.CANOpen.CANOpenManager();
            Assert.True(gen.LoadCOPFile(cop));
            Assert.True(p.LoadCOPFile(cop));
            Assert.True(e.LoadCOPFile(cop));
            File.Delete(cop);

            MemoryStream[] blocks = { new MemoryStream(), new MemoryStream(), new MemoryStream() };
            int a = 0, b = 0, c = 0;
            gen.RiempiDatiCan(new BinaryWriter(blocks[0]), gen.NNodi, ref a);
            p.RiempiDatiCan(new BinaryWriter(blocks[1]), p.NNodi, ref b);
            e.RiempiDatiCan(new BinaryWriter(blocks[2]), e.NNodi, ref c);
            // All three readers must give the same bytes from one file.
            foreach (MemoryStream ms in blocks)
                Assert.Equal("01-82-01-10-0C-00-80-40-9C-01-00-60-01-08-00-01-00-A0-00-01-00", BitConverter.ToString(ms.ToArray()));
        }

        [Fact]
        public void PxeGivesTheEthercatBlock()
        {
            // As 010 saves it: slave lines end in "\n", the rest in "\r\n".
            string pxe = "#SLAVES#\r\n0xE,0x0,0xE9,0x3,0x0,0x0,0x2,0x0,0x0,0x0,0x1,0x0,0x0,0x0,0x0,0x0,\n0xFF,0xFF\r\n#ENDSLAVES#\r\n"
                + "#INIT_CMD#\r\n0x2,0x0,0x80,0xA,\r\n0xFF,0xFF\r\n#ENDINIT_CMD#\r\n"
                + "#VAR_INPUT#\r\nIN0\r\n#ENDVAR_INPUT#\r\n#VAR_OUTPUT#\r\nOUT0\r\n#ENDVAR_OUTPUT#\r\n"
                + "#DIMENSION#\r\n4\r\n#END_DIMENSION#\r\n#CODE#\r\nec_process_data(7,0,4,OUT+0,IN+0,1)\r\n#ENDCODE#"
                + "\r\n#CODE INIT TASK#\r\nsystem_utility(202,3,TAUMICRO*0*1000,0)\r\n#END CODE INIT TASK#\r\n";
            string file = Path.GetTempFileName();
            File.WriteAllText(file, pxe);
            VTBPxeFileParser parser = new VTBPxeFileParser();
            Assert.True(parser.Load(file));
            File.Delete(file);
            // Each section's lines are kept as Data entries of its record: DIMENSION holds 4 and
            // the init-task code one line.
            Assert.Equal("4", parser.Records[VTBPxeFileParser.DIMENSION_REC].Data[0]);
            Assert.Single(parser.Records[VTBPxeFileParser.TASKPLC_INIT_CODE_REC].Data);

            // Each 0x value becomes one byte: 16 slave bytes, the 0xFF,0xFF end mark, 4 init bytes
            // and a second end mark make 24, so StartAddress keeps 100 and addr moves to 124.
            int addr = 100;
            MemoryStream ms = new MemoryStream();
            Assert.Equal(24, parser.RiempiDatiEthercat(new BinaryWriter(ms), ref addr));
            Assert.Equal(100, parser.StartAddress);
            Assert.Equal(124, addr);
            byte[] block = ms.ToArray();
            Assert.Equal(new byte[] { 0x0E, 0, 0xE9, 3 }, block.Take(4));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 2, 0, 0x80, 0x0A, 0xFF, 0xFF }, block.Skip(16));
        }

        [Fact]
        public void PxeWithABadByteFailsTheBlock()
        {
            string file = Path.GetTempFileName();
            // 0xG0 is not hex; Load accepts the text and the error appears only when the block is
            // built, as a FormatException.
            File.WriteAllText(file, "#SLAVES#\r\n0x5,0xG0,0x3\r\n#ENDSLAVES#\r\n#INIT_CMD#\r\n0xFF,0xFF\r\n#ENDINIT_CMD#\r\n");
            VTBPxeFileParser parser = new VTBPxeFileParser();
            Assert.True(parser.Load(file));
            File.Delete(file);
            int addr = 0;
            Assert.Throws<FormatException>(() => parser.RiempiDatiEthercat(new BinaryWriter(new MemoryStream()), ref addr));
        }

        /// <summary>
        /// A .cop written by the manager (read by 009's own reader) and a .PxE as 010 writes it,
        /// named in the build configuration, sit in the image right after the header, CAN first;
        /// the code start written to mem.cfg is where pagina1 sits, past both blocks.
        /// </summary>
        [Fact]
        public void CopAndPxeReachTheImageAfterTheHeader()
        {
            // The project folder from the build tests holds the config file, and the .cop, .PxE
            // and build output are written beside it.
            string cfgFile = PxBuildLinkTests.MakeProject("ARM", 1, "LABEL $INIT\r\nRETURN\r\nLABEL $TASK\r\nRETURN\r\n");
            string dir = Path.GetDirectoryName(cfgFile);
            VTBObjectCANOpenNodeData n = new VTBObjectCANOpenNodeData { Node = 4 };
            AddPdo(n, PDOType.TX, 1, PDOModality.Slow, 0x6000, 1, 8);
            AddPdo(n, PDOType.RX, 1, PDOModality.Fast, 0x6200, 1, 8);
            n.PDOs.UpdateCobIds(4);
            VTBObjectCANOpenManager mng = new VTBObjectCANOpenManager();
            mng.AddObject(new Device { IsCANOpenCfgEnabled = true, CANOpenData = n });
            int a = 0;
            // a is left past the CAN block here and carries on unchanged into the rebuild of the
            // expected blocks below.
            mng.CalculateCANOpenAddr(ref a);
            string cop = Path.Combine(dir, "net.cop");
            mng.CreateCopFile(cop);
            string pxe = Write(dir, "net.PxE", "#SLAVES#\r\n0x5,0x0,0xE9,0x3,0x80,\n0xFF,0xFF\r\n#ENDSLAVES#\r\n"
                + "#INIT_CMD#\r\n0xFF,0xFF\r\n#ENDINIT_CMD#\r\n");
            // The config names both protocols and both files, with one CAN node, so the build
            // emits both blocks.
            PxBuildFileManager cfg = PxBuildFileManager.Load(cfgFile);
            cfg.CANOpenProtocollName = "CANOPEN";
            cfg.CanopenFile = cop;
            cfg.nNodi = 1;
            cfg.EthercatProtocollName = "ETHERCAT";
            cfg.EthercatFile = pxe;
            cfg.Save(cfgFile);
            Assert.True(new PxBuild().Generate(cfgFile));

            // The expected bytes are rebuilt with the same readers into one stream, CAN block
            // first, then EtherCAT, matching the image order.
            CANOpenDataGenerator gen = new CANOpenDataGenerator();
            Assert.True(gen.LoadCOPFile(cop));
            MemoryStream blocks = new MemoryStream();
            gen.RiempiDatiCan(new BinaryWriter(blocks), gen.NNodi, ref a);
            VTBPxeFileParser parser = new VTBPxeFileParser();
            Assert.True(parser.Load(pxe));
            parser.RiempiDatiEthercat(new BinaryWriter(blocks), ref a);
            byte[] expected = blocks.ToArray();
            // 22 CAN bytes plus 9 EtherCAT bytes: the slave line's 5 values, its end mark and the
            // init end mark.
            Assert.Equal(22 + 9, expected.Length);

            // Header: three 21-byte table records, then 23 bytes of memory and timing records.
            byte[] bin = File.ReadAllBytes(Path.Combine(dir, "prj.bin"));
            // 3 × 21 + 23 = 86, so the blocks start at offset 86.
            Assert.Equal(expected, bin.Skip(86).Take(expected.Length));
            // 86 + 31 is odd: one pad byte keeps pagina1 (table slot 1) even.
            int code = BitConverter.ToInt32(bin, 22);
            Assert.Equal(86 + 31 + 1, code);
            // mem.cfg gives the code start plus 0x10000 as eight hex digits: 118 gives 0x00010076.
            Assert.StartsWith("CODE    0x" + (0x10000 + code).ToString("X8") + " ", File.ReadAllText(Path.Combine(dir, "mem.cfg")));
            Directory.Delete(dir, true);
        }
    }
}
