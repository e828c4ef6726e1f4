/*
 * Clicks MainForm's New, Exit, Setting and Print controls on the form Window opens for each test,
 * and checks what each handler leaves behind: zeroed editors, a disposed form, a refilled port
 * list, and a PDF listing every label with its value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Walkietalkie.Tests
{
	public class HandlerTests : Window
	{
		[Fact]
		public void NewSetsEveryEditorToZero()
		{
			// One unsigned and one signed editor are set to nonzero values, so the zero check
			// shows that New cleared both.
			Editors[0].Value = 12;
			Editors[3].Value = -5;
			Find<Button>("btnNew").PerformClick();
			Assert.Equal(20, Editors.Length);
			Assert.All(Editors, e => Assert.Equal(0, e.Value));
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			Menu("fileItem").DropDownItems["exitItem"].PerformClick();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void SettingOpensTheFilledPortList()
		{
			// Emptying the list and the chosen port shows that Setting itself refills both of
			// them.
			Ports.DropDownItems.Clear();
			MainForm.port.ComName = null;
			Find<Button>("btnSetting").PerformClick();
			Assert.True(Ports.DropDown.Visible);
			Assert.Equal(new[] { "COM1", "COM2" }, Ports.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			Assert.Equal("COM1", MainForm.port.ComName);
			Ports.HideDropDown();
		}

		/// <summary>
		/// Needs the stand-in printer of stubs/printer.sh, which writes each job under ~/PDF.
		/// </summary>
		[Fact]
		public void PrintWritesEveryLabelAndValue()
		{
			Editors[0].Value = 12;
			Editors[3].Value = -5;
			string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			Directory.CreateDirectory(pdfs);
			string[] before = Directory.GetFiles(pdfs);
			Find<Button>("btnPrint").PerformClick();
			string text = "";
			// Files already in the folder before the click are skipped, and the loop polls for up
			// to 30 seconds because the printer writes the job later.
			Pump(() =>
			{
				string pdf = Directory.GetFiles(pdfs).Except(before).FirstOrDefault();
				// Runs of whitespace collapse to one space, so a label and its value match as
				// "label value" however the PDF lays them out.
				text = pdf == null ? "" : Regex.Replace(PdfText(pdf), @"\s+", " ");
				return text.Contains("RX Trim");
			}, 30);
			Label[] labels = Find<Panel>("mainpanel").Controls.OfType<Label>().ToArray();
			for (int i = 0; i < labels.Length; i++)
				Assert.Contains(labels[i].Text + " " + Editors[i].Value, text);
		}

		private static string PdfText(string pdf)
		{
			// Given "-" as its output file, pdftotext writes the extracted text to standard
			// output, which is read here.
			ProcessStartInfo info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(info))
			{
				string text = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return text;
			}
		}
	}
}
