/*
 * Picks the window class for a requested dialog type from that type's attributes alone; the dialog
 * type itself is never instantiated.
 */
using System;
using MvvmDialogs;
using MvvmDialogs.DialogFactories;
using ElneRex.DialogLocators;

namespace ElneRex.DialogLocators
{
  public class DialogFactory : IDialogFactory {
    public IWindow Create(Type dialogType) {
      if (dialogType == null) {
        throw new ArgumentNullException("dialogType");
      }

      var metadata = System.ComponentModel.TypeDescriptor.GetAttributes(dialogType);

      // This matches only a DisplayName of exactly "square"; any other name, or no DisplayName at
      // all, gives the standard DialogWindow.
      if(metadata.Contains(new System.ComponentModel.DisplayNameAttribute("square"))) {
        return new DialogWrapper<Dialogs.SquareDialogWindow>();
      } else {
        return new DialogWrapper<Dialogs.DialogWindow>();
      }
    }
  }
}
