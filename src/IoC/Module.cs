/*
 * Ninject bindings: one shared DialogFacade serves IDialogFacade, and each request gets a new
 * MainWindowViewModel.
 */
using LT8277.Dialogs.DialogFacade;
using LT8277.ViewModels;
using Ninject.Modules;

namespace LT8277.IoC
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Bind<IDialogFacade>().To<DialogFacade>().InSingletonScope();
            Bind<MainWindowViewModel>().ToSelf();
        }
    }
}
