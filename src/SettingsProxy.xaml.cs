/*
 * Binds the proxy settings page to the "Proxy" section of the settings connector, with the view
 * model reading and writing each field through the connector as it is bound. The control sets a
 * new view model as its DataContext before loading its markup, fills both password views from the
 * stored password and writes the password back on each change. Typed or pasted port text
 * containing any non-digit is rejected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrewerUI
{
    class SettingsProxyViewModel: ViewModelBase
    {
        private SettingsModel Model;
        internal SettingsProxyViewModel(SettingsModel Model)
        {
            this.Model = Model;
        }

        public IEnumerable<String> ProxyTypeStrings { get { return EnumUtils.GetEnumerableOf<ProxyType>(); } }

        public Int32 ProxyTypeIndex
        {
            get {
                ProxyType proxyType;
                // The index is the ProxyType's numeric value; a missing or unparseable stored type
                // falls back to 1.
                if (Enum.TryParse<ProxyType>(Model.Connector.getProperty("Proxy", "Type"), out proxyType))
                    return (Int32)proxyType;
                else
                    return 1;
            }
            set { Model.Connector.setProperty("Proxy", "Type", ((ProxyType)value).ToString()); }
        }

        public String Host
        {
            get { return Model.Connector.getProperty("Proxy", "Host"); }
            set { Model.Connector.setProperty("Proxy", "Host", value); }
        }

        public Int32? Port
        {
            get { return Model.Connector.getPropertyAsNumber("Proxy", "Port"); }
            // A null port, such as from an emptied box, leaves the stored port unchanged rather
            // than clearing it.
            set { if (value.HasValue) Model.Connector.setProperty("Proxy", "Port", value.Value); }
        }

        public String Username
        {
            get { return Model.Connector.getProperty("Proxy", "Username"); }
            set { Model.Connector.setProperty("Proxy", "Username", value); }
        }
    }
    /// <summary>
    /// Interaction logic for SettingsProxy.xaml
    /// </summary>
    public partial class SettingsProxy : UserControl
    {
        private SettingsModel Model;

        /// <summary>
        /// Matches any run of non-digit characters, so IsMatch is true when the text holds at least
        /// one character outside 0-9.
        /// </summary>
        private Regex OnlyNumbers = new Regex("[^0-9]+");

        public SettingsProxy(SettingsModel Model)
        {
            this.Model = Model;
            this.DataContext = new SettingsProxyViewModel(Model);
            InitializeComponent();
            String ProxyPassword = Model.Connector.getProperty("Proxy", "Password");
            ProxyPasswordBox.PlainTextPassword.Text = ProxyPassword;
            ProxyPasswordBox.SecuredPassword.Password = ProxyPassword;
        }

        private void ProxyPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Model.Connector.setProperty("Proxy", "Password", ProxyPasswordBox.SecuredPassword.Password);
        }

        private void TextBoxPortPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the input, so typing "a" is blocked while "7" gets through.
            e.Handled = OnlyNumbers.IsMatch(e.Text);
        }

        private void TextBoxPortPasting(object sender, DataObjectPastingEventArgs e)
        {
            // The paste is cancelled when the data isn't text or contains a non-digit, so "80a" is
            // refused while "8080" is pasted.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text = (String)e.DataObject.GetData(typeof(String));
                if (OnlyNumbers.IsMatch(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }
    }
}
