using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    /// <summary>
    /// Offers the update named by "update:response:*" and shows the progress of its download.
    /// </summary>
    public partial class PostOptionUpdate : UserControl
    {
        public PostOptionUpdate(SettingsConnector connector)
        {
            // The page shows the offered version.
            DataContext = connector.getProperty("update:response:version");
            InitializeComponent();
        }

        /// <summary>
        /// Downloads "update:response:url" through the proxy in "Proxy/*" to a temporary file and
        /// sets "update:response:downloadedfile". execute("stopdownload") stops it, and then no
        /// file is set.
        /// </summary>
        public static async Task StartDownload(PostOptionUpdate page, SettingsConnector connector)
        {
            Uri url = new Uri(connector.getProperty("update:response:url"));
            string target = Path.Combine(Path.GetTempPath(), Path.GetFileName(url.LocalPath));
            CancellationTokenSource stop = new CancellationTokenSource();
            connector.registerCommand("stopdownload", stop.Cancel);
            page.Mask.Visibility = Visibility.Visible;

            IWebProxy proxy = GetProxy(connector);
            using (HttpClient client = new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null }))
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, stop.Token))
                    using (Stream input = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync())
                    using (FileStream output = File.Create(target))
                    {
                        long total = response.Content.Headers.ContentLength ?? 0, done = 0;
                        byte[] buffer = new byte[81920];
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, stop.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            done += read;
                            if (total > 0)
                                page.Mask.ProgressBarValue = 100.0 * done / total;
                        }
                    }
                    connector.setProperty("update:response:downloadedfile", target);
                }
                catch (OperationCanceledException)
                {
                    File.Delete(target);
                }
            }
        }

        /// <summary>
        /// A missing or unknown proxy type means the system's proxy, as on the proxy page.
        /// </summary>
        private static IWebProxy GetProxy(SettingsConnector connector)
        {
            ProxyType type;
            if (!Enum.TryParse(connector.getProperty("Proxy", "Type"), out type))
                type = ProxyType.System;

            if (type == ProxyType.None)
                return null;
            if (type == ProxyType.System)
                return WebRequest.GetSystemWebProxy();

            WebProxy proxy = new WebProxy(connector.getProperty("Proxy", "Host"), connector.getPropertyAsNumber("Proxy", "Port") ?? 8080);
            if (connector.getProperty("Proxy", "Username") != "")
                proxy.Credentials = new NetworkCredential(connector.getProperty("Proxy", "Username"), connector.getProperty("Proxy", "Password"));
            return proxy;
        }
    }

    /// <summary>
    /// Post option pages that the post options host only tells apart by type.
    /// </summary>
    public class PostOptionHybrid : UserControl
    {
    }

    public class PostOptionShowActions : UserControl
    {
    }
}
