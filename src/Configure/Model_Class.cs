using System.IO.Ports;

namespace Walkietalkie.Configure
{
	/// <summary>
	/// Serial settings of the current model: loadModeSet sets raudrate and linesingle from
	/// Model.xml, sedserial applies them to the port.
	/// </summary>
	public class Model_Class
	{
		public int raudrate;
		/// <summary>
		/// 0 for a two-wire cable, any other value for a single-wire cable that echoes.
		/// </summary>
		public int linesingle;
		public Parity parity = Parity.None;
		public StopBits stopbits = StopBits.One;
		public int databits = 8;
	}
}
