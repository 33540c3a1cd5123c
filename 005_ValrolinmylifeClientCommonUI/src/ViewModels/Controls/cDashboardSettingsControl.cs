/*
 * Backs a settings panel. Each bound property setter writes its own backing field and also a
 * pending cUserPreferences copy, while a second copy keeps the preferences last loaded from the
 * execution context. Save checks the online-account pair, then on a worker thread looks up a new
 * service URL when account data changed and stores the pending preferences. It then announces any
 * administration change and either restarts the application or reloads the preferences on the UI
 * dispatcher. Cancel reloads the stored preferences and copies them back into the fields, and
 * validation errors reach the view through INotifyDataErrorInfo.
 */
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common.Exceptions;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data;
using Valrolin.mylife.Data.DataSource;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using System.Net.Mail;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using System.Diagnostics;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
	public class cDashboardSettingsControl : cViewModelBase, INotifyDataErrorInfo
	{
		#region fields

		private readonly IExecutionContext moExecutionContext;
		private readonly iFormatting moFormatting;
		/// <summary>
		/// Pending preferences that the setters write into. It is created once and refilled in
		/// place by ReloadSettings through ApplyTo, so the same object is kept for the whole
		/// lifetime.
		/// </summary>
		private readonly cUserPreferences moNewSettings;
		private bool mbAdministrationEnabled;
		private string mtOnlineAccountUsername;
		private string mtOnlineAccountUserpassword;
		private string mtWebserviceBaseUrl;
		/// <summary>
		/// Snapshot of the stored preferences. AssignValuesToFields reads every field from it, and
		/// Save compares AdministrationEnabled against it.
		/// </summary>
		private cUserPreferences moOldSettings;
		/// <summary>
		/// Set only by the username or password setter when the value really differs, and cleared
		/// only by ReloadSettings. Save uses it to trigger the URL lookup and the restart.
		/// </summary>
		private bool mbOnlineAccountDataHasChanged;
		private iMessageService moMessageService;
		private IOnlineService moOnlineService;
		private iUIPatientService moPatientService;
		private bool mbIsSaving;
		private string mtOnlineAccountPasswordWrapper;
		private cPatientPage moPatientPage;
		/// <summary>
		/// Holds at most one message list per property name. HasErrors counts entries, so any
		/// stored key counts as an error.
		/// </summary>
		private Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
		private cLocale moSelectedLanguage;
		private string mtSelectedCountry;
		private bool mbWebserviceUrlIsVisible;
		private string mtPraxisname;
		private bool mbDisplayPraxisNameOnReport;
		#endregion

		#region construction

		public cDashboardSettingsControl(cLanguageService poLanguageService, iFormatting poFormatting, IExecutionContext poExecutionContext, IOnlineService poOnlineService, cPatientPage poPatientPage,  
		  iMessageService poMessageService, iDistributorDataSource poDistributorDataSource, cManufacturerEventTypes poManufacturerEventTypes, iUIPatientService poPatientService) : base(poLanguageService)
		{
			moPatientPage = poPatientPage;
			moFormatting = poFormatting;
			moExecutionContext = poExecutionContext;
			moMessageService = poMessageService;
			moOnlineService = poOnlineService;
			moNewSettings = new cUserPreferences();
			moPatientService = poPatientService;

			ReloadSettings();
			moOldSettings = moExecutionContext.GetUserPreferences();

			SaveCommand = new RelayCommand(ActionOnSave);
			CancelCommand = new RelayCommand(ActionOnCancel);
			// Runs last because it reads from moOldSettings, which must already be loaded.
			AssignValuesToFields();
		}

		#endregion

		#region properties

		public cLocale SelectedLanguage
		{
			get => moSelectedLanguage;
			set
			{
				// The pending settings are written on every assignment, even when Set finds the
				// value unchanged.
				moNewSettings.UiLanguage = value;
				Set(() => SelectedLanguage, ref moSelectedLanguage, value);
			}
		}

		public string SelectedCountry
		{
			get => mtSelectedCountry;
			set
			{
				moNewSettings.InstallationCountryName = value;
				Set(() => SelectedCountry, ref mtSelectedCountry, value);
			}
		}

		public bool AdministrationEnabled
		{
			get => mbAdministrationEnabled;
			set
			{
				moNewSettings.AdministrationEnabled = value;
				Set(() => AdministrationEnabled, ref mbAdministrationEnabled, value);
				// Turning administration off also clears the report praxis name flag. This goes
				// through its setter, so the pending settings follow.
				if (!value)
				{
					DisplayPraxisnameOnReport = false;
				}
			}
		}

		public bool RegisterVisibility
		{
			get
			{
				// Null, empty or whitespace-only usernames all count as having no account.
				if (string.IsNullOrWhiteSpace(OnlineAccountUsername))
				{
					return true;
				}
				else return false;
			}
		}

		public string OnlineAccountUsername
		{
			get => mtOnlineAccountUsername;
			set
			{
				// The comparison runs before Set, so assigning the same value again leaves the
				// flag untouched.
				if (value != mtOnlineAccountUsername)
				{
					mbOnlineAccountDataHasChanged = true;
				}

				// validation needed for view.
				Set(() => OnlineAccountUsername, ref mtOnlineAccountUsername, value, true);
				moNewSettings.OnlineAccountUsername = value;
				RaisePropertyChanged(nameof(OnlineAccountUsername));
				// RegisterVisibility is computed from the username and has no field of its own, so
				// it must be notified here.
				RaisePropertyChanged(nameof(RegisterVisibility));
			}
		}

		public string OnlineAccountUserPassword
		{
			get => mtOnlineAccountUserpassword;
			set
			{
				if (value != mtOnlineAccountUserpassword)
				{
					mbOnlineAccountDataHasChanged = true;
				}
				// validation needed for view.
				Set(() => OnlineAccountUserPassword, ref mtOnlineAccountUserpassword, value, true);
				moNewSettings.OnlineAccountPassword = value;
				RaisePropertyChanged(nameof(OnlineAccountUserPassword));
			}
		}

		public string WebserviceBaseUrl
		{
			get => mtWebserviceBaseUrl;
			set
			{
				Set(() => WebserviceBaseUrl, ref mtWebserviceBaseUrl, value, true);
				moNewSettings.WebserviceBaseUrl = value;
				// Without an argument the caller's member name is used, here WebserviceBaseUrl.
				RaisePropertyChanged();
			}
		}

		public bool WebserviceUrlIsVisible
		{
			get => mbWebserviceUrlIsVisible;
			set
			{
				Set(() => WebserviceUrlIsVisible, ref mbWebserviceUrlIsVisible, value);
			}
		}


		public bool DisplayPraxisnameOnReport
		{
			get => mbDisplayPraxisNameOnReport;
			set
			{
				Set(() => DisplayPraxisnameOnReport, ref mbDisplayPraxisNameOnReport, value, true);
				moNewSettings.DisplayPraxisnameOnReport = value;
				RaisePropertyChanged();
			}
		}

		public string Praxisname
		{
			get => mtPraxisname;
			set
			{
				Set(() => Praxisname, ref mtPraxisname, value, true);
				moNewSettings.Praxisname = value;
				RaisePropertyChanged();
			}
		}
		#endregion

		#region commands

		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		#endregion

		#region methods

		/// <summary>
		/// Writes the backing fields directly and skips the setters, so moNewSettings and the
		/// change flag stay as ReloadSettings left them.
		/// </summary>
		private void AssignValuesToFields()
		{
			moSelectedLanguage = moOldSettings.UiLanguage;
			mtSelectedCountry = moOldSettings.InstallationCountryName;
			mbAdministrationEnabled = moOldSettings.AdministrationEnabled;
			mtPraxisname = moOldSettings.Praxisname;
			mbDisplayPraxisNameOnReport = moOldSettings.DisplayPraxisnameOnReport;
			mtOnlineAccountUsername = moOldSettings.OnlineAccountUsername;
			mtOnlineAccountUserpassword = moOldSettings.OnlineAccountPassword;
			mtWebserviceBaseUrl = moOldSettings.WebserviceBaseUrl;

			// Called with an empty name, which raises a change for every bound property.
			RaisePropertyChanged(string.Empty);
		}

		private void ActionOnCancel()
		{
			ReloadSettings();
			AssignValuesToFields();
			// Passing true clears any old account errors without running validation again.
			UpdateValidationErrors(nameof(OnlineAccountUserPassword), true);
			UpdateValidationErrors(nameof(OnlineAccountUsername), true);
		}

        private async void ActionOnSave()
        {
            // On failure nothing is saved, and the messages stay visible through GetErrors.
            if (!ValideData())
                return;

            // Captured on the UI thread so the worker below can reach its Dispatcher.
            var loCurrentApplication = Application.Current;

            await Task.Run(async () =>
			{
				try
				{
					if (mbOnlineAccountDataHasChanged)
					{
						// A null result keeps the URL already in the pending settings.
						string? tNewUrl = await this.moOnlineService.GetServiceAddress(moNewSettings.OnlineAccountUsername);
						if (tNewUrl != null)
						{
							moNewSettings.WebserviceBaseUrl = tNewUrl;
						}
					}

					this.moExecutionContext.UpdateUserPreferencesTo(moNewSettings);
				}
				catch (cPatientAdministrationLockedException poException)
				{
					// Runs on the UI thread because it changes a bound property. The return skips
					// the broadcast, the restart and the reload.
					await loCurrentApplication.Dispatcher.BeginInvoke(() =>
					{
						OnAdministrationCanNotBeDisabledEvent();
					});

					return;
				}

				// Compares with the snapshot from the last reload. For example, old false and new
				// true sends a message carrying true.
				if (AdministrationEnabled != moOldSettings.AdministrationEnabled)
				{
					//Inform Dashboard that Administration has changed
					MessengerInstance.Send(new cAdministrationEnabledInfo { IsAdministrationEnabled = this.AdministrationEnabled });
					if (!AdministrationEnabled)
					{
						// With administration off, the selected patient is replaced by the
						// service's NullPatient.
						moPatientService.ChangePatient(moPatientService.NullPatient);
					}
				}

				if (moPatientPage != null)
				{
					moPatientPage.ChangePageName(AdministrationEnabled);
				}

				if (mbOnlineAccountDataHasChanged)
				{
					// Prevents a second restart sequence from starting while one is already in
					// progress.
					if (mbIsSaving)
					{
						return;
					}
					mbIsSaving = true;

					try
					{
						// Shows the restart notice, starts a new process from the application's
						// resource assembly, then shuts the current instance down.
						await loCurrentApplication.Dispatcher.BeginInvoke(() =>
						{
							moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("RestartRequired"), MylifeTranslationDesigner.GetString("RestartApplication"), TypeOfMessage.Information);
							Process.Start(System.Windows.Application.ResourceAssembly.Location);
							System.Windows.Application.Current.Shutdown();
						});
					}
					finally
					{
						mbIsSaving = false;
					}
				}

				// Makes the just-stored values the new baseline and clears the change flag. The
				// fields themselves are not reassigned.
				await loCurrentApplication.Dispatcher.BeginInvoke(() =>
				{
					ReloadSettings();
				});
			});
		}

		/// <summary>
		/// Fetches the stored preferences, copies them onto the pending object, keeps them as the
		/// snapshot and resets the change flag. CleanAll runs after ApplyTo, so the copied values
		/// are part of what it resets.
		/// </summary>
		private void ReloadSettings()
		{
			var loRefreshedSettings = moExecutionContext.GetUserPreferences();
			loRefreshedSettings.ApplyTo(moNewSettings);
			moOldSettings = loRefreshedSettings;
			moNewSettings.CleanAll();
			mbOnlineAccountDataHasChanged = false;
		}

		protected virtual void OnAdministrationCanNotBeDisabledEvent()
		{
			// Sets the field directly so the setter does not write to the pending settings. The
			// raised change returns the view's control to enabled.
			mbAdministrationEnabled = true;
			RaisePropertyChanged(nameof(AdministrationEnabled));

			moMessageService.DisplayMessageDispatched(MylifeTranslation.Information, MylifeTranslation.PatientAdministrationCanNotBeDisabled, TypeOfMessage.Information);
		}

		private bool ValideData()
		{
			bool loValid = true;
			UpdateValidationErrors(nameof(OnlineAccountUsername), true);
			UpdateValidationErrors(nameof(OnlineAccountUserPassword), true);
			if ( string.IsNullOrWhiteSpace(OnlineAccountUserPassword) && !string.IsNullOrWhiteSpace(OnlineAccountUsername)  ||
				!string.IsNullOrWhiteSpace(OnlineAccountUserPassword) && string.IsNullOrWhiteSpace(OnlineAccountUsername))
			{
				loValid= false;
				UpdateValidationErrors(nameof(OnlineAccountUsername), false, MylifeTranslation.OnlineAccountValidationFailed);
				UpdateValidationErrors(nameof(OnlineAccountUserPassword), false, MylifeTranslation.OnlineAccountValidationFailed);
			}
			try
			{
				// The length limit applies to the parsed and trimmed address. An empty username
				// skips both this check and the parse.
				if (!string.IsNullOrWhiteSpace(OnlineAccountUsername) && new MailAddress(OnlineAccountUsername).Address.Trim().Length>255)
				{
					UpdateValidationErrors(nameof(OnlineAccountUsername), false, MylifeTranslation.EmailAdressTooLong);
					loValid = false;
				}
			}
			catch
			{
				UpdateValidationErrors(nameof(OnlineAccountUsername), false, MylifeTranslation.InvalidEmailAdress);
				loValid = false;
			}

			return loValid;
		}
		/// <summary>
		/// With pbValid false, the entry is replaced by a one-message list. With true, it is
		/// removed, and ErrorsChanged is raised only if an entry existed.
		/// </summary>
		private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
		{
			ICollection<string>? loValidationList = null;
			if (!pbValid)
			{
				loValidationList = new List<string>();
				loValidationList.Add(ptErrorMessage);
				mdicValidationErrors[ptPropertyName] = loValidationList;
				RaiseErrorsChanged(ptPropertyName);
			}
			else if (mdicValidationErrors.ContainsKey(ptPropertyName))
			{
				mdicValidationErrors.Remove(ptPropertyName);
				RaiseErrorsChanged(ptPropertyName);
			}
		}
		#endregion

		#region INotifyDataErrorInfo

		public IEnumerable GetErrors(string ptProperty)
		{
			// Returns null both for an empty property name and for a property without errors.
			if (string.IsNullOrEmpty(ptProperty) || !mdicValidationErrors.ContainsKey(ptProperty))
			{
				return null;
			}
			return mdicValidationErrors[ptProperty];
		}

		public bool HasErrors { get { return mdicValidationErrors.Count > 0; } }

		#endregion
		#region INotifyDataErrorInfo
		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		private void RaiseErrorsChanged(string ptPropertyName)
		{

			// The property name is passed so the view refreshes only that field's error display.
			ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(ptPropertyName));
		}
		#endregion
	}
}
