/*
 * Runs MainForm on an STA thread until that form closes.
 */
using System;
using System.Windows.Forms;

namespace Walkietalkie
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
