// Stand-in for an NG controller board, the device that 006's PxDataManager talks to over Ethernet.
// The board is not here: this listens on 127.0.0.1 only, on the port it is given, and answers the
// manager's frames (8-byte header: command, 0, length low, length high, address little-endian) from
// arrays of its own: reads are served from Memory, writes are stored in it, the flash sequence
// (open at an offset, writes, close) fills Flash, autostart records its address, and a CallIfs
// answers the sum of its parameters taken as 32-bit little-endian words. It does not speak the
// RS232 framing. Run: NgBoard.exe <port>  (Enter stops it), or new NgBoard(port).Start() in-process.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NgBoardStub
{
	public class NgBoard
	{
		/// <summary>Flash status codes the manager knows: 0 ok, 3 overflow.</summary>
		const byte FLASH_OK = 0, FLASH_OVERFLOW = 3;

		public byte[] Memory = new byte[0x100000];
		public byte[] Flash = new byte[0x10000];
		/// <summary>Where the flash writes go: set by open, advanced by each write.</summary>
		public int FlashPos;
		public int AutostartAddr = -1;
		/// <summary>Above 0, memory reads are answered in pieces of this many bytes, 20 ms apart, as TCP may deliver them.</summary>
		public int ReplySegment;
		private TcpListener listener;

		public NgBoard(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

		/// <summary>The port listened on (the one given, or the free one chosen for port 0).</summary>
		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public NgBoard Start()
		{
			listener.Start();
			new Thread(() => {
				try {
					while (true) {
						Socket s = listener.AcceptSocket();
						new Thread(() => Serve(s)) { IsBackground = true }.Start();
					}
				} catch (SocketException) { }	// Stop
			}) { IsBackground = true }.Start();
			return this;
		}

		public void Stop() { listener.Stop(); }

		private static bool ReadAll(Socket s, byte[] buf, int len)
		{
			for (int got = 0, n; got < len; got += n)
				if ((n = s.Receive(buf, got, len - got, SocketFlags.None)) == 0)
					return false;
			return true;
		}

		/// <summary>One request after the other until the manager closes the link.</summary>
		private void Serve(Socket s)
		{
			byte[] h = new byte[8];
			try {
				while (ReadAll(s, h, 8)) {
					int len = h[2] | h[3] << 8, addr = BitConverter.ToInt32(h, 4);
					byte[] data = new byte[len];
					switch (h[0]) {
					case 0x11: case 0x13: case 0x03:	// read char / int16 / int32 memory
						Array.Copy(Memory, addr, data, 0, len);
						for (int i = 0, n = ReplySegment > 0 ? ReplySegment : len; i < len; i += n) {
							if (i > 0) Thread.Sleep(20);
							s.Send(data, i, Math.Min(n, len - i), SocketFlags.None);
						}
						break;
					case 0x10: case 0x12: case 0x02:	// write char / int16 / int32 memory
						if (!ReadAll(s, data, len)) return;
						Array.Copy(data, 0, Memory, addr, len);
						break;
					case 0x04: {	// CallIfs: the header carries the reply length, the parameters follow in the same send
						Thread.Sleep(20);
						byte[] par = new byte[s.Available];
						if (!ReadAll(s, par, par.Length)) return;
						int sum = 0;
						for (int i = 0; i + 4 <= par.Length; i += 4)
							sum += BitConverter.ToInt32(par, i);
						Array.Copy(BitConverter.GetBytes(sum), data, Math.Min(4, len));
						s.Send(data);
						break;
					}
					case 0x06:	// open device flash at the offset
						FlashPos = addr;
						break;
					case 0x05:	// write flash
						if (!ReadAll(s, data, len)) return;
						bool fits = FlashPos + len <= Flash.Length;
						if (fits) {
							Array.Copy(data, 0, Flash, FlashPos, len);
							FlashPos += len;
						}
						s.Send(new byte[] { fits ? FLASH_OK : FLASH_OVERFLOW });
						break;
					case 0x07:	// close device flash
						s.Send(new byte[] { FLASH_OK });
						break;
					case 100:	// autostart the program at addr
						AutostartAddr = addr;
						Console.WriteLine("NgBoard: autostart at 0x" + addr.ToString("X"));
						break;
					default:
						Console.WriteLine("NgBoard: unknown command " + h[0] + ", link closed");
						return;
					}
				}
			} catch (Exception e) {
				Console.WriteLine("NgBoard: " + e.Message + ", link closed");
			} finally {
				s.Close();
			}
		}

		static void Main(string[] args)
		{
			NgBoard board = new NgBoard(args.Length > 0 ? int.Parse(args[0]) : 6000).Start();
			Console.WriteLine("NgBoard: listening on 127.0.0.1:" + board.Port + " (Enter stops)");
			if (Console.ReadLine() == null)	// no console: run until killed
				Thread.Sleep(Timeout.Infinite);
			board.Stop();
		}
	}
}
