/*
 * Builds a WPF password entry from a PasswordBox and a TextBox stacked in one Grid cell. A check
 * box swaps which of the two is visible, and each box's change handler copies its text into the
 * other.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvavex.UI
{
    /// <summary>
    /// A password box with a check box that shows the password as plain text. The two boxes are
    /// kept equal, and the PasswordBox.PasswordChanged event bubbles out of the control.
    /// </summary>
    public class CustomPasswordBox : UserControl
    {
        public PasswordBox SecuredPassword { get; } = new PasswordBox();
        public TextBox PlainTextPassword { get; } = new TextBox { Visibility = Visibility.Collapsed };

        public CustomPasswordBox()
        {
            // Starts unchecked, which matches the plain text box starting out collapsed.
            var show = new CheckBox { ToolTip = "Show password", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            show.Checked += (s, e) => ShowPlainText(true);
            show.Unchecked += (s, e) => ShowPlainText(false);
            SecuredPassword.PasswordChanged += (s, e) =>
            {
                // The inequality checks end the back-and-forth: a copy raises the other box's
                // change event once, and that handler then finds both texts equal.
                if (PlainTextPassword.Text != SecuredPassword.Password)
                {
                    PlainTextPassword.Text = SecuredPassword.Password;
                }
            };
            PlainTextPassword.TextChanged += (s, e) =>
            {
                if (SecuredPassword.Password != PlainTextPassword.Text)
                {
                    SecuredPassword.Password = PlainTextPassword.Text;
                }
            };
            DockPanel.SetDock(show, Dock.Right);
            // Both boxes share one Grid cell, so whichever is visible takes the same space.
            Content = new DockPanel { Children = { show, new Grid { Children = { SecuredPassword, PlainTextPassword } } } };
        }

        private void ShowPlainText(bool plain)
        {
            PlainTextPassword.Visibility = plain ? Visibility.Visible : Visibility.Collapsed;
            SecuredPassword.Visibility = plain ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
