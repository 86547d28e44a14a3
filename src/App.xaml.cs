using System;
using System.Linq;
using System.Windows;

namespace NDT
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const string TAG = "[App] ";


        /// <summary>
        /// Runs once at startup. The native layer must initialize before any window is created.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // Initialize DLL
            if (DLL.Init() < 0)
            {
                // Shutdown only queues the exit, so the return below keeps the main window from
                // being created after a failed init.
                MessageBox.Show(DLL.critical_error, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            // Create and Show the main window
            MainWindow w_main = new MainWindow();
            w_main.Show();            

            return;
        }

        private void Application_Exit(object sender, EventArgs e)
        {
            // End the key activation session before shutting down the DLL.
            KeyActivation.EndSession();
            // Runs last so that nothing above is still using the DLL when it is torn down.
            DLL.Shutdown();
        }

        /*
         * this handles unhandled exceptions from our code somewhere out there that we didn't expect to be thrown or forgot to handle.  We show a simple dialog.
         */
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(TAG + "An unhandled exception just occurred: " + e.Exception.Message, "zaltatro Network Utility", MessageBoxButton.OK, MessageBoxImage.Warning);

            // mark that we've handled it so the application doesn't crash
            e.Handled = true;
        }
    }
}
