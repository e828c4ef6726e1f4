/*
 * Checks the form MainForm builds from the copied Model.xml, and how the model menu, the port list
 * and the .dat helpers change it. Private methods are called through Window.Call. A second Start
 * in the same folder shows which model persists.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Walkietalkie.Class;
using Xunit;

namespace Walkietalkie.Tests
{
	public class MainFormTests : Window
	{
		[Fact]
		public void StartShowsModelsEditorsAndPorts()
		{
			Assert.Equal(new[] { "ModelA", "ModelB" }, Menu("modelToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			NumericUpDown[] editors = Editors;
			Assert.Equal(20, editors.Length);
			Assert.Equal(20, Find<Panel>("mainpanel").Controls.OfType<Label>().Count());
			// "Freq Shift|1" is signed, "Squelch|0" is not.
			Assert.Equal(new decimal[] { -128, 127 }, new[] { editors[3].Minimum, editors[3].Maximum });
			Assert.Equal(new decimal[] { 0, 255 }, new[] { editors[0].Minimum, editors[0].Maximum });
			// The status-strip list mirrors Com.GetCom, and its first port is both shown and
			// chosen.
			string[] ports = Com.GetCom();
			Assert.Equal(ports, Ports.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			Assert.Equal(ports[0], Ports.Text);
			Assert.Equal(ports[0], MainForm.port.ComName);
		}

		[Fact]
		public void ModelMenuRebuildsPanelAndIsKeptForNextStart()
		{
			Menu("modelToolStripMenuItem").DropDownItems["ModelB"].PerformClick();
			Assert.Equal(10, Editors.Length);
			// ModelB's startadr is "01 20".
			Assert.Equal(288, MainForm.regulate.Startadr);
			// The "01 20" tokens give 1*256 + 0x20 = 288.
			Assert.Equal(16, MainForm.regulate.Datalenth);
			Assert.Equal(1, MainForm.model.linesingle);
			XmlDocument saved = new XmlDocument();
			saved.Load(Path.Combine(folder, "Model.xml"));
			Assert.Equal("ModelB", saved.SelectSingleNode("Model/CurModel").InnerText);
			// This start reads the rewritten Model.xml, so ModelB and its 10 settings come back.
			form = Start();
			Assert.Equal(10, Editors.Length);
		}

		[Fact]
		public void HoverRefreshesPortsAndPickChoosesPort()
		{
			Ports.DropDownItems.Clear();
			// OnMouseEnter is protected, so reflection raises the hover that refills the emptied
			// list.
			typeof(ToolStripItem).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ports, new object[] { System.EventArgs.Empty });
			Assert.Equal(Com.GetCom().Length, Ports.DropDownItems.Count);
			ToolStripItem last = Ports.DropDownItems[Ports.DropDownItems.Count - 1];
			last.PerformClick();
			Assert.Equal(last.Text, Ports.Text);
			Assert.Equal(last.Text, MainForm.port.ComName);
		}

		[Fact]
		public void SavedDatOpensWithItsModelAndValues()
		{
			Editors[0].Value = 7;
			Editors[3].Value = -5;
			Editors[16].Value = 200;
			// The saved string is "Walkie", a tilde, then markup that starts with a tag.
			string dat = (string)Call("GetSaveDat");
			Assert.StartsWith("Walkie~<", dat);
			string path = Path.Combine(folder, "a.dat");
			Assert.True(Com.WriteDat(path, dat));
			// Switching to ModelB first shows that ShowDat restores the file's model, not the
			// current one.
			Menu("modelToolStripMenuItem").DropDownItems["ModelB"].PerformClick();
			// What OpenDat does once the dialog has named the file.
			string str = Com.Deserialize(path);
			Assert.Equal("Walkie", str.Split('~')[0]);
			Call("ShowDat", str.Split('~')[1]);
			Assert.Equal(20, Editors.Length);
			Assert.Equal(new decimal[] { 7, -5, 200 }, new[] { Editors[0].Value, Editors[3].Value, Editors[16].Value });
			Assert.Equal(0, Editors[1].Value);
		}

		[Fact]
		public void ModelXmlTokensBecomeProtocolBytes()
		{
			Assert.Equal(244, Com.hexToDec("F4"));
			// The handshake bytes built from Model.xml's hex tokens equal a fresh Agreement's
			// defaults, and the start tokens F4 00 give 0xF4*256 = 62464.
			Assert.Equal(new Agreement().Firstconn, MainForm.agreement.Firstconn);
			Assert.Equal(new Agreement().Secondconnre, MainForm.agreement.Secondconnre);
			Assert.Equal(0xF400, MainForm.regulate.Startadr);
		}

		[Fact]
		public void FileThatIsNoDatIsRefused()
		{
			string path = Path.Combine(folder, "Model.xml");
			// Model.xml holds no serialized string and none.dat does not exist, so Deserialize
			// returns "" for both and neither starts with Walkie.
			Assert.NotEqual("Walkie", Com.Deserialize(path).Split('~')[0]);
			Assert.NotEqual("Walkie", Com.Deserialize(Path.Combine(folder, "none.dat")).Split('~')[0]);
		}
	}
}
