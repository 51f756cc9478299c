/*
 * Entry point that turns on visual styles and runs the argument-based MainForm on a
 * single-threaded apartment thread, as Windows Forms requires.
 */
using System;
using System.Windows.Forms;

namespace PxEtCatConfig
{
    static class Program
    {
        /// <summary>
        /// Il punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            Application.Run(new MainForm(args));
        }
    }
}
