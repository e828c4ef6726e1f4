using System.Windows.Forms;

namespace Walkietalkie
{
	/// <summary>
	/// The form MainForm derives from.
	/// </summary>
	public class MainBaseForm : Form
	{
	}
}
