/*
 * Abstract WPF message service that shows modal dialogs and returns the user's answer as a bool or
 * as out values. Subclasses supply the profile, consent, setup-wizard and patient checks. Several
 * methods post the dialog to Application.Current.Dispatcher so they can be called from other
 * threads, and they block only when asked to. Dialog view models get callbacks that set captured
 * locals and then close the window, and the method reads those locals once ShowDialog returns. The
 * start and end of the loading dialog are raised as events for any subscribers.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.Handles;

namespace Valrolin.mylife.Client.CommonUI.Code
{
	public abstract class aMessageService : iMessageService
	{
		public abstract aChoosePatientProfileDialog.ClientServerCancelResult ChooseProfile();
		public abstract cDisplayPatientConsentDialogResult DisplayPatientConstentDialog(IExecutionContext poExecutionContext);
		public abstract bool EnablePatientAdministration();
		public abstract Tuple<bool, cUserPreferences> DisplaySetupWizard(IUserDataSource poDataSource, cUserPreferences poPreferences, cLanguageService poLanguageService, iDistributorDataSource poDistributorDataSource, IExecutionContext poContext);
		public abstract bool? PatientExists(cPatient poPatient, Core.Common.Tools.iFormatting poFormattingService);
		/// <summary>
		/// Shows the passkey dialog modally. The outcome depends on which callback closed it: a
		/// passkey, cancel, or a lost connection. Closing the window any other way leaves the
		/// passkey null and both flags false.
		/// </summary>
		public void ShowBluetoothPasskeyDialog(out string ptPasskey, out bool pbCancelled, out bool pbConnectionLost, cCallbackWaitHandle<int> poDisconnectHandle)
		{
			String ltPasskey = null;
			Boolean lbCancelled = false;
			Boolean lbConnectionLost = false;
			var loBluetoothDialog = new EnterBluetoothCodeNumber();
			var loViewModel = new cEnterBluetoothCodeNumber();

			// The disconnect handler may run off the UI thread, so Close is posted through the
			// dialog's dispatcher. Only status 517 sets the connection-lost flag; any other status
			// is ignored.
			cCallbackWaitHandle<int>.HandlerCalledDelegate loDelegate = liStatus =>
																			{
																				if (liStatus == 517)
																				{
																					lbConnectionLost = true;
																					loBluetoothDialog.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => loBluetoothDialog.Close()));
																				}
																			};
			// The handler is attached before the modal dialog opens and detached once it closes,
			// so a later disconnect cannot touch a closed window.
			poDisconnectHandle.HandlerCalled += loDelegate;

			loViewModel.CancelAction = () =>
				{
					lbCancelled = true;
					loBluetoothDialog.Close();
				};
			loViewModel.SerialNumberSelectedAction = ptNumber =>
				{
					ltPasskey = ptNumber;
					loBluetoothDialog.Close();
				};

			loBluetoothDialog.DataContext = loViewModel;
			loBluetoothDialog.ShowDialog();

			poDisconnectHandle.HandlerCalled -= loDelegate;
			// The out parameters are set only after ShowDialog returns, so they hold whatever the
			// callbacks recorded while the dialog was open.
			ptPasskey = ltPasskey;
			pbCancelled = lbCancelled;
			pbConnectionLost = lbConnectionLost;
		}
		#region UI Specific

		public event EventHandler DisplayLoadingDialogEvent;
		public event EventHandler EndLoadingDialogEvent;

		/// <summary>
		/// Returns true only when the dialog returns true; false or null (closed without a choice)
		/// gives false. If showing the dialog throws, the exception is logged, a plain MessageBox
		/// is shown instead, and the method returns true.
		/// </summary>
		public bool DisplayMessage(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, Boolean pbCancelIsVisible = false)
		{
			try
			{
				Boolean? lbUserAnswer = ShowMessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null);

				return lbUserAnswer.HasValue && lbUserAnswer.Value;
			}
			catch (Exception poException)
			{
				aLogger.LogException(this, poException);
				MessageBox.Show(ptContent, ptTitle);
				return true;
			}
		}

		public bool DisplayMessage(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, string ptPositivBtn, string ptNegativBtn, Boolean pbCancelIsVisible = false)
		{
			try
			{
				Boolean? lbUserAnswer = ShowMessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null, ptPositivBtn, ptNegativBtn);

				return lbUserAnswer.HasValue && lbUserAnswer.Value;
			}
			catch (Exception poException)
			{
				aLogger.LogException(this, poException);
				MessageBox.Show(ptContent, ptTitle);
				return true;
			}
		}

		/// <summary>
		/// InvokeAsync with an async lambda yields a DispatcherOperation&lt;Task&gt;, and Unwrap
		/// waits for the dialog's awaited answer, not just for the lambda to start. Without pbWait
		/// the method returns at once while lbUserAnswer is still null, so the result is false.
		/// </summary>
		public async Task<bool> ShowWhenMainWIndowInForeGroundAsync(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, Boolean pbCancelIsVisible = false, Boolean pbWait = false)
		{
			Boolean? lbUserAnswer = null;

			DispatcherOperation<Task> loDispatcherOperation = Application.Current.Dispatcher.InvokeAsync(new Func<Task>(async () =>
				{
					var messageBox = new MessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null);
					lbUserAnswer = await messageBox.ShowWhenMainWIndowInForeGroundAsync();
				}));
			if (pbWait)
			{
				await loDispatcherOperation.Task.Unwrap();
			}

			return lbUserAnswer.HasValue && lbUserAnswer.Value;
		}

		/// <summary>
		/// BeginInvoke queues the modal dialog on the UI thread. Wait blocks the caller until that
		/// dialog has closed; without pbWait the answer is read while still null, giving false.
		/// </summary>
		public bool DisplayMessageDispatched(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, Boolean pbCancelIsVisible = false, Boolean pbWait = false)
		{
			Boolean? lbUserAnswer = null;
			DispatcherOperation loDispatcherOperation = Application.Current.Dispatcher.BeginInvoke(new Action(() => lbUserAnswer = ShowMessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null)));
			if (pbWait)
			{
				loDispatcherOperation.Wait();
			}
			return lbUserAnswer.HasValue && lbUserAnswer.Value;
		}

		/// <summary>
		/// ShowDialog returns true, false or null, and the public wrappers turn null into false.
		/// </summary>
		protected Boolean? ShowMessageDialog(string ptTitle, string ptContent, bool pbCancelIsVisible, TypeOfMessage peTypeOfMessage, Window poOwner)
		{
			var loMessageDialog = new MessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null);
			return loMessageDialog.ShowDialog();
		}
		protected Boolean? ShowMessageDialog(string ptTitle, string ptContent, bool pbCancelIsVisible, TypeOfMessage peTypeOfMessage, Window poOwner, string ptPositivBtn, string ptNegativBtn)
		{
			var loMessageDialog = new MessageDialog(ptTitle, ptContent, pbCancelIsVisible, peTypeOfMessage, null, ptPositivBtn, ptNegativBtn);
			return loMessageDialog.ShowDialog();
		}


		/// <summary>
		/// With an inner exception the text is the outer message, a newline, then the inner
		/// exception's full text. With no inner exception only the newline is added.
		/// </summary>
		public void DisplayException(Exception peException, Boolean pbDisplayInnerException = true)
		{
			var ltStringBuilder = new StringBuilder(peException.Message);

			if (pbDisplayInnerException)
			{
				ltStringBuilder.Append(Environment.NewLine);
				ltStringBuilder.Append(peException.InnerException);
			}

			DisplayMessage(MylifeTranslationDesigner.GetString("Error"),
						   ltStringBuilder.ToString(),
						   TypeOfMessage.Error);
		}

		#region Blocked UI from loading dialog ... _ should run async ... 

		/// <summary>
		/// Only raises the event; if nothing has subscribed, nothing is shown.
		/// </summary>
		public void DisplayLoadingDialog()
		{
			DisplayLoadingDialogEvent?.Invoke(this, new EventArgs());
		}

		public void EndLoadingDialog()
		{
			EndLoadingDialogEvent?.Invoke(this, new EventArgs());
		}

		#endregion

		#region Update 

		public bool UpdateAvailable(cApplicationUpdateDTO poDisplayInfo, IExecutionContext poExecutionContext)
		{
			UpdateDialog loDialog;
			Boolean? lbUserAnswer = null;

			try
			{
				// The dialog must be created on the UI thread, so both its construction and
				// ShowDialog run inside the dispatched action.
				var messageBox = new Action(() =>
												{
													loDialog = new UpdateDialog(poDisplayInfo, poExecutionContext);
													lbUserAnswer = loDialog.ShowDialog();
				});
				// Wait blocks the calling thread until the update dialog has closed, so
				// lbUserAnswer is set before it is read.
				Application.Current.Dispatcher.BeginInvoke(messageBox).Wait();

				return lbUserAnswer.HasValue && lbUserAnswer.Value;

			}
			catch (Exception ex)
			{
				aLogger.LogException(this, ex);
				DisplayException(ex);
				lbUserAnswer = false;
			}

			// Reached only after an exception, where lbUserAnswer was set to false, so this path
			// returns false.
			if (lbUserAnswer != null && lbUserAnswer.Value)
			{
				return true;
			}
			return false;
		}

		public bool SupportDialog(string ptCountry)
		{
			// The answer comes from the dialog's UserAnswer property after it closes, not from
			// ShowDialog's return value.
			var loDialog = new SupportDialog(ptCountry);
			loDialog.ShowDialog();
			return loDialog.UserAnswer;
		}

		public bool SupportFailedDialog()
		{
			var loDialog = new SupportFailedDialog();
			loDialog.ShowDialog();
			return loDialog.UserAnswer;
		}

		public iProgressIndicator GetProgressIndicator()
		{
			var loViewModel = new cProgressIndicator();
			var loDialog = new ProgressIndicator(loViewModel);

			// Show is non-modal and returns at once; the caller drives and closes the window
			// through the returned view model.
			loDialog.Show();
			return loViewModel;
		}

		public async Task DeviceImportDialog(iUIDeviceImportService poDeviceImportService)
		{
			var loDeviceImportDialog = new DeviceImportDialog(poDeviceImportService, this);
			// Init is awaited before the modal dialog opens, so its data is loaded first.
			await loDeviceImportDialog.Init();
			loDeviceImportDialog.ShowDialog();
		}

		public async Task DeviceImportDialog(iUIDeviceImportService poDeviceImportService, cBGDeviceModel poBGMeterToImport)
		{
			var loDeviceImportDialog = new DeviceImportDialog(poDeviceImportService, this);
			await loDeviceImportDialog.Init(poBGMeterToImport);
			loDeviceImportDialog.ShowDialog();
		}

		private static bool IsWin7OrLower()
		{
			Version loMinVersion = Environment.OSVersion.Version;
			// Major 6 with minor below 2 counts as lower. For example, 6.1 gives true, while 6.2
			// and 10.0 give false.
			return loMinVersion.Major < 6 || (loMinVersion.Major == 6 && loMinVersion.Minor < 2);
		}

		public void NoBlueToothConnectionDialog()
		{
			var loKeyVersion = IsWin7OrLower() ? "Error_NoBluetooth_Win7OrLower" : "Error_NoBluetooth_Win8OrUpper";
			var ltTitle = MylifeTranslationDesigner.GetString("Error");
			var ltMessage = MylifeTranslationDesigner.GetString(loKeyVersion);

			// Dispatched without waiting, so the caller goes on while the error dialog is queued.
			DisplayMessageDispatched(ltTitle, ltMessage, TypeOfMessage.Error);
		}

		/// <summary>
		/// The window closes on the view model's import or cancel action; only import returns true.
		/// </summary>
		public bool ShowDeviceImportValueCorrection(object poViewModel)
		{
			// The cast throws InvalidCastException for any other view model type.
			var loViewModel = (cDeviceImportValueCorrection)poViewModel;
			var loDialog = new DeviceImportValueCorrection { DataContext = loViewModel };
			var lbImport = false;
			loViewModel.ImportRequestedAction = () => { lbImport = true; loDialog.Close(); };
			loViewModel.CancelAction = loDialog.Close;
			loDialog.ShowDialog();
			return lbImport;
		}

		/// <summary>
		/// Switching to the owner or moving the device to the active patient goes on with the import.
		/// </summary>
		public bool ShowDeviceMappedToAnotherPatient(object poViewModel)
		{
			var loViewModel = (cDeviceMappedToAnotherPatient)poViewModel;
			var loDialog = new DeviceMappedToAnotherPatient { DataContext = loViewModel };
			var lbGoOn = false;
			// Both success actions share one lambda that sets the flag and closes the window.
			loViewModel.AfterCurrentPatientChangedToOwnerAction = loViewModel.AfterDeviceHasNewOwnerAction = () => { lbGoOn = true; loDialog.Close(); };
			loViewModel.CancelAction = loDialog.Close;
			loDialog.ShowDialog();
			return lbGoOn;
		}
		#endregion
		#endregion
	}
}
