/*
 * Exchanges memory reads, memory writes, flash programming and remote calls with a controller
 * board over a TCP socket or a serial port, chosen by the PortType setting. Callers set the link
 * properties, call Connect, and then use the public Read*, Write*, PuthEthBlock, flash and CallIfs
 * methods. Each of these builds its request in the shared BuffOut buffer from index 0, then
 * dispatches on PortType to an Ethernet or an RS232 variant. An Ethernet request is an 8-byte
 * header (command, zero, 16-bit length, 32-bit address, all low byte first) followed by data; its
 * reply is read back by exact byte count. An RS232 request puts the address right after the
 * command and goes through InviaBloccoRs232, which cuts it into counted, checksummed sub-blocks of
 * at most 12 bytes and retries failed ones. Flash writes need OpenDeviceFlash before and
 * CloseDeviceFlash after, tracked by DeviceFlashOpen, and block transfers report progress through
 * events sent to the creating thread's context.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using System.IO.Ports;
using System.ComponentModel;
using System.Drawing.Design;

namespace Velrazo.NGManager
{
    public class PxDataManager : Component
    {
        //RS232
        private const int RS232_MAX_SOTTO_BLOCCO = 12;
        /// <summary>
        /// Payload cap in bytes for serial byte writes and serial flash writes. The serial int16
        /// and int32 writes cap at 150 and 75 values, which is the same 300 bytes.
        /// </summary>
        private const int RS232_MAX_LEN_DATI = 300;
        /// <summary>
        /// First byte of every serial frame and of every valid reply. InviaRs232 treats any other
        /// first reply byte as a failed exchange.
        /// </summary>
        private const byte SYNC = 0x5A;
        /// <summary>
        /// Retry limit for serial sub-blocks. The counter is shared by all sub-blocks of one block,
        /// and the block fails on its fourth failed exchange.
        /// </summary>
        private const int N_PROVE = 3;
        /// <summary>
        /// Frame for one serial sub-block: SYNC, counter, length/flag byte, up to 12 payload bytes,
        /// then the checksum that InviaRs232 appends.
        /// </summary>
        private byte[] ParzBuffOut;
        private SerialPort RS232;
        /// <summary>
        /// Frame counter sent as the second byte of each serial sub-block. ConnectRS232 resets it
        /// to 1, and InviaRs232 advances it after each good reply.
        /// </summary>
        private byte ContaBl;

        #region SYNC
        /// <summary>
        /// Context that progress events are sent to. It is set once in the constructor.
        /// </summary>
        private SynchronizationContext mContext;
        /// <summary>
        /// Largest Ethernet payload per request, in bytes. It is also the address step between
        /// PuthEthBlock blocks.
        /// </summary>
        private const int MAXLENDATI = 1024;
        /// <summary>
        /// Shared request buffer: every request method writes its frame here from index 0, so one
        /// instance carries one request at a time. Its 1044 bytes hold the largest Ethernet write,
        /// an 8-byte header plus 1024 data bytes.
        /// </summary>
        private byte[] BuffOut;
        private Socket Ng35Connect;
        /// <summary>
        /// Command codes sent as the first request byte. Int32 writes use IDWRITEMEMORY rather than
        /// a code of their own.
        /// </summary>
        private const int IDREADCHARMEMORY = 0x11;
        private const int IDREADINTMEMORY = 0x13;
        private const int IDREADINT32MEMORY = 0x3;
        private const int IDWRITECHARMEMORY = 0x10;
        private const int IDWRITEINTMEMORY = 0x12;
        private const int IDWRITEMEMORY = 2;
        private const int IDCALLIFS = 4;
        private const int IDWRITEFLASH = 5;
        private const int IDOPENDEVICEFLASH = 6;
        private const int IDCLOSEDEVICEFLASH = 7;
        /// <summary>
        /// Status codes that the board returns in the one-byte reply to flash writes and to flash
        /// close; 0 means success. INTPC296ERRORALLOC1FLASH also serves as the 75-value cap of
        /// serial int32 writes.
        /// </summary>
        private const int INTPC296ERRORWRITEFLASH = 2;
        private const int INTPC296ERROROWERFLOWFLASH = 3;
        private const int INTPC296ERRORALLOCFLASH = 4;
        private const int INTPC296ERRORALLOC1FLASH = 75;
        private const int INTPC296ERRORCONDFLASH = 76;
        /// <summary>
        /// Command code for AutostartFlashPgm, which is sent only over Ethernet.
        /// </summary>
        private const int IDAUTOSTARTPGM = 100;
        /// <summary>
        /// Marker for no open link. -1 lies outside the two TpcCon values, so OpenConnect can hold
        /// it alongside them.
        /// </summary>
        private const TpcCon NOCONNECT = (TpcCon)(-1);
        /// <summary>
        /// Link type opened by Connect, or NOCONNECT. Only Close and Connected read it; the
        /// transfer methods dispatch on the PortType setting instead.
        /// </summary>
        private TpcCon OpenConnect;
        /// <summary>
        /// True between a successful OpenDeviceFlash and the next CloseDeviceFlash. WriteFlash
        /// refuses to run while it is false.
        /// </summary>
        private bool DeviceFlashOpen;
        #endregion

        struct EthType
        {
            public string IpAddr;
            public int IpPort;
            public int TimeOutRisp;
        }
        struct Ser
        {
            public int NumPorta;
            public int Baud;
            public int TimeOutRisp;
        }
        public enum TpcCon
        {
            ETHERNET,
            RS232
        }
        /// <summary>
        /// All link settings in one value. The public properties read and write its fields, and
        /// PortType picks which group Connect and the transfer methods use.
        /// </summary>
        struct SystemNg
        {
            public TpcCon PortType;
            public EthType TypeEthernet;
            public Ser TypeRS232;
        }
        private SystemNg StruParNg;

        private IContainer components;

        /// <summary>
        /// Raised from PuthEthBlock after every NumBlockOnEvent blocks and once more at the end,
        /// with the total bytes, the byte offset reached and the elapsed milliseconds.
        /// </summary>
        public event EventHandler<TxBlock> OnTxBlock;
        /// <summary>
        /// Raised once at the end of a successful PuthEthBlock, right after the final OnTxBlock,
        /// with the same values.
        /// </summary>
        public event EventHandler<TxBlock> OnEndBlock;

        public PxDataManager()
        {
            // Captured here so progress events can later be marshalled back to the thread that
            // created the component. A thread without a context gets a plain one, which runs
            // them on the thread that raises them.
            mContext = SynchronizationContext.Current ?? new SynchronizationContext();
            // Both constructors run these three steps in this order, so the buffers and the
            // no-link state exist before InitializeValues runs.
            InitializeComponent();
            InitializeInternalResource();
            InitializeValues();
        }

        public PxDataManager(IContainer container)
        {
            mContext = SynchronizationContext.Current ?? new SynchronizationContext();
            // Registering with the container makes the container's own disposal reach this
            // component.
            container.Add(this);

            InitializeComponent();
            InitializeInternalResource();
            InitializeValues();
        }

        /// <summary>
        /// Disposes only the designer container. The socket and the serial port are closed by
        /// Close, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        private void InitializeInternalResource()
        {
            // 1024 data bytes plus the 8-byte Ethernet header, with 12 bytes to spare.
            BuffOut = new byte[MAXLENDATI + 16 + 4];
            ParzBuffOut = new byte[412];
            // A new instance starts with flash closed and no link open.
            DeviceFlashOpen = false;
            OpenConnect = NOCONNECT;
        }

        private void InitializeValues()
        {
            DefaultValueSetter.SetDefaultValues(this);
        }

        #region PUBLIC PARAMETERS
        [Category("Ethernet")]
        [Description("(Get/Set) Definisce o ritorna il tipo di comunicazione per la scheda NG")]
        [DefaultValue(TpcCon.ETHERNET)]
        public TpcCon PortType
        {
            get { return StruParNg.PortType; }
            set
            {
                // Only the two link types are accepted. Any other cast enum value throws and
                // leaves the setting unchanged.
                if ((value != TpcCon.ETHERNET) && (value != TpcCon.RS232))
                    throw new Exception("NO TYPE");
                StruParNg.PortType = value;
            }
        }
        /// <summary>
        /// Number of PuthEthBlock blocks between OnTxBlock events. Zero or negative values become
        /// 1, so an event fires after every block.
        /// </summary>
        private int m_NumBlockOnEvent = 1;
        [Category("Ethernet")]
        [Description("Get/Set) Definisce o ritorna il numero di blocchi trasmessi prima di evento ontxblock")]
        [DefaultValue(1)]
        public int NumBlockOnEvent
        {
            get { return m_NumBlockOnEvent; }
            set
            {
                if (value <= 0)
                    value = 1;
                m_NumBlockOnEvent = value;
            }
        }

        [Category("RS232")]
        [Description("Gets Sets Definisce o ritorna il BaudRate per comunicazione RS232 NG")]
        [DefaultValue(115200)]
        public int BaudRate
        {
            get { return StruParNg.TypeRS232.Baud; }
            set
            {
                StruParNg.TypeRS232.Baud = value;
                // A rate outside the five listed ones is replaced by 115200 rather than rejected,
                // so setting 38400 reads back as 115200.
                if ((StruParNg.TypeRS232.Baud != 4800) && (StruParNg.TypeRS232.Baud != 9600) &&
                    (StruParNg.TypeRS232.Baud != 19200) && (StruParNg.TypeRS232.Baud != 57600) &&
                    (StruParNg.TypeRS232.Baud != 115200))
                    StruParNg.TypeRS232.Baud = 115200;
            }
        }
        [Category("RS232")]
        [Description("Gets Sets Definisce o ritorna la porta di comunicazione RS232 NG")]
        [DefaultValue(1)]
        public int ComPort
        {
            get { return StruParNg.TypeRS232.NumPorta; }
            set
            {
                StruParNg.TypeRS232.NumPorta = value;
                // Port numbers of zero or less become 1. ConnectRS232 builds the port name as COM
                // plus this number, so 3 opens COM3.
                if (StruParNg.TypeRS232.NumPorta <= 0)
                    StruParNg.TypeRS232.NumPorta = 1;
            }
        }

        [Category("RS232")]
        [Description("(Get/Set) Definisce o ritorna il timeout in ricezione comunicazione RS232 NG")]
        [DefaultValue(5000)]
        public int RS232TimeOut
        {
            get { return StruParNg.TypeRS232.TimeOutRisp; }
            set
            {
                StruParNg.TypeRS232.TimeOutRisp = value;
                // Zero or negative values become 5000 ms. The value becomes the serial port's
                // ReadTimeout, which InviaRs232 uses as its wait limit.
                if (StruParNg.TypeRS232.TimeOutRisp <= 0)
                    StruParNg.TypeRS232.TimeOutRisp = 5000;
            }
        }

        [Category("Ethernet")]
        [Description("Gets Sets Definisce o ritorna l' indirizzo IP per comunicazione ETHERNET NG")]
        [DefaultValue("10.0.0.80")]
        public string IpAddr
        {
            get { return StruParNg.TypeEthernet.IpAddr; }
            set
            {
                StruParNg.TypeEthernet.IpAddr = value;
                // An empty string is replaced by the default address. ConnectEth reads the value
                // with IPAddress.Parse, so it must be a numeric address, not a host name.
                if (StruParNg.TypeEthernet.IpAddr == "")
                    StruParNg.TypeEthernet.IpAddr = "10.0.0.80";
            }
        }
        [Category("Ethernet")]
        [Description("(Get/Set) Definisce o ritorna la porta IP per comunicazione ETHERNET NG")]
        [DefaultValue(6000)]
        public int IPPort
        {
            get { return StruParNg.TypeEthernet.IpPort; }
            set
            {
                StruParNg.TypeEthernet.IpPort = value;
                // Port numbers of zero or less become 6000.
                if (StruParNg.TypeEthernet.IpPort <= 0)
                    StruParNg.TypeEthernet.IpPort = 6000;
            }
        }

        [Category("Ethernet")]
        [Description("(Get/Set) Definisce o ritorna il timeout in ricezione comunicazione ETHERNET NG")]
        [DefaultValue(5000)]
        public int EthernetTimeOut
        {
            get { return StruParNg.TypeEthernet.TimeOutRisp; }
            set
            {
                StruParNg.TypeEthernet.TimeOutRisp = value;
                // Zero or negative values become 5000 ms. The value becomes the socket's
                // ReceiveTimeout, so each Receive in EthRead waits at most this long.
                if (StruParNg.TypeEthernet.TimeOutRisp <= 0)
                    StruParNg.TypeEthernet.TimeOutRisp = 5000;
            }
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Opens the link selected by PortType. OpenConnect is set only after the open call
        /// returns, so a failed connect leaves Connected as it was.
        /// </summary>
        public void Connect()
        {
            // The timeouts are checked again here because the struct fields start at 0 unless a
            // setter ran. A zero would end InviaRs232's wait at once, and on the socket it would
            // mean no timeout.
            if (StruParNg.TypeRS232.TimeOutRisp <= 0)
                StruParNg.TypeRS232.TimeOutRisp = 5000;
            if (StruParNg.TypeEthernet.TimeOutRisp <= 0)
                StruParNg.TypeEthernet.TimeOutRisp = 5000;
            // PortType is read only at this moment. Changing it later does not reopen the link,
            // but it does switch the path the transfer methods take.
            if (StruParNg.PortType == TpcCon.ETHERNET)
            { ConnectEth(); OpenConnect = TpcCon.ETHERNET; }
            else if (StruParNg.PortType == TpcCon.RS232)
            { ConnectRS232(); OpenConnect = TpcCon.RS232; }
            else
                throw new Exception("NO TYPE");
        }

        /// <summary>
        /// Closes whichever link Connect opened and marks the component as not connected. Calling
        /// it with no open link throws.
        /// </summary>
        public void Close()
        {
            if (OpenConnect == NOCONNECT)
                throw new Exception("NO CONNECT");
            // The socket or port object is closed but kept; the next Connect creates a new one.
            if (OpenConnect == TpcCon.ETHERNET)
                Ng35Connect.Close();
            if(OpenConnect == TpcCon.RS232)
                RS232.Close();
            OpenConnect = NOCONNECT;
        }

        /// <summary>
        /// Reports only whether Connect succeeded since the last Close. It does not probe the
        /// socket or port, so a link dropped by the board still reads as connected.
        /// </summary>
        public bool Connected
        {
            get { if (OpenConnect == NOCONNECT) return false; else return true; }
        }

        #endregion

        #region INTERNAL METHODS
        private void ConnectEth()
        {
            IPEndPoint IpTarget;
            try
            {
                Ng35Connect = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IpTarget = new IPEndPoint(IPAddress.Parse(IpAddr), IPPort);
                // ReceiveTimeout is set before Connect so it applies to every later EthRead on
                // this socket.
                Ng35Connect.ReceiveTimeout =StruParNg.TypeEthernet.TimeOutRisp;
                Ng35Connect.Connect(IpTarget);
            }

            catch (SocketException err)
            {
                // Only SocketException is wrapped. A malformed IpAddr surfaces as the
                // FormatException thrown by IPAddress.Parse.
                throw new Exception(err.Message);
            }
        }

        private void ConnectRS232()
        {
            try
            {
                // 8 data bits, no parity and one stop bit at the configured baud rate, with no
                // handshake.
                RS232 = new SerialPort(("COM" + StruParNg.TypeRS232.NumPorta.ToString()), StruParNg.TypeRS232.Baud,
                    Parity.None, 8, StopBits.One);
                RS232.ReadTimeout = StruParNg.TypeRS232.TimeOutRisp;
                RS232.Handshake = Handshake.None;
                // The frame counter restarts at 1 on every connect, before the port opens.
                ContaBl = 1;
                RS232.Open();
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        #endregion

        #region LOW LEVEL FUNCTION
        private void EthPut(int Ndati, byte[] BufferOut)
        {
            try
            {
                // Sends the first Ndati bytes of the buffer. Callers pass BuffOut with the header
                // and payload already in place.
                Ng35Connect.Send(BufferOut, Ndati, SocketFlags.None);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private byte[] EthRead(int LenDati)
        {
            // The result is a new array of exactly LenDati bytes, or an exception. A receive
            // timeout from the socket also ends as an Exception.
            byte[] BuffRx = new byte[LenDati];
            try
            {
                // TCP may deliver the reply in several segments: receive until all LenDati bytes
                // are in. A link closed by the board ends it as a socket error.
                for (int got = 0, n; got < LenDati; got += n)
                    if ((n = Ng35Connect.Receive(BuffRx, got, LenDati - got, SocketFlags.None)) == 0)
                        throw new SocketException((int)SocketError.ConnectionReset);
                return BuffRx;
            }
            catch (SocketException err)
            {
                BuffRx = null;
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Sends the first Len bytes of BuffOut as a chain of serial sub-blocks and returns LenRx
        /// reply data bytes, or null when LenRx is 0. Every sub-block waits for a one-byte SYNC
        /// acknowledgement; only the last one asks for the full reply of SYNC, LenRx data bytes and
        /// a checksum. For example, Len 30 goes out as payloads of 12, 12 and 6 bytes.
        /// </summary>
        private byte[] InviaBloccoRs232(int Len, int LenRx)
        {
            byte[] BuffRx = new byte[1];
            bool FlgEndBlocco = false;
            try
            {
                byte[] BuffRet;
                int i;
                int Pos = 0;
                int covia = 0;
                int Tot;
                int nprove = 0;
                // SottoBlocco stays 12 for every sub-block except a shorter final one.
                int SottoBlocco = RS232_MAX_SOTTO_BLOCCO;
                while (!FlgEndBlocco)
                {
                    // The frame is rebuilt from position 0 for each sub-block. A retry in the
                    // inner loop resends the frame exactly as built here, counter included.
                    Pos = 0;
                    ParzBuffOut[Pos++] = SYNC;
                    ParzBuffOut[Pos++] = ContaBl;
                    // The bytes left decide the end: fewer than 12 make a short final sub-block,
                    // and exactly 12 make a full final one.
                    if ((Len - covia) < RS232_MAX_SOTTO_BLOCCO)
                    {
                        SottoBlocco = Len - covia;
                        FlgEndBlocco = true;
                    }
                    else if ((Len - covia) == RS232_MAX_SOTTO_BLOCCO)
                        FlgEndBlocco = true;
                    // The length goes in the low bits, with a flag: 0x30 when the whole block is
                    // under 12 bytes, 0x10 on the first of several sub-blocks, 0x20 on the last,
                    // and none in between. For Len 30 the bytes are 0x1C, 0x0C and 0x26.
                    ParzBuffOut[Pos++] = (byte)(SottoBlocco);
                    if (Len < RS232_MAX_SOTTO_BLOCCO)
                        ParzBuffOut[Pos - 1] |= (byte)(0x30); //0x30
                    else
                    {
                        if (FlgEndBlocco)
                            ParzBuffOut[Pos - 1] |= (byte)(0x20); //0x20
                        else if (covia == 0)
                            ParzBuffOut[Pos - 1] |= (byte)(0x10);
                    }

                    // After the copy, i equals SottoBlocco, so i + 3 below is the frame length
                    // before the checksum.
                    for (i = 0; i < SottoBlocco; i++)
                        ParzBuffOut[Pos++] = BuffOut[covia++];

                    int qRx;
                    // Intermediate sub-blocks are acknowledged by SYNC alone. The last one expects
                    // SYNC, LenRx data bytes and a checksum, for example 6 bytes when LenRx is 4.
                    if (FlgEndBlocco == false)
                    {// non è l'utltimo
                        qRx = 1;
                    }
                    else
                    {
                        if (LenRx > 0)
                            qRx = 2 + LenRx;
                        else
                            qRx = 1;

                    }
                    while (true)
                    {
                        int proceed;
                        // Sends the same frame again until InviaRs232 reports success; proceed
                        // carries its Ret code.
                        BuffRx = InviaRs232((i + 3), qRx, out proceed);
                        if (proceed == 0)
                        {// Ok
                            break;
                        }
                        // nprove is not reset between sub-blocks, so the limit counts failures
                        // over the whole block. The message comes from the last failure only: Ret
                        // 1 (timeout, port exception or wrong SYNC) gives TIMEOUT RX, and Ret 2
                        // (bad checksum) gives ERROR SYNC.
                        if (nprove++ == N_PROVE)
                        {// 3 Prove in Errore
                            BuffRx = null;
                            if (proceed == 1)
                                throw new Exception("RS232 TIMEOUT RX");
                            else
                                throw new Exception("RS232 ERROR SYNC");
                        }
                        // Waits a second, then drops any late or partial reply bytes, so the
                        // resend's reply is read from an empty input buffer.
                        Thread.Sleep(1000);
                        RS232.DiscardInBuffer();
                    }//while
                }//while(!FlgEndBlocco)

                // InviaRs232 checks the reply checksum; the loop above resends on a bad one.
                if (LenRx == 0)
                {
                    return null; //setter mode - nothing more to do
                }
                // Strips the leading SYNC and the trailing checksum: a 6-byte reply for LenRx 4
                // yields its bytes 1 to 4.
                Tot = BuffRx.Length - 2;
                BuffRet = new byte[Tot];
                Array.Copy(BuffRx, 1, BuffRet, 0, Tot);
                return BuffRet;
            }
            catch (SocketException err)
            {
                BuffRx = null;
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Sends one framed sub-block of Len bytes from ParzBuffOut and waits for a reply of
        /// exactly LenRx bytes. Ret is 0 on success, 1 on timeout, on any exception or on a wrong
        /// SYNC byte, and 2 on a bad reply checksum; the returned array is null in every failure
        /// case.
        /// </summary>
        private byte[] InviaRs232(int Len, int LenRx, out int Ret)
        {
            int i;
            int TempoIn, Att;
            byte CheckSum;
            byte[] BuffRx = new byte[LenRx];

            // The checksum covers SYNC, counter, flag byte and payload: their 8-bit sum, inverted,
            // is written right after them, so Len + 1 bytes go out. Bytes summing to 0x234 keep
            // 0x34 and send 0xCB.
            CheckSum = 0;
            for (i = 0; i < Len; i++)
                CheckSum = (byte)(CheckSum + ParzBuffOut[i]);
            CheckSum = (byte)~CheckSum;
            ParzBuffOut[Len] = CheckSum;

            BuffRx[0] = 0;
            // TickCount differences stay correct across the counter's wraparound, since the
            // subtraction wraps too.
            TempoIn = System.Environment.TickCount;
            try
            {
                RS232.Write(ParzBuffOut, 0, Len + 1);
                // Polls BytesToRead without sleeping until exactly LenRx bytes are buffered, so
                // the thread stays busy for up to ReadTimeout milliseconds. The wait is timed from
                // before the write, so the sending time counts against it.
                do
                {
                    if ((System.Environment.TickCount - TempoIn) > RS232.ReadTimeout)
                    { //time out
                        Ret = 1;
                        return null;
                    }
                    Att = (RS232.BytesToRead);
                } while (Att != LenRx);

                RS232.Read(BuffRx, 0, (LenRx));
            }
            catch
            {
                Ret = 1;
                return null;
            }
            if (BuffRx[0] != SYNC)
            {// sync errato
                Ret = 1;
                return null;
            }
            // A reply with more than one data byte (SYNC, data, checksum) ends with the ones'
            // complement of the 8-bit sum of its SYNC and data bytes, the same rule as on the send
            // side. A bad checksum fails like a wrong SYNC byte, so the caller sends the sub-block
            // again.
            //Verifica CheckSum
            CheckSum = 0;
            for (i = 0; i < LenRx - 1; i++)
                CheckSum += BuffRx[i];
            if (LenRx > 3 && (byte)~CheckSum != BuffRx[LenRx - 1])
            {// checksum errato
                Ret = 2;
                return null;
            }
            // The frame counter advances only after a valid reply, so a retried sub-block goes out
            // again with the same counter. Being a byte, it wraps from 255 to 0.
            ContaBl++;

            Ret = 0;
            return BuffRx;
        }
        #endregion

        #region READ FUNCTION
        public sbyte ReadSbyte(int AddrVar)
        {
            try
            {
                // Reads one byte and reinterprets it as signed, so 0xFF gives -1.
                return (sbyte)(ReadCharMemory(AddrVar, 1)[0]);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        public byte ReadByte(int AddrVar)
        {
            try
            {
                return ReadCharMemory(AddrVar, 1)[0];
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        public short ReadInt16(int AddrVar)
        {
            try
            {
                // The board's two bytes are combined low byte first, as in ReadIntMemory.
                return ReadIntMemory(AddrVar, 1)[0];
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public ushort ReadUint16(int AddrVar)
        {
            try
            {
                // The cast reinterprets the signed result, so -1 comes back as 65535.
                return (ushort)ReadIntMemory(AddrVar, 1)[0];
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        public int ReadInt32(int AddrVar)
        {
            try
            {
                return ReadInt32Memory(AddrVar, 1)[0];
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        public uint ReadUint32(int AddrVar)
        {
            try
            {
                // The cast reinterprets the bits, so -1 comes back as 4294967295.
                return (uint)ReadInt32Memory(AddrVar, 1)[0];
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public double ReadDouble(int AddrVar)
        {
            try
            {
                byte[] Buffer = ReadCharMemory(AddrVar, 8);
                byte[] BufferDouble = new byte[8];
                // The eight bytes are reversed before BitConverter decodes them in the host's byte
                // order. On a little-endian PC, the board's first byte is therefore taken as the
                // most significant.
                for (int t = 0; t < 8; t++)
                    BufferDouble[t] = Buffer[7 - t];
                return BitConverter.ToDouble(BufferDouble, 0);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall read functions - format coming from device
        public byte[] ReadCharMemory(int Addr, int LenData)
        {
            try
            {
                // Dispatch goes by the PortType setting, not by the link Connect opened. The
                // Ethernet path allows up to 1024 bytes and the serial path 255.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    return ReadCharMemoryEth(Addr, LenData);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    return ReadCharMemoryRS232(Addr, LenData);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private byte[] ReadCharMemoryRS232(int Addr, int LenData)
        {
            // The length byte carries at most 255.
            if (LenData > 255)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Serial read request: command, 32-bit address low byte first, and one length
                // byte. The reply carries LenData bytes.
                BuffOut[0] = IDREADCHARMEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                BuffOut[5] = (byte)LenData;
                return InviaBloccoRs232(6, LenData);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private byte[] ReadCharMemoryEth(int Addr, int LenData)
        {
            if (LenData > MAXLENDATI)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Ethernet header: command, zero, 16-bit byte count low byte first, 32-bit address
                // low byte first. 1024 bytes at 0x12345678 give 0x11 0x00 0x00 0x04 0x78 0x56 0x34
                // 0x12.
                BuffOut[0] = IDREADCHARMEMORY;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(LenData);
                BuffOut[3] = (byte)(LenData >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);

                // No acknowledgement comes before the data: the reply is exactly LenData bytes,
                // read right after the request.
                EthPut(8, BuffOut);
                return EthRead(LenData);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall read functions - format coming from device
        public short[] ReadIntMemory(int Addr, int LenData)
        {
            try
            {
                // Values are 16-bit, low byte first. Ethernet allows 512 values and serial 127.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    return ReadIntMemoryEth(Addr, LenData);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    return ReadIntMemoryRS232(Addr, LenData);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        private short[] ReadIntMemoryRS232(int Addr, int LenData)
        {
            byte[] BuffRx;
            short[] OutDato = new short[LenData];
            // The length byte carries at most 255, so 127 values of 2 bytes.
            if (LenData > 127)
                throw new Exception("MAX LEN DATA");
            BuffRx = new byte[LenData * 2];
            try
            {
                BuffOut[0] = IDREADINTMEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                // The length byte counts bytes, so 3 values ask for 6.
                BuffOut[5] = (byte)(LenData * 2);
                BuffRx = InviaBloccoRs232(6, LenData * 2);

                int k = 0;
                for (int j = 0; j < LenData; j++)
                {
                    // Low byte first: 0x34, 0x12 gives 0x1234. A high byte of 0x80 or more gives a
                    // negative short, so 0xFF, 0xFF is -1.
                    OutDato[j] = (short)(BuffRx[k + 1] * 256 + BuffRx[k]);
                    k = k + 2;
                }
                return OutDato;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private short[] ReadIntMemoryEth(int Addr, int LenData)
        {
            byte[] BuffRx;
            short[] OutDato = new short[LenData];
            // 512 values are 1024 bytes, the Ethernet payload limit.
            if (LenData > 512)
                throw new Exception("MAX LEN DATA");
            BuffRx = new byte[LenData * 2];
            try
            {
                BuffOut[0] = IDREADINTMEMORY;
                BuffOut[1] = 0;
                // The header's length is in bytes, twice LenData.
                BuffOut[2] = (byte)(LenData * 2);
                BuffOut[3] = (byte)((LenData * 2) >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);

                EthPut(8, BuffOut);
                BuffRx = EthRead(LenData * 2);

                int k = 0;
                for (int j = 0; j < LenData; j++)
                {
                    OutDato[j] = (short)(BuffRx[k + 1] * 256 + BuffRx[k]);
                    k = k + 2;
                }

                return OutDato;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall read functions - format coming from device
        public int[] ReadInt32Memory(int Addr, int LenData)
        {
            try
            {
                // Values are 32-bit, low byte first. Ethernet allows 256 values and serial 63.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    return ReadInt32MemoryEth(Addr, LenData);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    return ReadInt32MemoryRS232(Addr, LenData);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)


            {
                throw new Exception(err.Message);
            }
        }

        private int[] ReadInt32MemoryRS232(int Addr, int LenData)
        {
            byte[] BuffRx;
            int[] OutDato = new int[LenData];
            // The length byte carries at most 255, so 63 values of 4 bytes.
            if (LenData > 63)
                throw new Exception("MAX LEN DATA");
            BuffRx = new byte[LenData * 4];
            try
            {
                BuffOut[0] = IDREADINT32MEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                BuffOut[5] = (byte)(LenData * 4);
                BuffRx = InviaBloccoRs232(6, LenData * 4);

                int k = 0;
                for (int j = 0; j < LenData; j++)
                {
                    // Builds each value from its four bytes, highest first, shifting left by 8
                    // after each: 0x78 0x56 0x34 0x12 gives 0x12345678. The top byte's high bit
                    // lands in the sign bit, so four 0xFF bytes give -1.
                    OutDato[j] = BuffRx[k + 3];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k + 2];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k + 1];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k];
                    k = k + 4;
                }
                return OutDato;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private int[] ReadInt32MemoryEth(int Addr, int LenData)
        {
            byte[] BuffRx;
            int Len;
            int[] OutDato;

            Len = LenData * 4;
            OutDato = new int[LenData];
            // 256 values are 1024 bytes, the Ethernet payload limit.
            if (LenData > 256)
                throw new Exception("MAX LEN DATA");
            BuffRx = new byte[Len];
            try
            {
                BuffOut[0] = IDREADINT32MEMORY;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(Len);
                BuffOut[3] = (byte)(Len >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);

                EthPut(8, BuffOut);
                BuffRx = EthRead(Len);

                int k = 0;
                for (int j = 0; j < LenData; j++)
                {
                    // Same low-byte-first assembly as the serial path.
                    OutDato[j] = BuffRx[k + 3];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k + 2];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k + 1];
                    OutDato[j] = OutDato[j] << 8;
                    OutDato[j] = OutDato[j] + BuffRx[k];
                    k = k + 4;
                }
                return OutDato;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        #endregion

        #region WRITE FUNCTION
        public void WriteSbyte(int AddrVar, sbyte Val)
        {
            byte[] Buffer = new byte[1];
            try
            {
                // The cast keeps the bit pattern, so -1 is sent as 0xFF.
                Buffer[0] = (byte)Val;
                WriteCharMemory(AddrVar, 1, Buffer);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        public void WriteByte(int AddrVar, byte Val)
        {
            byte[] Buffer = new byte[1];
            try
            {
                Buffer[0] = Val;
                WriteCharMemory(AddrVar, 1, Buffer);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public void WriteInt16(int AddrVar, short Val)
        {
            short[] Buffer = new short[1];
            try
            {
                Buffer[0] = (short)(Val);
                WriteIntMemory(AddrVar, 1, Buffer);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public void WriteUint16(int AddrVar, ushort Val)
        {
            short[] Buffer = new short[1];
            try
            {
                // The cast keeps the bit pattern, so 65535 goes out as 0xFF 0xFF.
                Buffer[0] = (short)Val;
                WriteIntMemory(AddrVar, 1, Buffer);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public void WriteInt32(int AddrVar, int Val)
        {
            int[] Buffer = new int[1];
            try
            {
                Buffer[0] = Val;
                WriteInt32Memory(AddrVar, 1, Buffer);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        public void WriteDouble(int AddrVar, double Val)
        {
            byte[] Buffer = new byte[8];
            byte[] BufferDouble = new byte[8];
            try
            {
                // The bytes are reversed as in ReadDouble, so a double written here reads back
                // unchanged through ReadDouble.
                Buffer = BitConverter.GetBytes(Val);
                for (int t = 0; t < 8; t++)
                    BufferDouble[t] = Buffer[7 - t];
                WriteCharMemory(AddrVar, 8, BufferDouble);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall
        public void WriteCharMemory(int Addr, int LenData, byte[] BuffTx)
        {
            try
            {
                // On Ethernet a write gets no reply. On serial the call returns once every
                // sub-block has been acknowledged.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    WriteCharMemoryEth(Addr, LenData, BuffTx);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    WriteCharMemoryRS232(Addr, LenData, BuffTx);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }


        private void WriteCharMemoryRS232(int Addr, int LenData, byte[] BuffTx)
        {
            if (LenData > RS232_MAX_LEN_DATI)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Serial write request: command, 32-bit address low byte first, then the data,
                // with no length byte of its own.
                BuffOut[0] = IDWRITECHARMEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                for (int k = 0; k < LenData; k++)
                    BuffOut[5 + k] = BuffTx[k];
                InviaBloccoRs232(5 + LenData, 0);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        private void WriteCharMemoryEth(int Addr, int LenData, byte[] BuffTx)
        {
            if (LenData > MAXLENDATI)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Same 8-byte header as the reads, followed by the data. The request is sent
                // without waiting for any reply.
                BuffOut[0] = IDWRITECHARMEMORY;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(LenData);
                BuffOut[3] = (byte)(LenData >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);
                for (int k = 0; k < LenData; k++)
                    BuffOut[8 + k] = BuffTx[k];
                EthPut(8 + LenData, BuffOut);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall
        public void WriteIntMemory(int Addr, int LenData, short[] BuffTx)
        {
            try
            {
                // Each value goes out low byte first. Both paths shift the caller's array in
                // place, so after the call each of the first LenData elements of BuffTx holds its
                // value shifted right by 8.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    WriteIntMemoryEth(Addr, LenData, BuffTx);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    WriteIntMemoryRS232(Addr, LenData, BuffTx);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void WriteIntMemoryRS232(int Addr, int LenData, short[] BuffTx)
        {
            // 150 values are 300 bytes, the serial payload cap.
            if (LenData > 150)
                throw new Exception("MAX LEN DATA");
            byte[] OutDato = new byte[LenData * 2];
            int k = 0;
            for (int j = 0; j < LenData; j++)
            {
                // Takes the low byte, stores the value shifted right by 8 back into BuffTx, then
                // takes that value's low byte as the high byte: 0x1234 gives 0x34, 0x12.
                OutDato[k] = (byte)(BuffTx[j]);
                BuffTx[j] = (short)(BuffTx[j] >> 8);
                OutDato[k + 1] = (byte)(BuffTx[j]);
                k = k + 2;
            }

            try
            {
                BuffOut[0] = IDWRITEINTMEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                for (int j = 0; j < LenData * 2; j++)
                    BuffOut[5 + j] = OutDato[j];

                // The frame is 5 header bytes plus two per value, so 150 values make 305 bytes.
                InviaBloccoRs232(5 + LenData * 2, 0);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void WriteIntMemoryEth(int Addr, int LenData, short[] BuffTx)
        {
            // 512 values are 1024 bytes, the Ethernet payload limit.
            if (LenData > 512)
                throw new Exception("MAX LEN DATA");
            byte[] OutDato = new byte[LenData * 2];
            int k = 0;
            for (int j = 0; j < LenData; j++)
            {
                OutDato[k] = (byte)(BuffTx[j]);
                BuffTx[j] = (short)(BuffTx[j] >> 8);
                OutDato[k + 1] = (byte)(BuffTx[j]);
                k = k + 2;
            }

            try
            {
                BuffOut[0] = IDWRITEINTMEMORY;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(LenData * 2);
                BuffOut[3] = (byte)((LenData * 2) >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);
                for (int j = 0; j < LenData * 2; j++)
                    BuffOut[8 + j] = OutDato[j];

                EthPut(8 + LenData * 2, BuffOut);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        //overall
        public void WriteInt32Memory(int Addr, int LenData, int[] BuffTx)
        {
            try
            {
                // Values go out low byte first. Both paths leave each of the caller's first
                // LenData elements shifted right by 24.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    WriteInt32MemoryEth(Addr, LenData, BuffTx);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    WriteInt32MemoryRS232(Addr, LenData, BuffTx);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }


        private void WriteInt32MemoryRS232(int Addr, int LenData, int[] BuffTx)
        {
            // 75 here is a length cap: 75 values of 4 bytes make 300, the serial payload cap. It
            // shares its value with the flash status constant.
            if (LenData > INTPC296ERRORALLOC1FLASH)
                throw new Exception("MAX LEN DATA");
            byte[] OutDato = new byte[LenData * 4];
            int k = 0;
            for (int j = 0; j < LenData; j++)
            {
                // Low byte first; each next byte comes from shifting BuffTx[j] right by 8 in
                // place. 0x12345678 gives 0x78, 0x56, 0x34, 0x12.
                OutDato[k] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 1] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 2] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 3] = (byte)(BuffTx[j]);
                k = k + 4;
            }
            try
            {
                // Int32 writes use the IDWRITEMEMORY command code.
                BuffOut[0] = IDWRITEMEMORY;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                for (int j = 0; j < LenData * 4; j++)
                    BuffOut[5 + j] = OutDato[j];

                InviaBloccoRs232(5 + LenData * 4, 0);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        /// <summary>
        /// Writes Data to consecutive board memory from AddrBase, in Ethernet requests of up to 256
        /// values (1024 bytes), and raises progress events as it goes. Data.Length alone sets the
        /// amount sent; LenData is only checked not to exceed it.
        /// </summary>
        public void PuthEthBlock(int AddrBase, int[] Data, int LenData)
        {
            // Staging array for one block. WriteInt32MemoryEth shifts its contents in place, so
            // Data itself is left untouched.
            int[] BuffOutDati = new int[256];
            int offsetVet = 0, offsetMemo = 0;
            int dimBlocco;
            int addr;
            bool isEnd = false;
            int c_block = 0;

            // Serial links are refused, since the blocks go through the Ethernet write methods
            // directly.
            if (StruParNg.PortType != TpcCon.ETHERNET)
                throw new Exception("Function Only Ethernet Mode");

            c_block = 0;

            // Start time for the elapsed milliseconds passed with each event.
            var start = DateTime.Now;
            TimeSpan elapsed;
            double ms;
                       
            try
            {                
                if (Data.Length < LenData)
                    throw new Exception("No Data Len");
                do
                {
                    // More than 256 values left sends a full block; otherwise the rest goes out as
                    // the last block. 600 values go as 256, 256 and 88 at AddrBase, +1024 and
                    // +2048. An exact multiple such as 512 ends on a full block, and an empty Data
                    // sends one request with length zero.
                    if ((Data.Length - offsetVet) > 256)
                    {//più grossa del buffer di 256
                        for (dimBlocco = 0; dimBlocco < 256; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                    }
                    else
                    {
                        int dimBlocco_length = Data.Length - offsetVet;
                        //più piccola del buffer di 256
                        for (dimBlocco = 0; dimBlocco < dimBlocco_length; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                        isEnd = true;
                    }
                    addr = AddrBase + offsetMemo;
                    WriteInt32MemoryEth(addr, dimBlocco, BuffOutDati);

                    // The address advances 1024 bytes per block, which is 256 four-byte values.
                    offsetMemo = offsetMemo + (MAXLENDATI);
                    c_block++;                    
                    // Every NumBlockOnEvent blocks, OnTxBlock is raised with the total in bytes
                    // and the byte offset reached. The offset counts whole blocks, so for 600
                    // values (2400 bytes) it ends at 3072.
                    if(c_block == m_NumBlockOnEvent)
                    {
                        elapsed = DateTime.Now - start;
                        ms = elapsed.TotalMilliseconds;
                        RaiseEventTxBlock(Data.Length * 4, offsetMemo, ms);
                        c_block = 0;
                    }
                } while (!isEnd);

                // Writes get no reply, so this one-byte read waits for an answer to a request that
                // follows all the writes on the same TCP stream. The method returns only after the
                // board has answered it.
                ReadByte(AddrBase);
                elapsed = DateTime.Now - start;
                ms = elapsed.TotalMilliseconds;
                // A final OnTxBlock and then OnEndBlock carry the end values. If the last block
                // also hit the event count, OnTxBlock fires twice with the same values.
                RaiseEventTxBlock(Data.Length * 4, offsetMemo, ms);
                RaiseEventEndBlock(Data.Length * 4, offsetMemo, ms);
            }
            catch (Exception err)
            {
                // Any failure, including the checks above, reaches the caller as a plain Exception
                // with the same message.
                throw new Exception(err.Message);
            }
        }
        /// <summary>
        /// Same block transfer for 16-bit values, in blocks of 512 values. That is 1024 bytes, so
        /// the MAXLENDATI address step again matches one full block.
        /// </summary>
        public void PuthEthBlock(int AddrBase, short[] Data, int LenData)
        {
            int dimBlocco;
            int addr;
            int offsetVet = 0, offsetMemo = 0;
            var BuffOutDati = new short[512];
            bool isEnd = false;
            int c_block = 0;

            if (StruParNg.PortType != TpcCon.ETHERNET)
                throw new Exception("Function Only Ethernet Mode");
            c_block = 0;
            var start = DateTime.Now;
            TimeSpan elapsed;
            double ms;

            try
            {
                if (Data.Length < LenData)
                    throw new Exception("No Data Len");
                do
                {
                    if ((Data.Length - offsetVet) > 512)
                    {//più grossa del buffer di 512
                        for (dimBlocco = 0; dimBlocco < 512; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                    }
                    else
                    {
                        int dimBlocco_length = Data.Length - offsetVet;
                        //più piccola del buffer di 512
                        for (dimBlocco = 0; dimBlocco < dimBlocco_length; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                        isEnd = true;
                    }
                    addr = AddrBase + offsetMemo;
                    // WriteIntMemoryEth shifts the staging array in place; Data is not touched.
                    WriteIntMemoryEth(addr, dimBlocco, BuffOutDati);
                    offsetMemo = offsetMemo + (MAXLENDATI);
                    c_block++;
                    if (c_block == m_NumBlockOnEvent)
                    {
                        elapsed = DateTime.Now - start;
                        ms = elapsed.TotalMilliseconds;
                        // Totals here are in bytes, two per value.
                        RaiseEventTxBlock(Data.Length * 2, offsetMemo, ms);
                        c_block = 0;
                    }
                } while (!isEnd);

                ReadByte(AddrBase);
                elapsed = DateTime.Now - start;
                ms = elapsed.TotalMilliseconds;
                RaiseEventTxBlock(Data.Length * 2, offsetMemo, ms);
                     
                RaiseEventEndBlock(Data.Length * 2, offsetMemo, ms);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }
        }
        /// <summary>
        /// Same block transfer for bytes, in blocks of up to 1024. 2500 bytes go out as 1024, 1024
        /// and 452 at AddrBase, +1024 and +2048.
        /// </summary>
        public void PuthEthBlock(int AddrBase, byte[] Data, int LenData)
        {
            int dimBlocco;
            int offsetVet = 0;
            int offsetMemo = 0;
            int addr;
            var BuffOutDati = new byte[MAXLENDATI];
            bool isEnd = false;
            int c_block = 0;
            if (StruParNg.PortType != TpcCon.ETHERNET)
                throw new Exception("Function Only Ethernet Mode");
            c_block = 0;

            var start = DateTime.Now;
            TimeSpan elapsed;
            double ms;
            try
            {
                if (Data.Length < LenData)
                    throw new Exception("No Data Len");

                do
                {
                    if ((Data.Length - offsetVet) > MAXLENDATI)
                    {//più grossa del buffer
                        for (dimBlocco = 0; dimBlocco < MAXLENDATI; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                    }
                    else
                    {//più piccola del buffer
                        int dimBlocco_length = Data.Length - offsetVet;
                        for (dimBlocco = 0; dimBlocco < dimBlocco_length; dimBlocco++)
                            BuffOutDati[dimBlocco] = Data[offsetVet++];
                        isEnd = true;
                    }
                    addr = AddrBase + offsetMemo;
                    WriteCharMemoryEth(addr, dimBlocco, BuffOutDati);

                    offsetMemo = offsetMemo + (MAXLENDATI);
                    c_block++;
                    if (c_block == m_NumBlockOnEvent)
                    {
                        elapsed = DateTime.Now - start;
                        ms = elapsed.TotalMilliseconds;
                        // Totals equal Data.Length, one byte per element. For 2500 bytes the final
                        // offset reads 3072.
                        RaiseEventTxBlock(Data.Length, offsetMemo, ms);
                        c_block = 0;
                    }

                } while (!isEnd);

                ReadByte(AddrBase);
                elapsed = DateTime.Now - start;
                ms = elapsed.TotalMilliseconds;
                RaiseEventTxBlock(Data.Length, offsetMemo, ms);
                RaiseEventEndBlock(Data.Length, offsetMemo, ms);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Send runs the handler synchronously on the SynchronizationContext captured in the
        /// constructor, so on a Windows Forms thread handlers run on the UI thread and the transfer
        /// waits for them. Made on a thread without a context, handlers run on the transfer's
        /// thread.
        /// </summary>
        private void RaiseEventTxBlock(int Total, int Partial, double Time)
        {
            if (OnTxBlock != null)
            {
                mContext.Send(o =>
                        {
                            OnTxBlock(this, new TxBlock(Total, Partial, Time));
                        }, null);                
            }
        }

        private void RaiseEventEndBlock(int Total, int Partial, double Time)
        {
            if (OnEndBlock != null)
            {
                mContext.Send(o =>
                {                    
                    OnEndBlock(this, new TxBlock(Total, Partial, Time));
                }, null);
            }
        }

        /// <summary>
        /// The frame is the 8-byte header, with the byte count at 4 per value, followed by the
        /// values low byte first; 256 values fill the 1024-byte limit. Like the serial variant, it
        /// leaves each of the first LenData elements of BuffTx shifted right by 24.
        /// </summary>
        private void WriteInt32MemoryEth(int Addr, int LenData, int[] BuffTx)
        {
            if (LenData > 256)
                throw new Exception("MAX LEN DATA");
            byte[] OutDato = new byte[LenData * 4];
            int k = 0;
            for (int j = 0; j < LenData; j++)
            {
                OutDato[k] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 1] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 2] = (byte)(BuffTx[j]);
                BuffTx[j] = BuffTx[j] >> 8;
                OutDato[k + 3] = (byte)(BuffTx[j]);
                k = k + 4;
            }
            try
            {
                BuffOut[0] = IDWRITEMEMORY;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(LenData * 4);
                BuffOut[3] = (byte)((LenData * 4) >> 8);
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);
                for (int j = 0; j < LenData * 4; j++)
                    BuffOut[8 + j] = OutDato[j];

                EthPut(8 + LenData * 4, BuffOut);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        /// WRITE MEMORY IN FLASH
        /// <summary>
        ///  This function open device flash at AddrOffset
        /// </summary>
        /// <param name="Addr">offset address for device flash</param>
        public void OpenDeviceFlash(int Addr)
        {
            // A second open without a close throws. DeviceFlashOpen is set only after the open
            // request went out without error, so a failed open leaves it false.
            if (DeviceFlashOpen)
                throw new Exception("DEVICE NOT CLOSED");
            try
            {
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    OpenDeviceFlashEth(Addr);
                    DeviceFlashOpen = true;
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    OpenDeviceFlashRS232(Addr);
                    DeviceFlashOpen = true;
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        private void OpenDeviceFlashRS232(int Addr)
        {
            try
            {
                // Command and 32-bit address, low byte first. With LenRx 0, InviaBloccoRs232
                // returns after the board's SYNC acknowledgement.
                BuffOut[0] = IDOPENDEVICEFLASH;
                BuffOut[1] = (byte)Addr;
                BuffOut[2] = (byte)(Addr >> 8);
                BuffOut[3] = (byte)(Addr >> 16);
                BuffOut[4] = (byte)(Addr >> 24);
                InviaBloccoRs232(5, 0);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void OpenDeviceFlashEth(int Addr)
        {
            try
            {
                // Header with zero length and the address. No reply is read, unlike the serial
                // path.
                BuffOut[0] = IDOPENDEVICEFLASH;
                BuffOut[1] = 0;
                BuffOut[2] = 0;
                BuffOut[3] = 0;
                BuffOut[4] = (byte)Addr;
                BuffOut[5] = (byte)(Addr >> 8);
                BuffOut[6] = (byte)(Addr >> 16);
                BuffOut[7] = (byte)(Addr >> 24);
                EthPut(8, BuffOut);
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        /// <summary>
        ///   This function close device flash 
        /// </summary>
        public void CloseDeviceFlash()
        {
            // The flag is cleared before the close request goes out. A close that throws or
            // reports a flash error still leaves the device marked closed, so a new
            // OpenDeviceFlash is accepted.
            if (!DeviceFlashOpen)
                throw new Exception("DEVICE NOT OPEN");
            try
            {
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    DeviceFlashOpen = false;
                    CloseDeviceFlashEth();
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    DeviceFlashOpen = false;
                    CloseDeviceFlashRS232();
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }


        public void AutostartFlashPgm(int Addr)
        {
            // Ethernet only: sends the address with the autostart command and reads no reply.
            if (StruParNg.PortType == TpcCon.RS232)
                throw new Exception("FUNCTION NOT VALID FOR RS232");
            try
            {
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    BuffOut[0] = IDAUTOSTARTPGM;
                    BuffOut[1] = 0;
                    BuffOut[2] = 0;
                    BuffOut[3] = 0;
                    BuffOut[4] = (byte)Addr;
                    BuffOut[5] = (byte)(Addr >> 8);
                    BuffOut[6] = (byte)(Addr >> 16);
                    BuffOut[7] = (byte)(Addr >> 24);
                    EthPut(8, BuffOut);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void CloseDeviceFlashRS232()
        {
            try
            {
                byte[] BuffRx;
                // The close request is the command byte alone. LenRx 1 asks for SYNC, one status
                // byte and a checksum, and InviaBloccoRs232 returns just the status byte.
                BuffOut[0] = IDCLOSEDEVICEFLASH;
                BuffRx = InviaBloccoRs232(1, 1);
                if (BuffRx.Length == 0)
                    throw new Exception("ERROR CLOSE DEVICE FLASH");
                // Status 0 returns normally and each listed code throws its message. Any other
                // value returns the same way as success.
                if (BuffRx[0] == 0)
                    return;
                else if (BuffRx[0] == INTPC296ERRORWRITEFLASH)
                    throw new Exception("ERROR WRITE FLASH");
                else if (BuffRx[0] == INTPC296ERROROWERFLOWFLASH)
                    throw new Exception("ERROR OVERFLOAW FLASH");
                else if ((BuffRx[0] == INTPC296ERRORALLOCFLASH) || (BuffRx[0] == INTPC296ERRORALLOC1FLASH))
                    throw new Exception("ERROR ALLOCATION FLASH");
                else if (BuffRx[0] == INTPC296ERRORCONDFLASH)
                    throw new Exception("ERROR MULTICONDIVISION FLASH");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void CloseDeviceFlashEth()
        {
            try
            {
                byte[] BuffRx;
                // Header with every field zero, followed by a read of one status byte.
                BuffOut[0] = IDCLOSEDEVICEFLASH;
                BuffOut[1] = 0;
                BuffOut[2] = 0;
                BuffOut[3] = 0;
                BuffOut[4] = 0;
                BuffOut[5] = 0;
                BuffOut[6] = 0;
                BuffOut[7] = 0;
                EthPut(8, BuffOut);
                BuffRx = EthRead(1);
                if (BuffRx.Length == 0)
                    throw new Exception("ERROR CLOSE DEVICE FLASH");
                if (BuffRx[0] == 0)
                    return;
                else if (BuffRx[0] == INTPC296ERRORWRITEFLASH)
                    throw new Exception("ERROR WRITE FLASH");
                else if (BuffRx[0] == INTPC296ERROROWERFLOWFLASH)
                    throw new Exception("ERROR OVERFLOAW FLASH");
                else if ((BuffRx[0] == INTPC296ERRORALLOCFLASH) || (BuffRx[0] == INTPC296ERRORALLOC1FLASH))
                    throw new Exception("ERROR ALLOCATION FLASH");
                else if (BuffRx[0] == INTPC296ERRORCONDFLASH)
                    throw new Exception("ERROR MULTICONDIVISION FLASH");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        // This function write data in flash
        // LenData    : Length data
        // BuffTx     : Data array for transmission
        public void WriteFlash(int LenData, byte[] BuffTx)
        {
            // Needs OpenDeviceFlash first. The request carries the data and, on Ethernet, its
            // length, but its address bytes are zero.
            if (!DeviceFlashOpen)
                throw new Exception("DEVICE NOT OPEN");
            try
            {
                if (StruParNg.PortType == TpcCon.ETHERNET)
                {
                    WriteFlashEth(LenData, BuffTx);
                }
                else if (StruParNg.PortType == TpcCon.RS232)
                {
                    WriteFlashRS232(LenData, BuffTx);
                }
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void WriteFlashRS232(int LenData, byte[] BuffTx)
        {
            if (LenData > RS232_MAX_LEN_DATI)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Command, four zero bytes, then the data. The one-byte status reply is checked
                // the same way as the close reply.
                BuffOut[0] = IDWRITEFLASH;
                BuffOut[1] = 0;
                BuffOut[2] = 0;
                BuffOut[3] = 0;
                BuffOut[4] = 0;
                for (int j = 0; j < LenData; j++)
                    BuffOut[5 + j] = BuffTx[j];
                byte[] BuffRx;
                BuffRx = InviaBloccoRs232(5 + LenData, 1);
                if (BuffRx.Length == 0)
                    throw new Exception("ERROR CLOSE DEVICE FLASH");
                if (BuffRx[0] == 0)
                    return;
                else if (BuffRx[0] == INTPC296ERRORWRITEFLASH)
                    throw new Exception("ERROR WRITE FLASH");
                else if (BuffRx[0] == INTPC296ERROROWERFLOWFLASH)
                    throw new Exception("ERROR OVERFLOAW FLASH");
                else if ((BuffRx[0] == INTPC296ERRORALLOCFLASH) || (BuffRx[0] == INTPC296ERRORALLOC1FLASH))
                    throw new Exception("ERROR ALLOCATION FLASH");
                else if (BuffRx[0] == INTPC296ERRORCONDFLASH)
                    throw new Exception("ERROR MULTICONDIVISION FLASH");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private void WriteFlashEth(int LenData, byte[] BuffTx)
        {
            if (LenData > MAXLENDATI)
                throw new Exception("MAX LEN DATA");
            try
            {
                // Header with the byte count and a zero address, then the data. A one-byte status
                // reply follows.
                BuffOut[0] = IDWRITEFLASH;
                BuffOut[1] = 0;
                BuffOut[2] = (byte)(LenData);
                BuffOut[3] = (byte)(LenData >> 8);
                BuffOut[4] = 0;
                BuffOut[5] = 0;
                BuffOut[6] = 0;
                BuffOut[7] = 0;
                for (int j = 0; j < LenData; j++)
                    BuffOut[8 + j] = BuffTx[j];
                EthPut(8 + LenData, BuffOut);
                byte[] BuffRx;
                BuffRx = EthRead(1);
                if (BuffRx.Length == 0)
                    throw new Exception("ERROR CLOSE DEVICE FLASH");
                if (BuffRx[0] == 0)
                    return;
                else if (BuffRx[0] == INTPC296ERRORWRITEFLASH)
                    throw new Exception("ERROR WRITE FLASH");
                else if (BuffRx[0] == INTPC296ERROROWERFLOWFLASH)
                    throw new Exception("ERROR OVERFLOAW FLASH");
                else if ((BuffRx[0] == INTPC296ERRORALLOCFLASH) || (BuffRx[0] == INTPC296ERRORALLOC1FLASH))
                    throw new Exception("ERROR ALLOCATION FLASH");
                else if (BuffRx[0] == INTPC296ERRORCONDFLASH)
                    throw new Exception("ERROR MULTICONDIVISION FLASH");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        #endregion

        #region CALL IFS
        public byte[] CallIfs(int Addr, byte Nret, byte Nparam, byte[] Parametri, byte[] TipoParam)
        {
            try
            {
                // Ethernet reads back Nret bytes, at least 1. Serial always asks for 4 reply bytes
                // and returns them only when Nret is above zero.
                if (StruParNg.PortType == TpcCon.ETHERNET)
                    return CallIfsEth(Addr, Nret, Nparam, Parametri, TipoParam);
                else if (StruParNg.PortType == TpcCon.RS232)
                    return CallIfsRS232(Addr, Nret, Nparam, Parametri, TipoParam);
                else
                    throw new Exception("NO TYPE");
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private byte[] CallIfsRS232(int Addr, byte Nret, byte Nparam, byte[] Parametri, byte[] TipoParam)
        {
            try
            {
                byte[] BufferRx;
                int dp = 0;
                BuffOut[dp++] = IDCALLIFS;
                BuffOut[dp++] = (byte)Addr;
                BuffOut[dp++] = (byte)(Addr >> 8);
                BuffOut[dp++] = (byte)(Addr >> 16);
                BuffOut[dp++] = (byte)(Addr >> 24);
                int k = 0;
                // Packs Nparam parameters from Parametri back to back. A TipoParam[j] of 4 copies
                // 4 bytes and any other value copies 8, while k advances by TipoParam[j], so only
                // sizes 4 and 8 keep k in step. Sizes {4, 8} take Parametri bytes 0-3, then 4-11.
                for (int j = 0; j < Nparam; j++)
                {
                    if (TipoParam[j] == 4)
                    {
                        BuffOut[dp++] = Parametri[k];
                        BuffOut[dp++] = Parametri[k + 1];
                        BuffOut[dp++] = Parametri[k + 2];
                        BuffOut[dp++] = Parametri[k + 3];
                    }
                    else
                    {
                        BuffOut[dp++] = Parametri[k];
                        BuffOut[dp++] = Parametri[k + 1];
                        BuffOut[dp++] = Parametri[k + 2];
                        BuffOut[dp++] = Parametri[k + 3];
                        BuffOut[dp++] = Parametri[k + 4];
                        BuffOut[dp++] = Parametri[k + 5];
                        BuffOut[dp++] = Parametri[k + 6];
                        BuffOut[dp++] = Parametri[k + 7];
                    }
                    k = k + TipoParam[j];
                }
                // Asks for 4 reply data bytes whatever Nret is. With Nret 0, the reply is still
                // awaited and then dropped.
                BufferRx = InviaBloccoRs232(dp, 4);
                if (Nret > 0)
                    return BufferRx;

                return null;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }

        private byte[] CallIfsEth(int Addr, byte Nret, byte Nparam, byte[] Parametri, byte[] TipoParam)
        {
            try
            {
                // A zero Nret becomes 1, so the request always asks for at least one reply byte.
                if (Nret == 0)
                    Nret = 1;
                byte[] BufferRx;
                int dp = 0;
                BuffOut[dp++] = IDCALLIFS;
                BuffOut[dp++] = 0;
                // Bytes 2-3 carry the reply length, not the parameter length. Only the low byte is
                // set, so Nret, being a byte, is at most 255.
                BuffOut[dp++] = (byte)(Nret);
                BuffOut[dp++] = 0;
                BuffOut[dp++] = (byte)Addr;
                BuffOut[dp++] = (byte)(Addr >> 8);
                BuffOut[dp++] = (byte)(Addr >> 16);
                BuffOut[dp++] = (byte)(Addr >> 24);
                int k = 0;
                // Same parameter packing as the serial path. With sizes {4, 8}, the request is 8 +
                // 12 = 20 bytes.
                for (int j = 0; j < Nparam; j++)
                {
                    if (TipoParam[j] == 4)
                    {
                        BuffOut[dp++] = Parametri[k];
                        BuffOut[dp++] = Parametri[k + 1];
                        BuffOut[dp++] = Parametri[k + 2];
                        BuffOut[dp++] = Parametri[k + 3];
                    }
                    else
                    {
                        BuffOut[dp++] = Parametri[k];
                        BuffOut[dp++] = Parametri[k + 1];
                        BuffOut[dp++] = Parametri[k + 2];
                        BuffOut[dp++] = Parametri[k + 3];
                        BuffOut[dp++] = Parametri[k + 4];
                        BuffOut[dp++] = Parametri[k + 5];
                        BuffOut[dp++] = Parametri[k + 6];
                        BuffOut[dp++] = Parametri[k + 7];
                    }
                    k = k + TipoParam[j];
                }
                EthPut(dp, BuffOut);
                // The reply is exactly Nret bytes and is returned as received.
                BufferRx = EthRead(Nret);
                return BufferRx;
            }
            catch (SocketException err)
            {
                throw new Exception(err.Message);
            }
        }
        #endregion

        /// <summary>
        /// Memory address of the table that ReadParameter reads. Zero or negative makes
        /// ReadParameter return Double.MinValue.
        /// </summary>
        private int _addrBaseParameters;

        public int AddrBaseParameters
        {
            get { return _addrBaseParameters; }
            set { _addrBaseParameters = value; }
        }

        /// <summary>
        /// Element type of the parameter table. ReadParameter has no case for Float, so that size
        /// yields Double.MinValue.
        /// </summary>
        public enum DataSize { Char = 1, Byte, Int, UInt, Long, ULong, Float }
        private DataSize _parameterDataSize = DataSize.Long;

        public DataSize ParameterDataSize
        {
            get { return _parameterDataSize; }
            set { _parameterDataSize = value; }
        }

        /// <summary>
        /// Reads entry idx of the parameter table and widens it to double. The address is
        /// AddrBaseParameters plus idx times the element size, so Long at base 0x1000 with idx 3
        /// reads 0x100C. Double.MinValue stands for no value: a negative idx, no base, no
        /// connection, or an unhandled size.
        /// </summary>
        public double ReadParameter(int idx)
        {
            if (idx < 0)
                return Double.MinValue;
            if (AddrBaseParameters <= 0)
                return Double.MinValue;
            if (!Connected)
                return Double.MinValue;

            double dbl = Double.MinValue;
            switch (ParameterDataSize)
            {
                case DataSize.Char:
                    dbl = ReadSbyte(AddrBaseParameters + idx);
                    break;
                case DataSize.Byte:
                    dbl = ReadByte(AddrBaseParameters + idx);
                    break;

                case DataSize.Int:
                    dbl = ReadInt16(AddrBaseParameters + idx * sizeof(Int16));
                    break;

                case DataSize.UInt:
                    dbl = ReadUint16(AddrBaseParameters + idx * sizeof(UInt16));
                    break;
                case DataSize.Long:
                    dbl = ReadInt32(AddrBaseParameters + idx * sizeof(Int32));
                    break;
                case DataSize.ULong:
                    dbl = ReadUint32(AddrBaseParameters + idx * sizeof(UInt32));
                    break;
            }

            return dbl;
        }

        public Double ReadParameter(String parName)
        {
            // Returns Double.MinValue for every name, the same no-value result the index overload
            // gives.
            return Double.MinValue;
        }
    }
}
