using System.Linq;
using System.Windows.Forms;
using Stubs;
using Xunit;

namespace Walkietalkie.Tests
{
	/// <summary>
	/// Transfers through the stand-in port and radio (stubs/SerialPort.cs).
	/// </summary>
	public class RadioTests : Window
	{
		private void Transfer(string button)
		{
			Find<Button>(button).PerformClick();
			Assert.All(Editors, e => Assert.False(e.Enabled));
			Pump(() => Editors.All(e => e.Enabled), 10);
		}

		private void SetValues(decimal[] values)
		{
			for (int i = 0; i < values.Length; i++)
				Editors[i].Value = values[i];
		}

		// ModelA: 20 settings, signed at 3, 11, 17 and 19.
		private static readonly decimal[] valuesA = { 1, 2, 3, -1, 5, 6, 7, 8, 9, 10, 11, -128, 13, 14, 15, 16, 17, 127, 19, -20 };

		[Fact]
		public void WriteStoresEachBlockAtItsAddress()
		{
			SetValues(valuesA);
			for (int i = 0xF414; i < 0xF418; i++)
				Radio.Memory[i] = 0xAA;
			Transfer("btnWrite");
			// Three blocks of 8 from F400, the last one partial; -1 is stored as 255.
			byte[] expected = { 1, 2, 3, 255, 5, 6, 7, 8, 9, 10, 11, 128, 13, 14, 15, 16, 17, 127, 19, 236 };
			Assert.Equal(expected, Radio.Memory.Skip(0xF400).Take(20));
			// The partial block writes nothing past the last setting.
			Assert.Equal(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA }, Radio.Memory.Skip(0xF414).Take(4));
		}

		[Fact]
		public void WriteTakesTheValueBeingTyped()
		{
			// Two keystrokes leave "42" in the editor's box, not yet committed to its Value.
			TextBox box = Editors[0].Controls.OfType<TextBox>().Single();
			box.Text = "4";
			box.Text = "42";
			// As on Windows under a debugger, a control touched from another thread throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				Menu("editItem").DropDownItems["writeToolStripMenuItem"].PerformClick();
				Pump(() => Editors.All(e => e.Enabled), 10);
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = false;
			}
			Assert.Equal(42, Radio.Memory[0xF400]);
		}

		[Fact]
		public void ReadBringsBackWhatWasWritten()
		{
			SetValues(valuesA);
			Transfer("btnWrite");
			SetValues(new decimal[20]);
			Transfer("btnRead");
			// 255 comes back as -1 in a signed setting.
			Assert.Equal(valuesA, Editors.Select(e => e.Value));
		}

		[Fact]
		public void SingleWireModelWorksOnCom2()
		{
			Menu("modelToolStripMenuItem").DropDownItems["ModelB"].PerformClick();
			Ports.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "COM2").PerformClick();
			decimal[] values = { 21, 22, 23, -4, 25, 26, 27, 28, -9, 30 };
			SetValues(values);
			Transfer("btnWrite");
			Assert.Equal(new byte[] { 21, 22, 23, 252, 25, 26, 27, 28, 247, 30 }, Radio.Memory.Skip(0x120).Take(10));
			SetValues(new decimal[10]);
			Transfer("btnRead");
			Assert.Equal(values, Editors.Select(e => e.Value));
		}
	}
}
