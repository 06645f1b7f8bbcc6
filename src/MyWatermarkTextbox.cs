/*
 * A TextBox that, while empty, paints the localized text for its Name as a grey hint through its
 * Background brush, and restores its normal background once text is entered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrewerUI
{
    /// <summary>
    /// A text box that shows the localized text for its own Name in grey while it is empty.
    /// </summary>
    public class MyWatermarkTextbox : TextBox
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UpdateWatermark();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Before initialization Name may not be set yet, so OnInitialized draws the first hint
            // instead.
            if (IsInitialized)
            {
                UpdateWatermark();
            }
        }

        private void UpdateWatermark()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // ClearValue drops the local brush so that the style's or default background shows
                // again.
                ClearValue(BackgroundProperty);
                return;
            }
            var hint = new TextBlock { Text = Localize.LocalizedTexts.Peek(Name), Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) };
            Background = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
        }
    }
}
