/*
 * Contract for showing a modal save/cancel dialog; Module binds it to DialogFacade as a singleton.
 */
using LT8277.Dialogs.DialogService;
using PeanutButter.INI;
using System.Windows;

namespace LT8277.Dialogs.DialogFacade
{
    public interface IDialogFacade
    {
        DialogResult ShowDialogSaveCancel(string message, INIFile settings, Window owner);        
    }
}
