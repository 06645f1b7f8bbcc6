/*
 * Asks the user what to do when a target file already exists, and keeps the choice for the caller.
 * The constructor stores the path and builds a two-part localized title around the bare file name.
 * It also works out the first free numbered name next to the file once, and hides two buttons
 * unless PDF options are requested. A button click sets Action and DialogSuccess and then closes
 * the window, so the caller reads both afterwards. Cancel closes with DialogSuccess still false
 * and Action at its default.
 */
using BrewerUI.Localize;
using BrewerUI.Properties;
using MahApps.Metro.Controls;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Dialog window for selecting action to do, if a filename already exists
/// </summary>
namespace BrewerUI
{
    /// <summary>
    /// Interaction logic for FilenameExistsDialog.xaml
    /// </summary>
    public partial class FilenameExistsDialog : MetroWindow
    {
        /// <summary>
        /// Proxies that hold the localized text before and after the quoted file name; both are
        /// given UpdateTitle as their UpdateView callback so the title is rebuilt from their
        /// Content.
        /// </summary>
        ProxyFrameworkElement WindowTitleHandler1 = null;
        ProxyFrameworkElement WindowTitleHandler2 = null;

        //! \brief  update title when localization was changed
        public void UpdateTitle()
        {
            var part1 = WindowTitleHandler1.Content;
            var part2 = WindowTitleHandler2.Content;

            // A blank part collapses to a bare quote mark, so with both parts blank the title is
            // 'report.pdf', and with parts File and exists it becomes File 'report.pdf' exists.
            Title = (string.IsNullOrWhiteSpace(part1) ? "\'" : part1 + " \'")
                + FileName
                + (string.IsNullOrWhiteSpace(part2) ? "\'" : "\' " + part2);
        }
        /// <summary>
        /// Full path of the first free numbered name, computed once in the constructor; files
        /// created on disk later do not change it.
        /// </summary>
        private string autoNumberingFilename_ = "";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="filename">exisitng filename</param>
        public FilenameExistsDialog(string filename, bool showPdfOptions)
        {
            // Must be set before UpdateTitle and getAutoNumberingFilename run, since both read
            // this path.
            filename_ = filename;

            InitializeComponent();

            // localization
            WindowTitleHandler1 = new ProxyFrameworkElement { Name = "FilenameExistsAlreadyTitle1", UpdateView = UpdateTitle };
            WindowTitleHandler2 = new ProxyFrameworkElement { Name = "FilenameExistsAlreadyTitle2", UpdateView = UpdateTitle };

            WindowTitleHandler1.Content = (string)new LocalizeConverter().Convert(WindowTitleHandler1, null, null, null);
            WindowTitleHandler2.Content = (string)new LocalizeConverter().Convert(WindowTitleHandler2, null, null, null);

            UpdateTitle();

            // Makes the window's own properties the binding source for the XAML.
            DataContext = this;

            autoNumberingFilename_ = getAutoNumberingFilename();

            if (!showPdfOptions)
            {
                ButtonAppend.Visibility = System.Windows.Visibility.Collapsed;
                ButtonInsert.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        private string filename_ = "";
        FileExists action_ = FileExists.replace;
        public FileExists Action
        {
            get => action_;
            set => action_ = value;
        }
        /// <summary>
        /// Counts up from 1 and returns the first path that does not exist; for C:\docs\report.pdf
        /// it tries C:\docs\report (1).pdf, then report (2).pdf, and so on, and the loop ends only
        /// when a free name is found.
        /// </summary>
        private string getAutoNumberingFilename() {
            string directory = Path.GetDirectoryName(filename_);
            string extension = Path.GetExtension(filename_);
            string raw = Path.GetFileNameWithoutExtension(filename_);
            int counter = 1;
            while(true) {
                string newFile = Path.Combine(directory, raw + " (" + counter + ")"+ extension);
                if(!File.Exists(newFile)) {
                    return newFile;
                }
                counter++;
            }
        }
        /// <summary>
        /// existing filename
        /// </summary>
        public string FileName
        {
            get => Path.GetFileName(filename_);
        }
        /// <summary>
        /// autonumbering filename
        /// </summary>
        public string AutoNumberingFilename
        {
            get => Path.GetFileName(autoNumberingFilename_);
        }

        /// <summary>
        /// autonumbering text
        /// </summary>
        public string AutoNumberingText
        {
            // Inserts only the file name, without its directory, into the localized format string.
            get => string.Format(Properties.Resources.FileExitsDialogAutoNumbering, Path.GetFileName(autoNumberingFilename_));
        }
        /// <summary>
        /// Shared handler that picks the action from the clicked button's Name; a sender with any
        /// other name leaves Action and DialogSuccess unchanged but still closes the window.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if((sender as Button).Name == "ButtonReplace") {
                DialogSuccess = true;
                action_ = FileExists.replace;
            } else if((sender as Button).Name == "ButtonAppend") {
                DialogSuccess = true;
                action_ = FileExists.prepend;
            } else if((sender as Button).Name == "ButtonInsert") {
                DialogSuccess = true;
                action_ = FileExists.append;
            } else if((sender as Button).Name == "ButtonAutonumber") {
                DialogSuccess= true;
                action_ = FileExists.save_to_auto_destination;
            }
            Close();
        }
        /// <summary>
        /// Stays false on Cancel or when the window is closed directly, so callers check it before
        /// using Action.
        /// </summary>
        public bool DialogSuccess { get; private set; } = false;


        private void MetroWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the window's visibility onto both title proxies.
            WindowTitleHandler1.IsVisible = IsVisible;
            WindowTitleHandler2.IsVisible = IsVisible;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
