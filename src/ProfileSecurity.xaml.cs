using Alvavex.Brewer.Domain;
using BrewerUI.Utils;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace BrewerUI
{
	/// <summary>
	/// PDF Security dialog, in charge of handling pdf settings related to security.
	/// Information is either taken from the current model_, or from a transient
	/// interface for static security profiles.
	/// 
	/// Interaction logic for ProfileSecurity.xaml
	/// </summary>
	public partial class ProfileSecurity : UserControl, IPostOptionInterface
	{
		private Localize.ProxyFrameworkElement HintMessage;
		private SettingsModel model_ = null;
		private ProfileSecurityAbstractViewModel VM;

		private void UpdateHint() { ProfileSecuritHint.HintBoxText = HintMessage.Content; }

		#region Constructor
		/// <summary>
		/// Constructor for security options as part of a profile
		/// </summary>
		/// <param name="model"></param>
		public ProfileSecurity(SettingsModel model)
		{
			// The view model and DataContext are set before InitializeComponent, so the XAML
			// bindings find their source when they load.
			model_ = model;
			VM = new ProfileSecurityViewModel(model);
			DataContext = VM;

			InitializeComponent(); // load this xaml file

			// UpdateHint writes to ProfileSecuritHint, which exists only after
			// InitializeComponent, so this registration must stay below it.
			Localize.ProxyFrameworkElement.Builder(ref HintMessage, "ProfileSecurityHintMessage", UpdateHint, true);
			RightsPanel.Visibility = (bool)model_.GetProperty("PdfSecurityPermissionsVisibility")
				? Visibility.Visible
				: Visibility.Collapsed;

			// This runs after the permission flag has set RightsPanel, because "owner" hides
			// RightsPanel again. In the other order the flag could show the rights panel for an
			// owner-only setup.
			ProcessEncryptPasswordSelect((string)model.GetProperty("EncryptPasswordSelect"));
		}
		/// <summary>
		/// Special version to restrict visible parts of security options depending
		/// on the encrypt password select variable
		/// </summary>
		/// <param name="Value"></param>
		private void ProcessEncryptPasswordSelect(string Value)
		{
			// A null value throws here. Matching ignores case, so "User" also matches. Any value
			// other than "user" or "owner" leaves every panel as the XAML defines it.
			Value = Value.ToLower();

			if (Value == "user")
			{
				//Hide owner password panel
				OwnerPasswordPanel.Visibility = Visibility.Hidden;
				// Hidden keeps the layout space of the password rows, unlike Collapsed.
				OwnerPasswordGenerator.Visibility = Visibility.Hidden;
				UserPasswordInformation.Visibility = Visibility.Hidden;
				// With only one password shown, its label becomes the generic password text.
				ProfileSecurityUserLabel.Text = Localize.LocalizedTexts.Peek("GlobalPassword") + ":";
			}

			if (Value == "owner")
			{
				//Hide user password panel
				UserPasswordPanel.Visibility = Visibility.Hidden;
				UserPasswordGenerator.Visibility = Visibility.Hidden;
				OwnerPasswordInformation.Visibility = Visibility.Hidden;
				ProfileSecurityOwnerLabel.Text = Localize.LocalizedTexts.Peek("GlobalPassword") + ":";

				//Hide Rigths Panel
				RightsPanel.Visibility = Visibility.Hidden;
			}
		}
		/// <summary>
		/// Constructor for a standalone security dialog, bypassing the encrypt/ 
		/// effective encrypt properties.
		/// </summary>
		public ProfileSecurity(ProfileSecurityAbstractViewModel ViewModel)
		{
			// With no model, SecurityChecked skips the signature prompt and the dependency check.
			// usedAsPostOption reads model_ and throws in this mode.
			model_ = null;
			VM = ViewModel;

			DataContext = VM;
			InitializeComponent();

			Localize.ProxyFrameworkElement.Builder(ref HintMessage, "ProfileSecurityHintMessage", UpdateHint, true);
		}
		/// <summary>
		/// Sets the model mode to a job setting.
		/// 
		/// usedAsPostOption takes over the locks of the used profile, hides the
		/// model mode switch, and hides unused dialog elements. 
		/// Especially hides the post option title, which is now displayed by the
		/// host using a label.
		/// </summary>
		public void usedAsPostOption()
		{
			// Each lock on the job's profile is copied to the job settings. Locks are only added
			// here, never removed.
			String ProfileStorage = (String)model_.GetPropertyFullPath("Job/UsedProfile");
			// The order matches the constructor: the permission flag first, then the password
			// mode, which may hide the rights panel again.
			RightsPanel.Visibility = (bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/PdfSecurityPermissionsVisibility")
				? Visibility.Visible
				: Visibility.Collapsed;
			ProcessEncryptPasswordSelect((string)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptPasswordSelect"));

			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableAssembling/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableAssembling");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableForms/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableForms");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableExtract/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableExtract");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableClipboard/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableClipboard");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableNotes/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableNotes");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnableModifying/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnableModifying");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptEnablePrinting/.isLocked()"))
				model_.SetPropertyLocked("EncryptEnablePrinting");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptOwnerPassword/.isLocked()"))
				model_.SetPropertyLocked("EncryptOwnerPassword");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptUserPassword/.isLocked()"))
				model_.SetPropertyLocked("EncryptUserPassword");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptOwnerPasswordEnabled/.isLocked()"))
				model_.SetPropertyLocked("EncryptOwnerPasswordEnabled");
			if ((bool)model_.GetPropertyFullPath("Profiles/" + ProfileStorage + "/Configuration/EncryptAskForPasswordEnabled/.isLocked()"))
				model_.SetPropertyLocked("EncryptAskForPasswordEnabled");

			// Hide these elements
			ProfileSecurityToggle.Visibility = Visibility.Hidden;
			ProfileSecurityAskForPassword.Visibility = Visibility.Hidden;
			ProfileSecurityTitle.Visibility = Visibility.Hidden;
			ProfileSecurityHeadSpace.Visibility = Visibility.Hidden;

			// side switch is hidden, so hide the complete header
			ProfileSecurityTitle.Visibility = Visibility.Hidden; // Title one without Switcher label
			ProfileSecurityTitle2.Visibility = Visibility.Visible; // Title two wich displays job security setting

			ProfileSecuritHint.Visibility = Visibility.Hidden; // hide this
		}
		/// <summary>
		/// Adapts the dialog for use from a context menu: hides the switch, the
		/// header, the hint and the bottom separator, and enables the settings panel.
		/// </summary>
		public void usedAsContextMenu()
		{
			// Hide these elements
			ProfileSecurityToggle.Visibility = Visibility.Hidden;
			ProfileSecurityAskForPassword.Visibility = Visibility.Hidden;
			ProfileSecurityTitle.Visibility = Visibility.Hidden;
			ProfileSecurityHeadSpace.Visibility = Visibility.Hidden;

			ProfileSecurityTitle.Visibility = Visibility.Hidden; // Title one without Switcher label
			ProfileSecuritHint.Visibility = Visibility.Hidden; // hide this
			ProfileSecurityBottomSeparator.Visibility = Visibility.Hidden;
			// Setting a local value replaces the binding to the hidden toggle, so the settings
			// stay editable without it.
			ProfileSecuritySettingsPanel.IsEnabled = true;
		}
		#endregion

		#region events

		private void PageIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			HintMessage.IsVisible = IsVisible;
		}

		/// <summary>
		/// Only Checked is handled. Unchecking the toggle triggers no prompt and no dependency
		/// check.
		/// </summary>
		async private void SecurityChecked(object sender, RoutedEventArgs e)
		{
			if (model_ != null)
			{
				if (ProfileSecurityToggle.IsChecked == true)
				{
					// A digital signature conflicts with encryption, so the user chooses which one
					// to keep.
					if (model_.GetProperty("UseSignature").asBool())
					{
						MessageDialogResult result = await DialogManager.ShowMessageAsync(Window.GetWindow(this) as MetroWindow, Localize.LocalizedTexts.Peek("GlobalInformation"), Localize.LocalizedTexts.Peek("ProfileSecurityDigitalSignatureDependency"), MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings()
						{
							AffirmativeButtonText = Localize.LocalizedTexts.Peek("GlobalYes"),
							NegativeButtonText = Localize.LocalizedTexts.Peek("GlobalNo"),
						});
						// FirstAuxiliary and any other result keep encryption on and leave
						// UseSignature set.
						switch (result)
						{
							// NEGATIVE                                                  -> reset checkbox
							case MessageDialogResult.Negative:
								ProfileSecurityToggle.IsChecked = false;
								// The toggle was reset in code, so the bindings are refreshed to
								// match the model.
								VM.NotifyAllPropertiesHaveChanged();
								return;
							// Any other result                                          -> continue
							case MessageDialogResult.FirstAuxiliary:
							default:
								break;

							// AFFIRMATIVE                                               -> unset use signature
							case MessageDialogResult.Affirmative:
								model_.SetProperty("UseSignature", false);
								break;
						}
					}
					// This runs after the signature question. The check may raise PdfVersion to
					// the best match, or its second callback switches encryption off again.
					DependencyHandler.HandleDependency(Window.GetWindow(this) as MetroWindow, model_, (PdfVersion BestMatch) =>
					{
						model_.SetProperty("PdfVersion", BestMatch);
					}, () =>
					{
						ProfileSecurityToggle.IsChecked = false;
						VM.NotifyAllPropertiesHaveChanged();
					}, DependencyHandler.Encryption, false);
				}
			}
		}
		#endregion
	}
}
