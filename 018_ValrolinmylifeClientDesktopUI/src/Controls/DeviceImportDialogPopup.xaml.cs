/*
 * Lists the active patient's devices in a popup and starts a data import for the chosen device.
 * Checking the toggle builds one presenter per device and attaches the last import time, matched
 * from the device uploads. Assigning the result to Devices runs OnDevicesChanged, which keeps
 * DevicesAvailable in step; unchecking clears both. The import button reads out a pump directly by
 * its numeric serial number. Any other device is resolved to a BG meter model through its mapping
 * id, and a serial port is asked for first when the model needs one. The service properties are
 * read only when an event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DesktopUI.Controls {
	/// <summary>
	/// Interaktionslogik für DeviceImportDialogPopup.xaml
	/// </summary>
	public partial class DeviceImportDialogPopup : UserControl {
		/// <summary>
		/// Every service is a dependency property with a null default, so XAML can bind it.
		/// </summary>
		public static readonly DependencyProperty DateTimeServiceProperty = DependencyProperty.Register( "DateTimeService", typeof(cDateTimeService), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));
		public static readonly DependencyProperty FormattingProperty = DependencyProperty.Register( "Formatting", typeof(iFormatting), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));
		public static readonly DependencyProperty UIPatientServiceProperty = DependencyProperty.Register( "UIPatientService", typeof(iUIPatientService), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));
		public static readonly DependencyProperty DeviceServiceProperty = DependencyProperty.Register( "DeviceService", typeof(iDeviceService), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));
		/// <summary>
		/// Any change to Devices, including setting it to null, runs OnDevicesChanged.
		/// </summary>
		public static readonly DependencyProperty DevicesProperty = DependencyProperty.Register( "Devices", typeof(cModelSorter<cDevicePresenter>), typeof(DeviceImportDialogPopup), new PropertyMetadata( null, OnDevicesChanged));
		/// <summary>
		/// Derived value that OnDevicesChanged recomputes; false until Devices first holds an item.
		/// </summary>
		public static readonly DependencyProperty DevicesAvailableProperty = DependencyProperty.Register( "DevicesAvailable", typeof(bool), typeof(DeviceImportDialogPopup), new PropertyMetadata(false));
		public static readonly DependencyProperty MessageServiceProperty = DependencyProperty.Register( "MessageService", typeof(iMessageService), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));
		public static readonly DependencyProperty DeviceImportServiceProperty = DependencyProperty.Register( "DeviceImportService", typeof(iUIDeviceImportService), typeof(DeviceImportDialogPopup), new PropertyMetadata(null));

		public DeviceImportDialogPopup() {
			this.InitializeComponent();
		}
		public cDateTimeService DateTimeService {
			set => SetValue(DateTimeServiceProperty, value);
			get => (cDateTimeService) GetValue(DateTimeServiceProperty);
		}
		public iFormatting Formatting {
			set => SetValue(FormattingProperty, value);
			get => (iFormatting) GetValue(FormattingProperty);
		}
		public iUIPatientService UIPatientService {
			set => SetValue(UIPatientServiceProperty, value);
			get => (iUIPatientService) GetValue(UIPatientServiceProperty);
		}
		public iDeviceService DeviceService {
			set => SetValue(DeviceServiceProperty, value);
			get => (iDeviceService) GetValue(DeviceServiceProperty);
		}
		public cModelSorter<cDevicePresenter> Devices {
			set => SetValue(DevicesProperty, value);
			get => (cModelSorter<cDevicePresenter>) GetValue(DevicesProperty);
		}

		private static void OnDevicesChanged( DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var loControl = (DeviceImportDialogPopup) d;
			// For example, null gives false, an empty sorter gives false, and a sorter with one
			// presenter gives true.
			loControl.DevicesAvailable = e.NewValue != null && ((cModelSorter<cDevicePresenter>) e.NewValue).Any();
		}

		public bool DevicesAvailable {
			set => SetValue(DevicesAvailableProperty, value);
			get => (bool) GetValue(DevicesAvailableProperty);
		}
		public iMessageService MessageService {
			set => SetValue(MessageServiceProperty, value);
			get => (iMessageService) GetValue(MessageServiceProperty);
		}
		public iUIDeviceImportService DeviceImportService {
			set => SetValue(DeviceImportServiceProperty, value);
			get => (iUIDeviceImportService) GetValue(DeviceImportServiceProperty);
		}
		private void DeviceToggle_Checked( object sender, RoutedEventArgs e) {
			// If either service is missing, the handler returns and leaves Devices unchanged.
			if (UIPatientService == null || DeviceService == null) {
				return;
			}
			cPatientPresenter patient = UIPatientService.GetActivePatient();
			cGenericTypeCollection<cDeviceType> deviceTypes = DeviceService.GetDeviceTypes();
			var loDevices = new List<cDevicePresenter>();
			var loDeviceLastImport = DeviceService.GetDeviceUploads( patient.Patient.Id );
			var loDeviceUploads = new List<cDeviceUpload>();
			// The last-sync query runs only when the patient has at least one upload. Otherwise
			// loDeviceUploads stays an empty list, so no device gets a LastImport value.
			if (loDeviceLastImport != null && loDeviceLastImport.Any()) {
				loDeviceUploads = DeviceService.GetDevicesLastSync( loDeviceLastImport?.ToList());
			}

			foreach (cDevice loDevice in patient.Patient.Devices) {
				// Xsiboo devices are never listed, so no import button is created for
				// them.
				if (loDevice.DeviceTypeId == (int) eDeviceType.Xsiboo) {
					continue;
				}
				// An upload matches only when both the device type id and the serial number agree;
				// FirstOrDefault takes the first of several matches.
				cDeviceUpload loLastSync = loDeviceUploads.Where( x => x.DeviceTypeId == loDevice.DeviceTypeId &&x.DeviceSerialNumber == loDevice.SerialNumber)
					.FirstOrDefault();
				var presenter = new cDevicePresenter( loDevice, deviceTypes);
				if (loLastSync != null) {
					// The stored upload time is converted to local time before it is formatted for
					// display.
					presenter.LastImport = Formatting.GetShortDateAndTime( DateTimeService.GetAsLocalDateTime(loLastSync.UploadDateTime));
				}
				loDevices.Add( presenter);
			}

			// Assigning Devices raises OnDevicesChanged, which updates DevicesAvailable for the
			// bindings.
			Devices = new cModelSorter<cDevicePresenter>( loDevices, new cNoSortingComparer());
		}
		private void DeviceToggle_Unchecked( object sender, RoutedEventArgs e) {
			// Through OnDevicesChanged, this also sets DevicesAvailable to false.
			Devices = null;
		}

		private void deviceList_SizeChanged( object sender, SizeChangedEventArgs e) {
			// The popup is shifted by half of the list's new width; a list 300 wide gives an
			// offset of 150.
			loPopup.HorizontalOffset = (double) e.NewSize.Width / 2;
		}

		private async void btnImport_clicked( object sender, RoutedEventArgs e) {
			var loButton = sender as MylifeButton;
			// Each import button's DataContext is the cPositionModel that wraps its device
			// presenter.
			var loModel = loButton?.DataContext as cPositionModel<cDevicePresenter>;
			cDevicePresenter loDeviceImport = loModel?.Model;
			// Rotate is set before the checks below, so it is set even when no import follows.
			loButton.Rotate = true;
			if (loDeviceImport != null) {
				if (loDeviceImport.Device.DeviceTypeId == (int) eDeviceType.Pump) {
					// A pump is read out only if its serial number parses as an int; otherwise
					// nothing happens.
					if (int.TryParse( loDeviceImport.Device.SerialNumber, out int liSerialNo)) {
						try {
							await DeviceImportService.ReadOutQuarovoPump( new cQuarovoPumpModel( liSerialNo, "noMacAddress"), false);
						} catch (Exception ex) {
							string test = ex.Message;
							aLogger.LogInfo( this, "exception in DeviceImportDialogPopup: " + loDeviceImport.SelectedDeviceType?.SIDiaryDeviceTypeMappingId + "; Exception: " + test);
							// The exception is logged with the device mapping id and not rethrown
							// out of this async void handler.
							return;
						}
					}
				} else {
					// A missing or non-numeric mapping id shows the readout error message and
					// stops the import.
					if (!int.TryParse( loDeviceImport.SelectedDeviceType?.SIDiaryDeviceTypeMappingId, out int liSIDiaryDeviceID)) {
						MessageService.DisplayMessage( MylifeTranslationDesigner.GetString( "Error"), MylifeTranslationDesigner.GetString( "Error_Readout_G6_Device"), TypeOfMessage.Error);
						return;
					}
					// When no BG device model exists for the id, the case is logged and the
					// handler returns with no message to the user.
					cBGDeviceModel loDeviceToImport = DeviceImportService.GetBGDeviceModelForSiDiaryDeviceID( liSIDiaryDeviceID);
					if (loDeviceToImport == null) {
						aLogger.LogInfo( this, "Device not found to import in DeviceImportDialogPopup: " + loDeviceImport.SelectedDeviceType?.SIDiaryDeviceTypeMappingId);
						return;
					}
					if (loDeviceToImport.IsPortSelectionNeeded) {
						var portSelection = new SerialPortSelection();
						// The port dialog is modal, and only a true result continues; a false or
						// null result ends the import.
						bool? loDialogResult = portSelection.ShowDialog();
						if (loDialogResult == true) {
							loDeviceToImport.PortNumber = portSelection.SelectedPort.PortNo;
						} else {
							return;
						}
					}

					await DeviceImportService.ReadOutBGMeter( loDeviceToImport);
				}
			}
		}

		private void btnAddDevice_clicked( object sender, RoutedEventArgs e) {
			// The add-device dialog is opened through the message service, which receives the
			// import service.
			MessageService.DeviceImportDialog(DeviceImportService);
		}
	}
}
