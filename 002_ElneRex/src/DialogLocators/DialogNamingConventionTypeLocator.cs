/*
 * Finds the dialog type for a view model by rewriting the view model's full type name and loading
 * that name from the view model's own assembly. Results go into a static DialogTypeRegistry shared
 * by every instance. Each view model type is therefore resolved by name once, and later calls are
 * answered from the cache.
 */
using MvvmDialogs.DialogTypeLocators;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Core;

namespace ElneRex.DialogLocators
{
  public class DialogNamingConventionTypeLocator : IDialogTypeLocator {
    internal static readonly DialogTypeRegistry Registry = new DialogTypeRegistry();

    public Type Locate(INotifyPropertyChanged viewModel) {
      if (viewModel == null) {
        throw new ArgumentNullException("viewModel");
      }

      Type viewModelType = viewModel.GetType();
      // A cache hit skips the name rewriting and the reflection lookup entirely.
      Type cachedDialogType = Registry.Resolve(viewModelType);
      if (cachedDialogType != null) {
        return cachedDialogType;
      }

      string viewModelName = GetDialogName(viewModelType);
      Assembly viewModelAssembly = GetAssembly(viewModelType);
      Type result = viewModelAssembly.GetType(viewModelName);
      // Assembly.GetType returns null for an unknown name, so a missing dialog class shows up here
      // as an InvalidOperationException.
      if (result == null) {
        throw new InvalidOperationException(BuildMessage("Could not locate dialog type for view model " + viewModelName + "."));
      }

      Registry.Register(viewModelType, result);
      return result;
    }

    private static string GetDialogName(Type viewModelType) {
      string viewModelName = viewModelType.FullName.Replace(EmbeddedStrings.ReadString(29859), EmbeddedStrings.ReadString(29884));
      if (!viewModelName.EndsWith(EmbeddedStrings.ReadString(29903), StringComparison.OrdinalIgnoreCase))
      {
        throw new InvalidOperationException(BuildMessage("The type name for view model " + viewModelType));
      }

      // Drops the last five characters, the length of "Model"; a 20-character name keeps its first
      // 15.
      return viewModelName.Substring(0, viewModelName.Length - "Model".Length);
    }

    private static Assembly GetAssembly(Type viewModelType) {
      return viewModelType.Assembly;
    }

    private static string BuildMessage(string p1)
    {
      return p1 + Environment.NewLine + EmbeddedStrings.ReadString(30133);
    }
  }
}
