using System;
using System.Windows.Forms;

namespace OrderPrintingServer
{
    static class Program
    {
        /// <summary>
        /// Service methods read this field, so it must be assigned before calls arrive.
        /// </summary>
        public static Form2 Form;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();               // Enables visual styles for the current application.
            Application.SetCompatibleTextRenderingDefault(false);
            // Subscribing here only observes the exception; it does not stop the process from
            // terminating.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            try
            {
                Form = new Form2();

            }
            catch (Exception)
            {
                throw;
            }
           // Serves to start RCommunicator
            OrderPrintingService.RCommunicator = OrderPrintingService.RCommunicator;
            Application.Run(Form);                          // Creates a standard application context for the application, and then runs a standard message loop on the current thread, ending the loop when the ApplicationContext fires its ExitThread event.
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
    }
}
