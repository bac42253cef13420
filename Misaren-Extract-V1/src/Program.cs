/*
 * Builds one ClientApi, in LAN mode when --lan is given. With --self-test it runs the smoke check,
 * using the last argument as the report path. Otherwise it opens the main form, and --preview
 * passes the last argument on through an environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

static partial class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		try
		{
			using (var api = new ClientApi(args.Contains("--lan")))
			{
				if (args.Contains("--self-test"))
				{
					Smoke(api, args.Last()).GetAwaiter().GetResult();
					return 0;
				}
				if (args.Contains("--preview")) Environment.SetEnvironmentVariable("MISAREN_PREVIEW_PATH", args.Last());
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new MainForm(api));
				return 0;
			}
		}
		catch (Exception error)
		{
			// Errors from building the client are caught here too. In self-test mode the error
			// text replaces the report file, and no dialog is shown.
			if (args.Contains("--self-test")) { File.WriteAllText(args.Last(), "ERROR: " + error.Message, Encoding.UTF8); return 1; }
			MessageBox.Show(error.Message, "Misaren Extract", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return 1;
		}
	}
}
