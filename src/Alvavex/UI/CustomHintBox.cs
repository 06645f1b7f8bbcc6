/*
 * A WPF control that shows wrapping text in a TextBlock with a margin of 2; HintBoxText reads and
 * writes that TextBlock's text directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvavex.UI
{
    /// <summary>
    /// Shows a hint text that wraps.
    /// </summary>
    public class CustomHintBox : UserControl
    {
        private readonly TextBlock text_ = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2) };

        public CustomHintBox()
        {
            Content = text_;
        }

        /// <summary>
        /// A plain property, not a dependency property, so a binding cannot target it.
        /// </summary>
        public string HintBoxText
        {
            get { return text_.Text; }
            set { text_.Text = value; }
        }
    }
}
