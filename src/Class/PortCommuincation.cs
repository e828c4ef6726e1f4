/*
 * Wraps one SerialPort for blocking request and reply exchanges. openPort applies settings from a
 * Model_Class and subscribes serialPort_DataReceived, which appends incoming bytes to a shared
 * buffer and raises reive_count. Each exchange method resets that counter, writes its request,
 * spins until enough bytes have arrived, then compares or copies them. When linesingle is not 0,
 * the first bytes received, as many as were sent, are skipped before the reply is read. The
 * expected order of calls is: set ComName, call NewSerialPort, openPort, any exchanges, then
 * closePort.
 */
using System.Threading;
using System.IO.Ports;
using Walkietalkie.Configure;
using System.Linq;

namespace Walkietalkie.Class
{
    public class PortCommuincation
    {
        /// <summary>
        /// The field starts non-null, so the null branches below only run after Sp has been set to
        /// null.
        /// </summary>
        private SerialPort sp = new SerialPort();

        /// <summary>
        /// Every exchange restarts this timer with its timeout by turning Enabled off, setting
        /// Interval and turning Enabled back on.
        /// </summary>
        private System.Timers.Timer timersend = new System.Timers.Timer();

        /// <summary>
        /// Only ReciveMsg(byte, int) reads this, through the Timeout property.
        /// </summary>
        private int timeout = 6000;

        private int raudrate = 9600;
        private Parity parity = Parity.None;
        private StopBits stopbits = StopBits.One;
        private int databits = 8;
        private string comName;
        /// <summary>
        /// Receives in the order they arrive and has room for 5000 bytes. Any byte past that is
        /// dropped, and reive_count stays at 5000.
        /// </summary>
        private byte[] receive_buf = new byte[5000];
        /// <summary>
        /// Volatile because the DataReceived event thread writes it while the caller's thread polls
        /// it in the wait loops below.
        /// </summary>
        private volatile int reive_count = 0;
        /// <summary>
        /// True when linesingle is 0. Requests are then written in one call, and replies are read
        /// from index 0 of receive_buf.
        /// </summary>
        private bool isdoublesingle = true;

        /// <summary>
        /// Copies the line settings from mode, not from this class's own fields, and sets read and
        /// write timeouts of 1000 ms.
        /// </summary>
        private void sedserial(Model_Class mode)
        {
            sp.BaudRate = mode.raudrate;
            sp.Parity = mode.parity;
            sp.StopBits = mode.stopbits;
            sp.DataBits = mode.databits;
            sp.Handshake = Handshake.None;
            // closePort removes this same handler, so the open and close calls stay paired.
            sp.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
            sp.ReadTimeout = 1000;
            sp.WriteTimeout = 1000;
            isdoublesingle = mode.linesingle == 0 ? true : false;
        }

        public void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int n = sp.BytesToRead;//先记录下来，避免某种原因，人为的原因，操作几次之间时间长，缓存不一致
            if (n > 0)
            {
                byte[] buf = new byte[n];//声明一个临时数组存储当前来的串口数据

                sp.Read(buf, 0, n);
                for (int i = 0; i < n; i++)
                {
                    // The bounds check stops the loop at the buffer's end and discards the rest of
                    // this chunk.
                    if (reive_count >= receive_buf.Length)
                    {
                        break;
                    }
                    receive_buf[reive_count] = buf[i];
                    reive_count++;
                }
            }
        }

        /// <summary>
        /// Applies ComName to the port. SerialPort throws if PortName is set while the port is
        /// open, so call this only while the port is closed.
        /// </summary>
        public void NewSerialPort()
        {
            if (sp == null)
            {
                sp = new SerialPort(ComName);
            }
            else
            {
                sp.PortName = ComName;
            }
        }

        /// <summary>
        /// Does nothing when the port is already open, so the settings in mode take effect only
        /// when the port is closed. The 100 ms sleep follows Open and comes before any write.
        /// </summary>
        public void openPort(Model_Class mode)
        {
            if (sp == null) return;
            if (!sp.IsOpen)
            {
                sedserial(mode);
                sp.Open();
                Thread.Sleep(100); 

            }
        }

        public void closePort()
        {
            if (sp == null) return;
            // Removal with a new delegate still works, because delegates compare equal by target
            // and method.
            if (sp.IsOpen) sp.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
            Thread.Sleep(1000);
            sp.Close();
        }

        /// <summary>
        /// DiscardInBuffer clears only the driver's input. Callers clear receive_buf themselves by
        /// setting reive_count to 0. In the other mode the request is written one byte per Write
        /// call.
        /// </summary>
        public void sendbyte(byte[] send)
        {
            sp.DiscardInBuffer();
            if (isdoublesingle)
            {
                sp.Write(send, 0, send.Count());
            }
            else
            {
                for (int j = 0;j < send.Count();j++)
                {
                    sp.Write(send, j, 1);
                    
                }
            }
        }

        public void sendbyte(byte send)
        {
            sp.DiscardInBuffer();
            byte[] sendmsg = new byte[1];
            sendmsg[0] = send;
            sp.Write(sendmsg, 0, 1);
        }

        /// <summary>
        /// Blocks until the reply equals receive at its offset, and returns nothing. In the other
        /// mode the offset is send's length. For example, sending 8 bytes and expecting 1 waits for
        /// a count of 9, then compares receive_buf[8] with receive[0].
        /// </summary>
        public void sendReceiveByte(byte[] send, byte[] receive, int timeout)
        {
            bool returnflag = true;
            // Reset before sending, so that a reply which arrives quickly is stored from index 0.
            reive_count = 0;
            sendbyte(send);
            timersend.Enabled = false;
            timersend.Interval = timeout;
            timersend.Enabled = true;
            if (isdoublesingle)
            {
                while (reive_count < receive.Count()) ;
            }
            else
            {
                while (reive_count < (receive.Count() + send.Count())) ;
            }
            // Repeats the full comparison while any byte differs, and exits only when every
            // checked byte matches.
            while (returnflag)
            {
                returnflag = false;
                if (isdoublesingle)
                {
                    for (int i = 0; i < receive.Count(); i++)
                    {
                        if (receive_buf[i] != receive[i])
                        {
                            returnflag = true;
                        }
                    }
                }
                else
                {
                    for (int i = send.Count(); i < (receive.Count() + send.Count()); i++)
                    {
                        if (receive_buf[i] != receive[i - send.Count()])
                        {
                            returnflag = true;
                        }
                    }
                }
            }
            // In byte-by-byte mode, waits another 20 ms after a match before returning.
            if (!isdoublesingle) Thread.Sleep(20);
        }

        /// <summary>
        /// Same as the array form, except the offset in the other mode is 1, the single byte sent.
        /// </summary>
        public void sendReceiveByte(byte send, byte[] receive, int timeout)
        {
            bool returnflag = true;
            reive_count = 0;
            sendbyte(send);
            timersend.Enabled = false;
            timersend.Interval = timeout;
            timersend.Enabled = true;
            if (isdoublesingle)
            {
                while (reive_count < receive.Count()) ;
            }
            else
            {
                while (reive_count < (receive.Count() + 1)) ;
            }
            while (returnflag)
            {
                returnflag = false;
                if (isdoublesingle)
                {
                    for (int i = 0; i < receive.Count(); i++)
                    {
                        if (receive_buf[i] != receive[i])
                        {
                            returnflag = true;
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < (receive.Count() + 1); i++)
                    {
                        if (receive_buf[i] != receive[i - 1])
                        {
                            returnflag = true;
                        }
                    }
                }
            }
            if (!isdoublesingle) Thread.Sleep(20);
        }

        /// <summary>
        /// Waits for one reply byte. In the other mode that byte sits at index send.Length, for
        /// example index 8 after an 8-byte request.
        /// </summary>
        public void sendReceiveByte(byte[] send, byte receive, int timeout)
        {
            bool returnflag = true;
            reive_count = 0;
            sendbyte(send);
            timersend.Enabled = false;
            timersend.Interval = timeout;
            timersend.Enabled = true;
            if (isdoublesingle)
            {
                while (reive_count < 1) ;
            }
            else
            {
                while (reive_count < (1 + send.Count())) ;
            }
            while (returnflag)
            {
                returnflag = false;
                if (isdoublesingle)
                {
                    for (int i = 0; i < 1; i++)
                    {
                        if (receive_buf[i] != receive)
                        {
                            returnflag = true;
                        }
                    }
                }
                else
                {
                    for (int i = send.Count(); i < (1 + send.Count()); i++)
                    {
                        if (receive_buf[i] != receive)
                        {
                            returnflag = true;
                        }
                    }
                }
            }
            if (!isdoublesingle) Thread.Sleep(20);
        }

        /// <summary>
        /// Wraps send in a one-element array and hands the work to the array overload.
        /// </summary>
        public void sendReceiveByte(byte send, byte receive, int timeout)
        {
            reive_count = 0;
            sendReceiveByte(new byte[] { send }, receive, timeout);
        }

        /// <summary>
        /// Returns relength bytes copied out of receive_buf. For example, a 4-byte request with
        /// relength 16 in the other mode waits for a count of 20, then copies indices 4 to 19.
        /// relength plus the skipped bytes must not exceed 5000.
        /// </summary>
        public byte[] ReciveMsg(byte[] send, int relength, int timeout)
        {
            reive_count = 0;
            sendbyte(send);
            timersend.Enabled = false;
            timersend.Interval = timeout;
            timersend.Enabled = true;
            byte[] receive = new byte[relength];

            if (isdoublesingle)
            {
                while (reive_count < relength) ;
            }
            else
            {
                while (reive_count < (send.Count() + relength)) ;
            }
            
            if (isdoublesingle)
            {
                for (int i = 0; i < relength; i++)
                {
                    receive[i] = receive_buf[i];
                }
            }
            else
            {
                for (int i = 0; i < relength; i++)
                {
                    receive[i] = receive_buf[i + send.Count()];
                }
            }
            if (!isdoublesingle) Thread.Sleep(20);
            return receive;
        }

        /// <summary>
        /// Uses the Timeout property instead of a parameter. In the other mode it skips one byte,
        /// the request byte.
        /// </summary>
        public byte[] ReciveMsg(byte send, int relength)
        {
            reive_count = 0;
            sendbyte(send);
            timersend.Enabled = false;
            timersend.Interval = Timeout;
            timersend.Enabled = true;
            byte[] receive = new byte[relength];

            if (isdoublesingle)
            {
                while (reive_count < relength) ;
            }
            else
            {
                while (reive_count < (1 + relength)) ;
            }

            if (isdoublesingle)
            {
                for (int i = 0; i < relength; i++)
                {
                    receive[i] = receive_buf[i];
                }
            }
            else
            {
                for (int i = 0; i < relength; i++)
                {
                    receive[i] = receive_buf[i + 1];
                }
            }
            if (!isdoublesingle) Thread.Sleep(20);
            return receive;
        }

        

        /// <summary>
        /// Replacing the port drops the handler subscription. The next openPort adds it to the new
        /// port.
        /// </summary>
        public SerialPort Sp
        {
            get { return sp; }
            set { sp = value; }
        }

        public System.Timers.Timer Timersend
        {
            get { return timersend; }
            set { timersend = value; }
        }

        public int Raudrate
        {
            get { return raudrate; }
            set { raudrate = value; }
        }

        public Parity Parity
        {
            get { return parity; }
            set { parity = value; }
        }

        public StopBits Stopbits
        {
            get { return stopbits; }
            set { stopbits = value; }
        }

        public int Databits
        {
            get { return databits; }
            set { databits = value; }
        }

        public string ComName
        {
            get { return comName; }
            set { comName = value; }
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
    }
}
