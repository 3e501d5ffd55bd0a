/*
 * Opens the account settings screen when the first argument is exactly "SMSUsers", otherwise the
 * send screen.
 */
using System;
using System.Windows.Forms;

namespace fenvobex
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(args.Length > 0 && args[0] == "SMSUsers" ? (Form)new SMSUsers() : new SMSSend());
        }
    }
}
