using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Walkietalkie.Tests
{
	/// <summary>
	/// Opens MainForm as Program does, in a folder of its own that holds a copy of Model.xml, so
	/// the Model.xml beside the tests is never rewritten.
	/// </summary>
	public abstract class Window : IDisposable
	{
		protected readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private readonly List<MainForm> forms = new List<MainForm>();
		protected MainForm form;

		protected Window()
		{
			Directory.CreateDirectory(folder);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model.xml"), Path.Combine(folder, "Model.xml"));
			Environment.CurrentDirectory = folder;
			form = Start();
		}

		/// <summary>
		/// A new start of the program in the same folder.
		/// </summary>
		protected MainForm Start()
		{
			MainForm started = new MainForm();
			forms.Add(started);
			started.Show();
			Application.DoEvents();
			return started;
		}

		public void Dispose()
		{
			foreach (MainForm started in forms)
			{
				// The constructor hooks the shared port's timer: unhook, or a later transfer
				// would reach this closed form.
				MainForm.port.Timersend.Elapsed -= started.TimerSend_Elapsed;
				started.Dispose();
			}
			Application.DoEvents();
		}

		protected T Find<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		protected NumericUpDown[] Editors
		{
			get { return Find<Panel>("mainpanel").Controls.OfType<NumericUpDown>().ToArray(); }
		}

		protected ToolStripDropDownButton Ports
		{
			get { return (ToolStripDropDownButton)Find<StatusStrip>("statusStrip1").Items["cmbCom"]; }
		}

		protected ToolStripMenuItem Menu(string name)
		{
			return (ToolStripMenuItem)Find<MenuStrip>("menuStrip1").Items[name];
		}

		protected object Call(string method, params object[] args)
		{
			return typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
		}

		protected static void Pump(Func<bool> done, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}
	}
}
