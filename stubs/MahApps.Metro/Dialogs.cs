// Stand-in for MahApps.Metro: message dialogs shown with System.Windows.MessageBox.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
        Negative,
        Affirmative,
        FirstAuxiliary
    }

    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }
        public string NegativeButtonText { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>
        /// This stub blocks on a modal MessageBox and returns a task that is already completed.
        /// MahApps shows the dialog inside the window and completes the task only when a button is
        /// clicked.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            bool yesNo = style == MessageDialogStyle.AffirmativeAndNegative;
            // MessageBox cannot rename its buttons, so the texts the caller chose go on a last line.
            string names = null;
            if (!string.IsNullOrEmpty(settings?.AffirmativeButtonText))
            {
                names = (yesNo ? "Yes = " : "OK = ") + settings.AffirmativeButtonText;
            }
            if (yesNo && !string.IsNullOrEmpty(settings?.NegativeButtonText))
            {
                names = (names == null ? "" : names + ", ") + "No = " + settings.NegativeButtonText;
            }
            if (names != null)
            {
                message += "\n\n" + names;
            }
            MessageBoxButton buttons = yesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxResult result = window != null
                ? MessageBox.Show(window, message, title, buttons)
                : MessageBox.Show(message, title, buttons);
            return Task.FromResult(result == MessageBoxResult.Yes || result == MessageBoxResult.OK
                ? MessageDialogResult.Affirmative
                : MessageDialogResult.Negative);
        }
    }
}
