/*
 * Entry point that runs the frmIDC_V window on an STA thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace IDC_V_Sample
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new frmIDC_V());
		}
	}
}
