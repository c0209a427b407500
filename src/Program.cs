/*
 * Entry point on an STA thread: it builds App.Main, runs the Windows Forms message loop only while
 * Globals.continuar stays 0, and shows any startup exception in a client message box.
 */
using System;

namespace GenerarFacturas
{
    class Program
    {
        /// <summary>
        /// Clase principal de todo complemento
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                App.Main oComplemento = new App.Main();
                if (App.Globals.continuar == 0) System.Windows.Forms.Application.Run();
            }
            catch (Exception ex)
            {
                App.Globals.SBO_Application.MessageBox(ex.Message.ToString(), 1, "Ok", "", "");
            }
        }
    }
}
