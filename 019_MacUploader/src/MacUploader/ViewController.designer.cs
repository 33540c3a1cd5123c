using Foundation;

namespace MacUploader
{
	partial class ViewController
	{
		[Outlet]
		AppKit.NSBox boxWithBGMeter { get; set; }

		[Outlet]
		AppKit.NSBox boxWithoutBGMeter { get; set; }

		[Outlet]
		AppKit.NSButton btnImportQuarovoPumpOnly { get; set; }

		[Outlet]
		AppKit.NSPopUpButton cboCountry { get; set; }

		[Outlet]
		AppKit.NSPopUpButton cboLanguage { get; set; }

		[Outlet]
		AppKit.NSButton chkKlinikModus { get; set; }

		[Outlet]
		AppKit.NSTabView cmd_referencingoutlet { get; set; }

		[Outlet]
		AppKit.NSButton cmdManualButton { get; set; }

		[Outlet]
		AppKit.NSButton cmdRegister { get; set; }

		[Outlet]
		AppKit.NSButton cmdSave { get; set; }

		[Outlet]
		AppKit.NSButton cmdSwitchStage { get; set; }

		[Outlet]
		AppKit.NSTabViewItem cmdTabViewImport { get; set; }

		[Outlet]
		AppKit.NSTabViewItem cmdTabViewSettings { get; set; }

		[Outlet]
		AppKit.NSButton cmdUnioImport { get; set; }

		[Outlet]
		AppKit.NSButton cmdQuarovoPumpImport { get; set; }

		[Outlet]
		AppKit.NSButtonCell imgPumpImort { get; set; }

		[Outlet]
		AppKit.NSButton imgUnioImport { get; set; }

		[Outlet]
		AppKit.NSTextField lblAccount { get; set; }

		[Outlet]
		AppKit.NSTextField lblCountry { get; set; }

		[Outlet]
		AppKit.NSTextField lblLanguage { get; set; }

		[Outlet]
		AppKit.NSTextField lblPumpImport { get; set; }

		[Outlet]
		AppKit.NSTextField lblPwd { get; set; }

		[Outlet]
		AppKit.NSTextField lblRefNumber { get; set; }

		[Outlet]
		AppKit.NSTextField lblRefNumberLabel { get; set; }

		[Outlet]
		AppKit.NSTextField lblRegisterLink { get; set; }

		[Outlet]
		AppKit.NSTextFieldCell lblUnioImport { get; set; }

		[Outlet]
		AppKit.NSTextField lblUser { get; set; }

		[Outlet]
		AppKit.NSTextField lblYposPumpLabelPumpOnlyVie { get; set; }

		[Outlet]
		AppKit.NSTabView loTabView { get; set; }

		[Outlet]
		AppKit.NSTabView tvTabView { get; set; }

		[Outlet]
		AppKit.NSTextField txtLogin { get; set; }

		[Outlet]
		AppKit.NSSecureTextField txtPwdSecure { get; set; }

		[Action("btnImportPump:")]
		partial void btnImportPump(Foundation.NSObject sender);

		[Action("cboLanguageAction:")]
		partial void cboLanguageAction(Foundation.NSObject sender);

		[Action("cmdManualButtonAction:")]
		partial void cmdManualButtonAction(Foundation.NSObject sender);

		[Action("cmdRegisterAction:")]
		partial void cmdRegisterAction(Foundation.NSObject sender);

		[Action("cmdSaveAction:")]
		partial void cmdSaveAction(Foundation.NSObject sender);

		[Action("cmdSwitchStageAction:")]
		partial void cmdSwitchStageAction(Foundation.NSObject sender);

		[Action("cmdUnioImportAction:")]
		partial void cmdUnioImportAction(Foundation.NSObject sender);

		[Action("cmdQuarovoPumpImportAction:")]
		partial void cmdQuarovoPumpImportAction(Foundation.NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (lblRefNumber != null)
			{
				lblRefNumber.Dispose();
				lblRefNumber = null;
			}

			if (lblRefNumberLabel != null)
			{
				lblRefNumberLabel.Dispose();
				lblRefNumberLabel = null;
			}

			if (loTabView != null)
			{
				loTabView.Dispose();
				loTabView = null;
			}

			if (cmd_referencingoutlet != null)
			{
				cmd_referencingoutlet.Dispose();
				cmd_referencingoutlet = null;
			}

			if (boxWithBGMeter != null)
			{
				boxWithBGMeter.Dispose();
				boxWithBGMeter = null;
			}

			if (boxWithoutBGMeter != null)
			{
				boxWithoutBGMeter.Dispose();
				boxWithoutBGMeter = null;
			}

			if (btnImportQuarovoPumpOnly != null)
			{
				btnImportQuarovoPumpOnly.Dispose();
				btnImportQuarovoPumpOnly = null;
			}

			if (cboCountry != null)
			{
				cboCountry.Dispose();
				cboCountry = null;
			}

			if (cboLanguage != null)
			{
				cboLanguage.Dispose();
				cboLanguage = null;
			}

			if (chkKlinikModus != null)
			{
				chkKlinikModus.Dispose();
				chkKlinikModus = null;
			}

			if (cmdManualButton != null)
			{
				cmdManualButton.Dispose();
				cmdManualButton = null;
			}

			if (cmdRegister != null)
			{
				cmdRegister.Dispose();
				cmdRegister = null;
			}

			if (cmdSave != null)
			{
				cmdSave.Dispose();
				cmdSave = null;
			}

			if (cmdSwitchStage != null)
			{
				cmdSwitchStage.Dispose();
				cmdSwitchStage = null;
			}

			if (cmdTabViewImport != null)
			{
				cmdTabViewImport.Dispose();
				cmdTabViewImport = null;
			}

			if (cmdTabViewSettings != null)
			{
				cmdTabViewSettings.Dispose();
				cmdTabViewSettings = null;
			}

			if (cmdUnioImport != null)
			{
				cmdUnioImport.Dispose();
				cmdUnioImport = null;
			}

			if (cmdQuarovoPumpImport != null)
			{
				cmdQuarovoPumpImport.Dispose();
				cmdQuarovoPumpImport = null;
			}

			if (imgPumpImort != null)
			{
				imgPumpImort.Dispose();
				imgPumpImort = null;
			}

			if (imgUnioImport != null)
			{
				imgUnioImport.Dispose();
				imgUnioImport = null;
			}

			if (lblAccount != null)
			{
				lblAccount.Dispose();
				lblAccount = null;
			}

			if (lblCountry != null)
			{
				lblCountry.Dispose();
				lblCountry = null;
			}

			if (lblLanguage != null)
			{
				lblLanguage.Dispose();
				lblLanguage = null;
			}

			if (lblPumpImport != null)
			{
				lblPumpImport.Dispose();
				lblPumpImport = null;
			}

			if (lblPwd != null)
			{
				lblPwd.Dispose();
				lblPwd = null;
			}

			if (lblRegisterLink != null)
			{
				lblRegisterLink.Dispose();
				lblRegisterLink = null;
			}

			if (lblUnioImport != null)
			{
				lblUnioImport.Dispose();
				lblUnioImport = null;
			}

			if (lblUser != null)
			{
				lblUser.Dispose();
				lblUser = null;
			}

			if (lblYposPumpLabelPumpOnlyVie != null)
			{
				lblYposPumpLabelPumpOnlyVie.Dispose();
				lblYposPumpLabelPumpOnlyVie = null;
			}

			if (tvTabView != null)
			{
				tvTabView.Dispose();
				tvTabView = null;
			}

			if (txtLogin != null)
			{
				txtLogin.Dispose();
				txtLogin = null;
			}

			if (txtPwdSecure != null)
			{
				txtPwdSecure.Dispose();
				txtPwdSecure = null;
			}
		}
	}
}
