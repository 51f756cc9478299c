/*
 * Drives PxDataManager over TCP against an NgBoard listening on a free loopback port. The tests
 * check typed reads and writes, a read whose reply arrives in pieces, the serial length limit,
 * block download events, the flash sequence, CallIfs, parameter reads and a failed connect. Each
 * test gets a new board and a connected manager, and Dispose closes the manager before stopping
 * the board. Assertions read the board's Memory, Flash and AutostartAddr directly, so they check
 * what reached the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NgBoardStub;
using Velrazo.NGManager;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    /// <summary>PxDataManager against the stand-in board on a free loopback port.</summary>
    public class PxDataManagerTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which board.Port then reports.
        /// </summary>
        private NgBoard board = new NgBoard(0).Start();
        private PxDataManager dm;

        public PxDataManagerTests()
        {
            // The manager sends its block events through the context of the thread that makes it
            // (a form's, in a host); here it is made on a thread with none.
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            dm = new PxDataManager { IpAddr = "127.0.0.1", IPPort = board.Port };
            // Restored straight away, so only the manager's creation runs without a context.
            SynchronizationContext.SetSynchronizationContext(old);
            dm.Connect();
        }

        public void Dispose()
        {
            dm.Close();
            board.Stop();
        }

        [Fact]
        public void TypedWritesReadBack()
        {
            dm.WriteSbyte(0x10, -5);
            dm.WriteByte(0x11, 250);
            dm.WriteInt16(0x12, -30000);
            dm.WriteUint16(0x14, 60000);
            dm.WriteInt32(0x18, -2000000000);
            dm.WriteInt32(0x1C, unchecked((int)4000000000u));	// no WriteUint32: a uint32 goes out through WriteInt32
            dm.WriteDouble(0x20, -1.5e-3);
            Assert.Equal(-5, dm.ReadSbyte(0x10));
            Assert.Equal(250, dm.ReadByte(0x11));
            Assert.Equal(-30000, dm.ReadInt16(0x12));
            Assert.Equal(60000, dm.ReadUint16(0x14));
            Assert.Equal(-2000000000, dm.ReadInt32(0x18));
            // Read as a uint32, the same four bytes give 4000000000 again.
            Assert.Equal(4000000000, dm.ReadUint32(0x1C));
            Assert.Equal(-1.5e-3, dm.ReadDouble(0x20));

            // The array variants move 3 bytes, 3 int16 and 2 int32, and each array is compared
            // element by element.
            dm.WriteCharMemory(0x100, 3, new byte[] { 1, 2, 255 });
            dm.WriteIntMemory(0x200, 3, new short[] { 1, -2, 0x1234 });
            dm.WriteInt32Memory(0x300, 2, new[] { 0x12345678, -7 });
            Assert.Equal(new byte[] { 1, 2, 255 }, dm.ReadCharMemory(0x100, 3));
            Assert.Equal(new short[] { 1, -2, 0x1234 }, dm.ReadIntMemory(0x200, 3));
            Assert.Equal(new[] { 0x12345678, -7 }, dm.ReadInt32Memory(0x300, 2));
        }

        [Fact]
        public void ReadReplyInSegmentsIsReadWhole()
        {
            dm.WriteInt32Memory(0x300, 2, new[] { 0x12345678, -7 });
            // The board now sends the 8-byte reply in pieces of 3, 3 and 2 bytes, 20 ms apart; the
            // manager must keep reading until all 8 bytes have arrived.
            board.ReplySegment = 3;
            Assert.Equal(new[] { 0x12345678, -7 }, dm.ReadInt32Memory(0x300, 2));
        }

        [Fact]
        public void SerialReadsStopAtWhatTheLengthByteCarries()
        {
            // No connection is made: these reads ask for 256, 128 × 2 = 256 and 64 × 4 = 256
            // bytes, more than a length byte (at most 255) can carry, and are rejected before
            // anything is sent.
            var serial = new PxDataManager { PortType = PxDataManager.TpcCon.RS232 };
            foreach (Action read in new Action[] { () => serial.ReadCharMemory(0, 256), () => serial.ReadIntMemory(0, 128), () => serial.ReadInt32Memory(0, 64) })
            {
                Assert.Equal("MAX LEN DATA", Assert.Throws<Exception>(read).Message);
            }
        }

        [Fact]
        public void BulkDownloadRaisesBlockEventsAndLandsInMemory()
        {
            var tx = new List<int>();
            TxBlock end = null;
            dm.OnTxBlock += (s, e) => tx.Add(e.PercentTx);
            dm.OnEndBlock += (s, e) => end = e;
            int[] data = Enumerable.Range(0, 600).Select(i => i * 1000 - 7).ToArray();
            // A copy is passed, so the expected values stay intact whatever the call does with its
            // array.
            dm.PuthEthBlock(0x1000, (int[])data.Clone(), data.Length);

            // 600 int32 make 2400 bytes; these are the progress percentages reported, and the end
            // event counts all 2400 bytes.
            Assert.Equal(new[] { 42, 85, 100, 100 }, tx);
            Assert.Equal(2400, end.TotalBytes);
            // Reads each value straight from board memory, four little-endian bytes per value
            // starting at 0x1000.
            Assert.Equal(data, Enumerable.Range(0, 600).Select(i => BitConverter.ToInt32(board.Memory, 0x1000 + i * 4)));
        }

        [Fact]
        public void FlashSequenceStoresBytesAndReportsOverflow()
        {
            dm.OpenDeviceFlash(0x40);
            // The board advances its flash position after each write, so the two writes land back
            // to back from 0x40 to 0x44.
            dm.WriteFlash(3, new byte[] { 9, 8, 7 });
            dm.WriteFlash(2, new byte[] { 6, 5 });
            dm.CloseDeviceFlash();
            dm.AutostartFlashPgm(0x40);
            // The board sends no reply to autostart; this round trip on the same link ensures the
            // board has handled it before AutostartAddr is checked.
            dm.ReadByte(0);
            Assert.Equal(new byte[] { 9, 8, 7, 6, 5 }, board.Flash.Skip(0x40).Take(5));
            Assert.Equal(0x40, board.AutostartAddr);

            // After CloseDeviceFlash, the manager refuses flash writes until the flash is opened
            // again.
            Assert.Equal("DEVICE NOT OPEN", Assert.Throws<Exception>(() => dm.WriteFlash(1, new byte[1])).Message);
            // With one byte left in Flash, a 2-byte write does not fit, so the board answers
            // status 3 and the manager throws its overflow error.
            dm.OpenDeviceFlash(board.Flash.Length - 1);
            Assert.Equal("ERROR OVERFLOAW FLASH", Assert.Throws<Exception>(() => dm.WriteFlash(2, new byte[2])).Message);
        }

        [Fact]
        public void CallIfsAndReadParameter()
        {
            // Two 32-bit little-endian words, 40 and 2, in one 8-byte array; the board replies
            // with their sum, 42.
            byte[] par = BitConverter.GetBytes(40L + (2L << 32));
            Assert.Equal(42, BitConverter.ToInt32(dm.CallIfs(0x4000, 4, 2, par, new byte[] { 4, 4 }), 0));

            // With base 0x2000, parameter 3 is read as a 4-byte value from 0x2000 + 3 × 4 =
            // 0x200C.
            dm.AddrBaseParameters = 0x2000;
            dm.WriteInt32(0x2000 + 3 * 4, -1500);
            Assert.Equal(-1500, dm.ReadParameter(3));
            // With UInt each parameter takes 2 bytes, so parameter 5 is at 0x2000 + 5 × 2 =
            // 0x200A, and 65000 comes back unsigned.
            dm.ParameterDataSize = PxDataManager.DataSize.UInt;
            dm.WriteUint16(0x2000 + 5 * 2, 65000);
            Assert.Equal(65000, dm.ReadParameter(5));
        }

        [Fact]
        public void ConnectToClosedPortFailsWithManagersError()
        {
            // Binds port 0 and stops at once, leaving a port number with no listener.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var other = new PxDataManager { IpAddr = "127.0.0.1", IPPort = port };
            // The failure must be exactly a plain Exception, not a SocketException.
            Assert.Equal(typeof(Exception), Record.Exception(() => other.Connect()).GetType());
            Assert.False(other.Connected);
        }
    }
}
