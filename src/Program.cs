/*
 * Shows the control window as the main form, passing it the first command-line argument or an
 * empty string.
 */
using System;
using System.Windows.Forms;

namespace Crawler
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new ControlForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
