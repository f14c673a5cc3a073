using System;
using System.Windows.Forms;
using TestApp.globDef;
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.dof;
using TestApp.editor;
using TestApp.editor.DCEL;
using TestApp.temp;

namespace TestApp
{
	static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			// Must run before any window is created, so it comes before the app form is built.
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			App_DCELTest h = new App_DCELTest();
			Application.Run(h);
		}
	}
}
