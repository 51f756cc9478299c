/*
 * Checks that CANOpenManager turns a text .cop node description into a packed CAN data block, and
 * that ValueConverter.Val parses numbers. Each .cop line is a key and a value split by a comma.
 * LoadCOPFile parses a file into the manager. RiempiDatiCan then writes the bytes through a
 * BinaryWriter and advances the address by the number of bytes written. With CompilerPath set, it
 * also leaves a BuildCANData.log hex dump in that folder. The same packing is also checked against
 * the EvvaTo builder.
 */
using System;
using System.IO;
using Velrazo.Protocolls;
using Velrazo.Protocolls.HW.CANOpen;
using Xunit;
using EvvaToCANOpen = EvvaTo.Protocols.CANOpen.CANOpenManager;

namespace VTB2.Tests.VelrazoProtocolls
{
    public class CANOpenManagerTests
    {
        /// <summary>
        /// One node with one mapped entry and one parameter. INH_TIME,10 and EVENT_TIME,64 come out
        /// as 10 00 and 64 00, so those values are read as hex, while LEN,16 comes out as 10 00, so
        /// LEN is read as decimal.
        /// </summary>
        const string Cop = "NODO,3\nPDO,RX,1\nCOB-ID,203h\nMODO,FAST\nBYTE,4\nPCFG,Eh\nCOMM,FF\nINH_TIME,10\nEVENT_TIME,64\nNMAP,1\n" +
            "VCB,speed\nOBJECT,6040h,0\nLEN,16\nNPAR,1\nOBJ,1017h,0\nNBYTE,2\nVAL,3E8\n";

        [Fact]
        public void LoadsCopFileAndPacksTheCanBlockAndItsLog()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "nodes.cop");
            File.WriteAllText(file, Cop);
            CANOpenManager manager = new CANOpenManager();
            Assert.True(manager.LoadCOPFile(file));
            Assert.Equal(1, manager.NNodi);
            Assert.Equal("speed INT", manager.Vvcb[0].nome + " " + manager.Vvcb[0].tipo);

            manager.CompilerPath = dir;
            MemoryStream block = new MemoryStream();
            int addr = 0x100;
            // 23 bytes are written and addr moves from 0x100 to 0x117. Multi-byte fields are
            // little-endian: COB-ID 203h is written as 03 02, OBJ 1017h as 17 10 and VAL 3E8 as E8
            // 03.
            Assert.Equal(23, manager.RiempiDatiCan(new BinaryWriter(block), manager.NNodi, ref addr));
            Assert.Equal(0x117, addr);
            Assert.Equal("01-03-02-24-0E-FF-10-00-64-00-01-40-60-00-10-00-01-17-10-00-02-E8-03", BitConverter.ToString(block.ToArray()));
            string[] log = File.ReadAllLines(Path.Combine(dir, "BuildCANData.log"));
            Assert.Equal("0000 - 01 03 02 24 0E FF 10 00 64 00 01 40 60 00 10 00 ", log[3]);
            Assert.Equal("0010 - 01 17 10 00 02 E8 03 ", log[4]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MalformedOrMissingCopFileFailsTheLoad()
        {
            // Covers three ways to fail: a PDO with no NODO line before it, a node count that is
            // not a number, and a file that no longer exists, which gives false rather than an
            // exception.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "PDO,RX,1\n");
            Assert.False(new CANOpenManager().LoadCOPFile(file));
            File.WriteAllText(file, "NODO,three\n");
            Assert.False(new CANOpenManager().LoadCOPFile(file));
            File.Delete(file);
            Assert.False(new CANOpenManager().LoadCOPFile(file));
        }

        /// <summary>
        /// 003's and 009's readers: a second file loaded into the same manager gives the block of
        /// that file alone, with a mapped index and a 4-byte value above 0x7FFF (009 reads a VAL
        /// without 'h' as decimal).
        /// </summary>
        [Theory]
        [InlineData(false, "VAL,12345678")]
        [InlineData(true, "VAL,h12345678")]
        public void SecondCopFileWithWideIndexAndValueGivesItsOwnBlock(bool evvaTo, string val)
        {
            string file = Path.GetTempFileName();
            CANOpenManager manager = new CANOpenManager();
            EvvaToCANOpen builder = new EvvaToCANOpen();
            // One lambda, so both readers go through the same two loads of the same path.
            Func<bool> load = () => evvaTo ? builder.LoadCOPFile(file) : manager.LoadCOPFile(file);
            File.WriteAllText(file, Cop);
            Assert.True(load());
            File.WriteAllText(file, "NODO,3\nPDO,TX,1\nCOB-ID,183h\nMODO,SLOW\nPCFG,0h\nNMAP,1\nVCB,in\nOBJECT,A000h,1\nLEN,8\nNPAR,1\nOBJ,2000h,0\nNBYTE,4\n" + val + "\n");
            // The second load replaces the first one's data. The block below holds only node 183h,
            // with OBJECT A000h sub 1 as 00 A0 01 and the 4-byte value as 78 56 34 12.
            Assert.True(load());
            File.Delete(file);

            MemoryStream block = new MemoryStream();
            int addr = 0;
            if (evvaTo) builder.RiempiDatiCan(new BinaryWriter(block), builder.NNodi, ref addr);
            else manager.RiempiDatiCan(new BinaryWriter(block), manager.NNodi, ref addr);
            Assert.Equal("01-83-01-10-00-01-00-A0-01-08-00-01-00-20-00-04-78-56-34-12", BitConverter.ToString(block.ToArray()));
        }

        [Fact]
        public void ValConvertsHexDecimalAndFractions()
        {
            // Val takes a 0x prefix as hex, trims spaces, drops the fraction without rounding
            // (12.7 gives 12) and gives 0 for text with no number.
            Assert.Equal(26, ValueConverter.Val("0x1A"));
            Assert.Equal(-5, ValueConverter.Val(" -5 "));
            Assert.Equal(12, ValueConverter.Val("12.7"));
            Assert.Equal(0, ValueConverter.Val("abc"));
        }

        /// <summary>
        /// The ValueConverter copies of 003, 009 and 013 give 0 for text without an integer part.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData(".5")]
        [InlineData("-.5")]
        public void ValGivesZeroWithoutAnIntegerPart(string text)
        {
            Assert.Equal(0, ValueConverter.Val(text));
            Assert.Equal(0, EvvaTo.Utility.ValueConverter.Val(text));
            Assert.Equal(0, EldeTro.Utils.ValueConverter.Val(text));
        }
    }
}
