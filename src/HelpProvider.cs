/*
 * Adds an attached HelpString property, and the static constructor registers a Help command
 * binding for the whole FrameworkElement class.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BrewerUI
{
    public static class HelpProvider
    {
      public static readonly DependencyProperty HelpString =
        DependencyProperty.RegisterAttached("HelpString", typeof(string), typeof(HelpProvider));

      public static void SetHelpString(DependencyObject obj, string value)
      {
        obj.SetValue(HelpString, value);
      }

      public static string GetHelpString(DependencyObject obj)
      {
        return (string)obj.GetValue(HelpString);
      }

      /// <summary>
      /// This is called whenever the help key is pressed
      /// </summary>
      private static void Invoked(object sender, ExecutedRoutedEventArgs e)
      {
          throw new NotSupportedException();
      }

        /// <summary>
        /// Help is enabled only for elements whose HelpString is set; otherwise CanExecute keeps
        /// its default of false.
        /// </summary>
        private static void CanInvoke(object sender, CanExecuteRoutedEventArgs e)
        {
            if(GetHelpString(sender as FrameworkElement)!= null)
                e.CanExecute = true;
        }

      /// <summary>
      /// The static constructor runs before any static member is first used, so the binding exists
      /// once HelpString is touched.
      /// </summary>
      static HelpProvider()
      {
        CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
          new CommandBinding(ApplicationCommands.Help, Invoked, CanInvoke));
      }
    }
}
