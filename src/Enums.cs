/*
 * Declares the option enums for PDF versions, e-invoice kinds, payment means, image and TIFF
 * compression, proxy mode, output format, open-with actions, handling of an existing file name and
 * the states of saving.
 */
namespace Alvavex.Brewer.Domain
{
    /// <summary>
    /// Members without explicit values are numbered from 0 in declaration order, so inserting or
    /// reordering members changes the number of every later member.
    /// </summary>
    public enum PdfVersion
    {
        Pdf13,
        Pdf14,
        Pdf15,
        Pdf16,
        Pdf17,
        PdfA1b,
        PdfA2b,
        PdfA3b
    }
}

namespace BrewerUI
{
    public enum InvoiceType
    {
        zugferd1,
        zugferd2,
        facturx,
        xrechnung,
        fatturapa
    }

    public enum ConformanceLevel
    {
        /// <summary>
        /// Explicit numbers keep Basic at 0 and Comfort at 1 whatever order the members are in.
        /// </summary>
        Basic = 0,
        Comfort = 1
    }

    /// <summary>
    /// Payment means codes (UNTDID 4461), numbered in list order.
    /// </summary>
    public enum PaymentTypeCodes
    {
        NotDefined,
        Cash,
        Cheque,
        CreditTransfer,
        SEPACreditTransfer,
        DirectDebit,
        SEPADirectDebit,
        BankCard
    }

    public enum ColorImageCompression
    {
        LosslessZIP,
        JPEG,
        JPEG2000
    }

    public enum MonochromeImageCompression
    {
        CCITTGroup4,
        JBIG2
    }

    public enum JPEGCompression
    {
        Minimum,
        Low,
        Medium,
        High,
        Maximum
    }

    public enum CompressionProfile
    {
        Minimum = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Maximum = 4
    }

    public enum TiffColorDepth
    {
        BlackAndWhite,
        Gray,
        Color
    }

    public enum TiffCompression
    {
        None,
        LZW,
        PackBits,
        CCITTGroup4,
        JPEG
    }

    /// <summary>
    /// Read from settings by name with Enum.TryParse when a proxy is built for a download, so a
    /// renamed member makes stored values fall back to System.
    /// </summary>
    public enum ProxyType
    {
        None,
        System,
        Manual
    }

    public enum OutputFormat
    {
        Pdf,
        Epdf
    }

    public enum OpenWithState
    {
        OpenPdf,
        OpenSourceAndEdit,
        OpenXml,
        ExportSource,
        OpenDoXiView
    }

    public enum FileExists
    {
        replace,
        prepend,
        append,
        /// <summary>
        /// Names are lower case with an underscore, and a case-sensitive lookup by name has to
        /// match them as written.
        /// </summary>
        save_to_auto_destination
    }

    public enum SavingState
    {
        SelectProfile,
        PostOptionUpdate,
        PostOptionSecurity,
        PostOptionFatturaPA,
        SelectFormat,
        FilenameExists,
        OpenWith,
        Saved
    }
}
