using System.Windows;
using LT8277.IoC;
using LT8277.ViewModels;
using LT8277.Views;
using Ninject;

namespace LT8277
{
    /// <summary>
    /// Shows the main window with its view model from the container.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new MainWindow
                         {
                             DataContext = Container.Instance.Kernel.Get<MainWindowViewModel>()
                         };
            window.Show();
        }
    }
}
