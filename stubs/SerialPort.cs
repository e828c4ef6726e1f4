// Stand-in for System.IO.Ports.SerialPort and the radio on it, compiled into the program where
// it is not built on Windows: Mono's SerialPort never raises DataReceived, so no transfer can end
// there. It has only the members the program calls, and two ports: COM1, a two-wire cable, and
// COM2, a single-wire cable that hands back every byte written before the radio's answer.
// DataReceived is raised on the writing thread as soon as bytes wait for the program.
using System.Collections.Generic;

namespace System.IO.Ports
{
	public class SerialPort
	{
		private readonly Queue<byte> input = new Queue<byte>();
		private Stubs.Radio radio;
		private string portName;

		public SerialPort()
		{
		}

		public SerialPort(string portName)
		{
			PortName = portName;
		}

		public event SerialDataReceivedEventHandler DataReceived;

		/// <summary>
		/// Like System.dll's port, it can't be set while the port is open.
		/// </summary>
		public string PortName
		{
			get { return portName; }
			set
			{
				if (IsOpen)
					throw new InvalidOperationException("'PortName' cannot be set while the port is open.");
				portName = value;
			}
		}
		public int BaudRate { get; set; }
		public Parity Parity { get; set; }
		public StopBits StopBits { get; set; }
		public int DataBits { get; set; }
		public Handshake Handshake { get; set; }
		public int ReadTimeout { get; set; }
		public int WriteTimeout { get; set; }

		public bool IsOpen
		{
			get { return radio != null; }
		}

		public int BytesToRead
		{
			get { lock (input) return input.Count; }
		}

		public static string[] GetPortNames()
		{
			return new[] { "COM1", "COM2" };
		}

		/// <summary>
		/// The radio starts a new session, waiting for the handshake.
		/// </summary>
		public void Open()
		{
			if (Array.IndexOf(GetPortNames(), PortName) < 0)
				throw new IOException("The port '" + PortName + "' does not exist.");
			radio = new Stubs.Radio();
		}

		public void Close()
		{
			radio = null;
			DiscardInBuffer();
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			lock (input)
			{
				int n = Math.Min(count, input.Count);
				for (int i = 0; i < n; i++)
					buffer[offset + i] = input.Dequeue();
				return n;
			}
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			if (radio == null)
				throw new InvalidOperationException("The port is closed.");
			for (int i = offset; i < offset + count; i++)
			{
				if (PortName == "COM2")
					Arrive(new[] { buffer[i] });
				Arrive(radio.Take(buffer[i]));
			}
		}

		public void DiscardInBuffer()
		{
			lock (input) input.Clear();
		}

		private void Arrive(byte[] bytes)
		{
			if (bytes.Length == 0)
				return;
			lock (input)
			{
				foreach (byte b in bytes)
					input.Enqueue(b);
			}
			SerialDataReceivedEventHandler handler = DataReceived;
			if (handler != null)
				handler(this, null);
		}
	}
}

namespace Stubs
{
	/// <summary>
	/// Stand-in radio. Handshake: 02 50 52 4F 47 52 41 4D gets 06, 02 gets the ident, 06 gets 06.
	/// Then 52 hi lo n gets those four bytes and n bytes of memory from hi*256+lo; 57 hi lo n and n
	/// bytes stores them and gets 06; 62 ends the session. Anything else gets no answer.
	/// </summary>
	public class Radio
	{
		/// <summary>
		/// Starts as zeros and lasts as long as the process.
		/// </summary>
		public static readonly byte[] Memory = new byte[65536];

		private static readonly byte[] Start = { 0x02, 0x50, 0x52, 0x4F, 0x47, 0x52, 0x41, 0x4D };
		private static readonly byte[] Ident = { 0x53, 0x4D, 0x40, 0x35, 0x35, 0x38, 0xFF, 0xFF };
		private static readonly byte[] Ack = { 0x06 };
		private static readonly byte[] None = new byte[0];

		private readonly List<byte> frame = new List<byte>();
		// 0: waits for Start, 1: for 02, 2: for 06, 3: for commands.
		private int stage;

		/// <summary>
		/// Takes one byte from the cable and gives back the answer it completes, if any.
		/// </summary>
		public byte[] Take(byte b)
		{
			frame.Add(b);
			if (stage == 0)
			{
				if (b != Start[frame.Count - 1])
					frame.Clear();
				else if (frame.Count == Start.Length)
					return Next(Ack);
				return None;
			}
			if (stage == 1)
				return b == 0x02 ? Next(Ident) : Drop();
			if (stage == 2)
				return b == 0x06 ? Next(Ack) : Drop();
			if (b == 0x62 && frame.Count == 1)
			{
				stage = 0;
				return Drop();
			}
			if (frame[0] != 0x52 && frame[0] != 0x57)
				return Drop();
			if (frame.Count < 4 || (frame[0] == 0x57 && frame.Count < 4 + frame[3]))
				return None;
			int address = frame[1] * 256 + frame[2];
			int length = frame[3];
			byte[] answer = Ack;
			if (frame[0] == 0x52)
			{
				answer = new byte[4 + length];
				frame.CopyTo(answer);
				for (int i = 0; i < length; i++)
					answer[4 + i] = Memory[(address + i) & 0xFFFF];
			}
			else
			{
				for (int i = 0; i < length; i++)
					Memory[(address + i) & 0xFFFF] = frame[4 + i];
			}
			frame.Clear();
			return answer;
		}

		private byte[] Next(byte[] answer)
		{
			stage++;
			frame.Clear();
			return answer;
		}

		private byte[] Drop()
		{
			frame.Clear();
			return None;
		}
	}
}
