/*
 * A WPF control that pairs a text box with a Generate button. The box is bound to the Code
 * dependency property, and the button replaces Code with 12 characters drawn from a cryptographic
 * random source. Code binds two-way by default, so a parent binding receives each typed or
 * generated value.
 */
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Alvavex.UI
{
    /// <summary>
    /// A text box for a code, with a button that fills it with a random code of 12 letters and digits.
    /// </summary>
    public class CustomCodeGenerator : UserControl
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static readonly DependencyProperty CodeProperty = DependencyProperty.Register(
            nameof(Code), typeof(string), typeof(CustomCodeGenerator),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Code
        {
            get { return (string)GetValue(CodeProperty); }
            set { SetValue(CodeProperty, value); }
        }

        public CustomCodeGenerator()
        {
            var box = new TextBox();
            // PropertyChanged pushes every keystroke into Code instead of waiting for focus to
            // leave the box.
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Code)) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var generate = new Button { Content = "Generate", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(6, 0, 6, 0) };
            generate.Click += (s, e) => Code = NewCode(12);
            // The button docks right, and the text box, added last, fills the remaining width.
            DockPanel.SetDock(generate, Dock.Right);
            Content = new DockPanel { Children = { generate, box } };
        }

        private static string NewCode(int length)
        {
            var code = new StringBuilder(length);
            var b = new byte[1];
            using (var rng = new RNGCryptoServiceProvider())
            {
                // Rejected bytes add nothing, so the loop can run more often than length.
                while (code.Length < length)
                {
                    rng.GetBytes(b);
                    // 248 = 4 * 62: higher bytes are dropped so every character is equally likely.
                    if (b[0] < 248)
                    {
                        // With 62 characters, byte 0 gives 'A' and byte 247 gives 247 % 62 = 61,
                        // which is '9'.
                        code.Append(Characters[b[0] % Characters.Length]);
                    }
                }
            }
            return code.ToString();
        }
    }
}
