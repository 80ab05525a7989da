using System;
using System.Windows;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// The program: one Ninject kernel holds the shell's bindings and those of the modules.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            IoC.Default = new StandardKernel(
                new ShellModule(),
                // The modules, each also a project reference of Lormevex.Management.Manager.csproj:
                new BackupRestoreModule.Module(),
                new SchemaAdminModule.Module(),
                new SecurityAdminModule.Module(),
                new UserModule.Module(),
                new RecycleBin.Module());
            // The shell is the main window, created below.
            IoC.Default.Bind<IShell>().ToMethod(c => Manager.MainWindow.Default);

            UserOptions.Default.Load();

            var app = new App();
            app.DispatcherUnhandledException += (o, e) =>
            {
                ErrorHandler.DisplayErrorMessage(e.Exception, null, ErrorTypes.Critical);
                e.Handled = true;
            };
            app.Exit += (o, e) => UserOptions.Default.Save();
            app.Run(new MainWindow());
        }
    }
}
