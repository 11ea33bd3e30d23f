/*
 * Starts the application only if no other copy holds the named mutex in this session. A second
 * launch finds it already existing, shows a message and returns before any form is created.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace MultiprojectTimer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool createdNew;
            singleInstanceMutex = new Mutex(false, @"Local\MultiProjectTimer", out createdNew);

            if (!createdNew)
            {
                MessageBox.Show("The timer is already running.", "Multiproject Timer");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Kept in a static field so the mutex stays referenced, and its name held, for the life of
        /// the process.
        /// </summary>
        private static Mutex singleInstanceMutex;
    }
}
