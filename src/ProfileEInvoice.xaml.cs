/*
 * Exposes a profile's e-invoice settings from a SettingsModel as bindable properties for the
 * e-invoice page. No value is cached: every getter reads the model and every setter writes back to
 * it. The five invoice-type flags share one InvoiceType entry, so at most one reads true, and
 * choosing one also rewrites the output file extension. Conformance levels and payment-type
 * indices are stored as enums and passed to the view as integers.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace BrewerUI
{
	internal class ProfileEInvoiceViewModel : ViewModelBase
	{
		private SettingsModel model_;

		public ProfileEInvoiceViewModel(SettingsModel model)
		{
			model_ = model;
		}

		#region Markup

		public bool UseMarkup { get { return model_.GetProperty("UseMarkup").asBool(); } set { model_.SetProperty("UseMarkup", value); } }
		public bool AddinMarkup { get { return (bool)model_.GetPropertyFullPath("Job/Configuration/AddinMarkup"); } }

		#endregion

		#region EINVOICE

		public bool Zugferd1Active 
		{
			get 
			{ 
				return model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.zugferd1; 
			}
			set 
			{ 
				// Only true is written; assigning false leaves InvoiceType as it is, so clearing
				// one flag never clears the type.
				if (value) 
				{ 
					model_.SetProperty<InvoiceType>("InvoiceType", InvoiceType.zugferd1);
					AdaptDocumentName();
				} 
			}
		}

		public bool Zugferd2Active
		{
			get
			{
				return model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.zugferd2;
			}
			set
			{
				if (value)
				{
					model_.SetProperty<InvoiceType>("InvoiceType", InvoiceType.zugferd2);
					AdaptDocumentName();
				}
			}
		}

		public bool FacturXActive
		{
			get
			{
				return model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.facturx;
			}
			set
			{
				if (value)
				{
					model_.SetProperty<InvoiceType>("InvoiceType", InvoiceType.facturx);
					AdaptDocumentName();
				}
			}
		}

		public bool XRechnungActive
		{
			get
			{
				return model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.xrechnung;
			}
			set
			{
				if (value)
				{
					model_.SetProperty<InvoiceType>("InvoiceType", InvoiceType.xrechnung);
					AdaptDocumentName();
				}
			}
		}

		public bool FatturaPAActive
		{
			get
			{
				return model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.fatturapa;
			}
			set
			{
				if (value)
				{
					model_.SetProperty<InvoiceType>("InvoiceType", InvoiceType.fatturapa);
					AdaptDocumentName();
				}
			}
		}

		/// <summary>
		/// Replaces the extension of DestinationFilename to suit the current settings. UseTiff wins
		/// first; otherwise XRechnung with UseMarkup gives .xml; everything else gives .pdf.
		/// </summary>
		private void AdaptDocumentName()
		{
			string filename = model_.GetProperty("DestinationFilename").asString();
			// The last dot is used, so "bill.v2.pdf" splits into "bill.v2" and "pdf" and becomes
			// "bill.v2.tiff" when UseTiff is set.
			int index = filename.LastIndexOf('.');
			if (index != -1)
			{
				string basename = filename.Substring(0, index);
				string ext = filename.Substring(index + 1);
				// Names with no dot, or with an extension longer than four characters or
				// containing non-letters (such as "doc1" or "final"), are left unchanged.
				if (ext.Length <= 4
					&& System.Text.RegularExpressions.Regex.IsMatch(ext, "^[a-zA-Z]+$"))
				{
					if (model_.GetProperty("UseTiff").asBool())
					{
						model_.SetProperty("DestinationFilename", basename + ".tiff");
					}
					else
					{
						if (model_.GetProperty("UseMarkup").asBool() &&
							model_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.xrechnung)
						{
							model_.SetProperty("DestinationFilename", basename + ".xml");
						}
						else
						{
							model_.SetProperty("DestinationFilename", basename + ".pdf");
						}
					}
				}
			}
		}

		public int Zugferd1ConformanceLevel
		{
			get { return (int)model_.GetProperty("Zugferd1ConformanceLevel").asEnum<ConformanceLevel>(); }
			// Any value other than 1 is stored as 0; for example, 2 becomes 0.
			set { model_.SetProperty("Zugferd1ConformanceLevel", (ConformanceLevel)((value == 1) ? 1 : 0)); }
		}

		public int XRechnungVersion
		{
			get { return 0; }
			set {}
		}

		public int Zugferd2ConformanceLevel
		{
			get { return (int)model_.GetProperty("Zugferd2ConformanceLevel").asEnum<ConformanceLevel>(); }
			set { model_.SetProperty("Zugferd2ConformanceLevel", (ConformanceLevel)((value == 1) ? 1 : 0)); }
		}

		public int FacturXConformanceLevel
		{
			get { return (int)model_.GetProperty("FacturXConformanceLevel").asEnum<ConformanceLevel>(); }
			set { model_.SetProperty("FacturXConformanceLevel", (ConformanceLevel)((value == 1) ? 1 : 0)); }
		}

		public System.Collections.Generic.IEnumerable<string> Zugferd2PaymentTypeCode
		{
			get
			{
				return EnumUtils.GetEnumerableOf<PaymentTypeCodes>();
			}
		}

		public int Zugferd2PaymentTypeCodeIndex
		{
			get { return (int)model_.GetProperty("Zugferd2PaymentTypeCode").asEnum<PaymentTypeCodes>(); }
			// The index is cast directly to PaymentTypeCodes, so a list position must equal the
			// enum's integer value.
			set { model_.SetProperty("Zugferd2PaymentTypeCode", (PaymentTypeCodes)value); }
		}

		public int XRechnungPaymentTypeCodeIndex
		{
			get { return (int)model_.GetProperty("XRechnungPaymentTypeCode").asEnum<PaymentTypeCodes>(); }
			set { model_.SetProperty("XRechnungPaymentTypeCode", (PaymentTypeCodes)value); }
		}

		public int FacturXPaymentTypeCodeIndex
		{
			get { return (int)model_.GetProperty("FacturXPaymentTypeCode").asEnum<PaymentTypeCodes>(); }
			set { model_.SetProperty("FacturXPaymentTypeCode", (PaymentTypeCodes)value); }
		}

		public string PaymentMethod { get { return Localize.LocalizedTexts.Peek("ProfileEInvoicePaymentTypeCode"); } }
		#endregion
	}

	/// <summary>
	/// The e-invoice page of a profile.
	/// </summary>
	public partial class ProfileEInvoice : UserControl
	{
		public ProfileEInvoice(SettingsModel model)
		{
			// The DataContext is assigned before InitializeComponent so that bindings find the
			// view model when the XAML loads.
			DataContext = new ProfileEInvoiceViewModel(model);
			InitializeComponent();
		}
	}
}
