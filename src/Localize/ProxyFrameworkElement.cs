using System;

namespace BrewerUI.Localize
{
    /// <summary>
    /// Holds the text for a name that is not a XAML element, such as a window title part, and
    /// tells its owner through UpdateView when the text is refreshed.
    /// </summary>
    public class ProxyFrameworkElement
    {
        private bool isVisible_;

        public string Name { get; set; }

        public string Content { get; set; }

        public Action UpdateView { get; set; }

        /// <summary>
        /// Becoming visible refreshes the text.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible_; }
            set
            {
                if (value && !isVisible_)
                {
                    Content = LocalizedTexts.Peek(Name);
                    UpdateView?.Invoke();
                }
                isVisible_ = value;
            }
        }

        public static void Builder(ref ProxyFrameworkElement proxy, string name, Action updateView, bool updateNow)
        {
            proxy = new ProxyFrameworkElement { Name = name, UpdateView = updateView, Content = LocalizedTexts.Peek(name) };
            if (updateNow)
                updateView();
        }
    }
}
