// Stand-in for Autoupdater.NET.Official: only the members that MainWindow uses. Start fetches the
// update feed, lets the ParseUpdateInfoEvent handlers map it, and offers a newer version.
using System.Diagnostics;
using System.Net.Http;
using System.Windows;

namespace AutoUpdaterDotNET
{
    public delegate void ParseUpdateInfoHandler(ParseUpdateInfoEventArgs args);

    public class ParseUpdateInfoEventArgs : EventArgs
    {
        public ParseUpdateInfoEventArgs(string remoteData) => RemoteData = remoteData;

        public string RemoteData { get; }
        public UpdateInfoEventArgs? UpdateInfo { get; set; }
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public string? CurrentVersion { get; set; }
        public string? ChangelogURL { get; set; }
        public string? DownloadURL { get; set; }
    }

    public static class AutoUpdater
    {
        public static Version InstalledVersion { get; set; } = new Version(0, 0, 0);

        public static event ParseUpdateInfoHandler? ParseUpdateInfoEvent;

        /// <summary>
        /// Runs without blocking the caller; a feed that cannot be reached ends the check quietly.
        /// </summary>
        public static async void Start(string url)
        {
            string remoteData;
            try
            {
                using HttpClient client = new HttpClient();
                remoteData = await client.GetStringAsync(url);
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
            {
                return;
            }

            ParseUpdateInfoEventArgs args = new ParseUpdateInfoEventArgs(remoteData);
            // Without a handler this stub offers nothing; the library then parses the feed as its
            // own XML.
            ParseUpdateInfoEvent?.Invoke(args);
            UpdateInfoEventArgs? info = args.UpdateInfo;
            if (info?.CurrentVersion == null || new Version(info.CurrentVersion) <= InstalledVersion)
                return;

            // A message box replaces the library's update dialog; Yes opens the link rather than
            // downloading the installer.
            MessageBoxResult answer = MessageBox.Show(
                $"Version {info.CurrentVersion} ist verfügbar (installiert: {InstalledVersion}).\n" +
                $"Änderungen: {info.ChangelogURL}\n\nJetzt herunterladen?",
                "Update verfügbar", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (answer == MessageBoxResult.Yes && info.DownloadURL != null)
                Process.Start(new ProcessStartInfo(info.DownloadURL) { UseShellExecute = true });
        }
    }
}
