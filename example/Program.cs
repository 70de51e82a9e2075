/*
 * Reads the command line as the CRM shell would pass it, sets a German culture, builds the demo
 * host over the program's directory and runs the host window until it closes.
 */
namespace Gardatra.DataView.Example
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Starts the pane as the CRM shell would: [category] [address id] [/design] [/dmsview].
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // An argument counts as the category only if it is no switch and not all digits;
            // "Belege 2 /design" gives category Belege, address 2 and design mode.
            string category = args.FirstOrDefault(a => !a.StartsWith("/") && !a.All(char.IsDigit));
            string address = args.FirstOrDefault(a => a.All(char.IsDigit)) ?? "1";
            bool design = args.Any(a => string.Compare(a, "/design", true) == 0);
            bool dmsView = args.Any(a => string.Compare(a, "/dmsview", true) == 0);

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Application.EnableVisualStyles();
            DemoHost host = new DemoHost(AppDomain.CurrentDomain.BaseDirectory);
            Application.Run(new HostForm(host, category, int.Parse(address), design, dmsView));
        }
    }
}
