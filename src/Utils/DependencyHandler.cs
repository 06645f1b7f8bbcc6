using System;
using Alvavex.Brewer.Domain;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace BrewerUI.Utils
{
    /// <summary>
    /// Checks that a feature the user switches on fits the configuration's PDF version.
    /// </summary>
    public static class DependencyHandler
    {
        /// <summary>
        /// Encryption needs PDF 1.4 or higher and no PDF/A.
        /// </summary>
        public const int Encryption = 1;

        /// <summary>
        /// The version closest to the given one that allows the feature; the given one when it
        /// already does.
        /// </summary>
        internal static PdfVersion BestMatch(PdfVersion version)
        {
            switch (version)
            {
                case PdfVersion.Pdf13:
                case PdfVersion.PdfA1b:
                    return PdfVersion.Pdf14;
                case PdfVersion.PdfA2b:
                case PdfVersion.PdfA3b:
                    return PdfVersion.Pdf17;
                default:
                    return version;
            }
        }

        /// <summary>
        /// When the model's PdfVersion does not allow the feature, asks whether to move to the
        /// best match (unless withoutAsking): yes calls onBestMatch, no calls onRejected.
        /// </summary>
        public static async void HandleDependency(MetroWindow window, SettingsModel model, Action<PdfVersion> onBestMatch,
            Action onRejected, int dependency, bool withoutAsking)
        {
            PdfVersion version = model.GetProperty("PdfVersion").asEnum<PdfVersion>();
            PdfVersion best = BestMatch(version);
            if (best == version)
                return;

            if (!withoutAsking)
            {
                MessageDialogResult result = await DialogManager.ShowMessageAsync(window,
                    Localize.LocalizedTexts.Peek("GlobalInformation"),
                    string.Format(Localize.LocalizedTexts.Peek("DependencyPdfVersion"), version, best),
                    MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings()
                    {
                        AffirmativeButtonText = Localize.LocalizedTexts.Peek("GlobalYes"),
                        NegativeButtonText = Localize.LocalizedTexts.Peek("GlobalNo"),
                    });
                if (result != MessageDialogResult.Affirmative)
                {
                    onRejected();
                    return;
                }
            }
            onBestMatch(best);
        }
    }
}
