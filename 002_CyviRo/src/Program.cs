/*
 * Stores the command-line arguments where Form1 can read them, then runs the form until
 * Application.Exit.
 */
using System;
using System.Windows.Forms;

namespace CyviRo
{
    static class Program
    {
        /// <summary>
        /// Null until Main assigns it, which happens before the form and its worker thread exist.
        /// </summary>
        public static string[] args = null;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] _args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            args = _args;
            Application.Run(new Form1());
        }
    }
}
