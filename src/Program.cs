/*
 * Builds the main form, passes it the command-line arguments, then runs its message loop.
 */
using System;
using System.Windows.Forms;

namespace MimeVo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            MainForm form = new MainForm();
            form.CmdLine(args);
            Application.Run(form);
        }
    }
}
