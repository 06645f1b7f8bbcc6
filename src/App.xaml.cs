using System;
using System.IO;
using System.Windows;

namespace BrewerUI
{
    /// <summary>
    /// The start: settings file = first argument, else settings.xml beside the exe. Exits 0 when
    /// the job was saved, 1 when it was cancelled.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            string file = e.Args.Length > 0 ? e.Args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            ProfileManager manager = new ProfileManager(new SettingsConnector(file));
            MainWindow window = new MainWindow(manager);
            bool saved = new SavingWorkflow(window, manager).run();
            window.dispose();
            Shutdown(saved ? 0 : 1);
        }
    }
}
