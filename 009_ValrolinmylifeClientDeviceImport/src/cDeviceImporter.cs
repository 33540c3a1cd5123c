using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.Models;
using GalaSoft.MvvmLight.Messaging;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Valrolin.mylife.Client.DeviceImport
{
	/// <summary>
	///     A class, which implements all needed features to communicate with a device
	/// </summary>
	public abstract class cDeviceImporter : IDisposable
	{
	/// <summary>
	/// Represents the method, which will be invoked when an activity has been added
	/// </summary>
	/// <param name="poDevice">The device for which activity was added</param>
		public delegate void MyDTStartedActivityAdded( cDevice poDevice ); 
	
	/// <summary>
	/// Occurs when activity was added
	/// </summary>
		public event MyDTStartedActivityAdded ActivityAdded;
		
	/// <summary>
	/// Also supplies the upload time written in FillMissingResultSetFields.
	/// </summary>
	protected readonly cDateTimeService moDateTimeService;
		protected readonly iDeviceService moDeviceService;
		protected readonly iApplicationService moApplicationService;
		protected readonly Action<cDialogMessageEventArgs> moProcessMessageBoxRequest;
		private readonly Action<cDeviceImportUiActionEventArgs> moUserActionNeeded;

		/// <summary>
		/// Counts the progress callbacks; it is set to zero only in the constructor, so a second
		/// readout on the same instance continues from the old count.
		/// </summary>
		private int miNoOfEntryToBeRead;
		private int miTotalEntryCountToBeRead;
		/// <summary>
		/// A new source is created for each readout; StopDeviceReadout before the first readout
		/// finds it null.
		/// </summary>
		private CancellationTokenSource moCancellationToken;

		/// <summary>
		/// Can be replaced during EnsureCurrentPatientOwnsConnectedDevice by the patient the user
		/// picks.
		/// </summary>
		protected Guid moSelectedPatientId;
		private IAuditLogService moAuditLogService;
		private IPatientService moPatientService;
		/// <summary>
		/// Filled as an out argument of TryGetDevice, so every ownership check overwrites it.
		/// </summary>
		protected cDevice moDevice;

		/// <summary>
		///     A reference to the data processor to deal with Entry data
		/// </summary>
		public abstract cDeviceImportDataProcessor DeviceImportDataProcessor { get; }

	


		/// <summary>
		///     A reference to the serial number of the device. This is needed for internal mapping stuff.
		/// </summary>
		protected abstract string DeviceSerialNumber { get; set; }

		/// <summary>
		///     A reference to the version of the device.
		/// </summary>
		protected abstract string DeviceVersion { get; set; }

		/// <summary>
		///     A reference to the version of the pump base service.
		/// </summary>
		protected abstract string PumpBaseServiceVersion { get; set; }

		/// <summary>
		///     A reference to the version of the history service.
		/// </summary>
		protected abstract string HistoryServiceVersion { get; set; }

		/// <summary>
		///     A reference to the version of the settings service.
		/// </summary>
		protected abstract string SettingsServiceVersion { get; set; }

		#region Abstract methods, that have to be implemented in the inherited classes

		/// <summary>
		///     Initializes all aspects of the device import.
		///     First, lets check if the connected device device (and map/create) (or do nothing at all if the device never provided
		///     any data)
		///     So, everything after this call will only happen, if a device provide data (e.g. it's the very first time that the
		///     device is about to connect)
		/// </summary>
		/// <param name="poDeviceImportStateNotifier">The state of the import process. Timestamp is also provided</param>
		protected abstract void BeforeImport( iDeviceImportStateNotifier poDeviceImportStateNotifier );
		
		/// <summary>
		/// Closes the device import connection.
		/// </summary>
		protected abstract void CloseDeviceConnection();
		
		/// <summary>
		/// Creates a new device.
		/// </summary>
		/// <returns>New device instance</returns>
		protected abstract cDevice CreateNewDevice();
		
		/// <summary>
		/// Gets the type of the device.
		/// </summary>
		/// <returns>The type of the device.</returns>
		protected abstract cDeviceType GetDeviceType();

		/// <summary>
		///     Imports the data from a medical device.
		/// </summary>
		/// <param name="poCancellationTokenSource">The cancel operation token source.</param>
		/// <param name="poResultDataSet">The result data set, where all important data will be written into (e.g. found events)</param>
		/// <param name="poDeviceImportStateNotifier">The state of the import process. Timestamp is also provided</param>
		/// <param name="poPatients">A list of existing patients. (Might contain null, if not needed)</param>
		/// <returns>True if all went well, else false</returns>
		protected abstract Task<bool> ImportDeviceData( CancellationTokenSource poCancellationTokenSource, cDeviceImportData poResultDataSet, iDeviceImportStateNotifier poDeviceImportStateNotifier , List<cMylifePatient> poPatients = null );

		/// <summary>
		///     Reads the device date time.
		/// </summary>
		/// <returns>Current Date Time from the device (or the one that has been modified by the user)</returns>
		protected abstract LocalDateTime ReadDeviceDateTime();
		#endregion

		/// <summary>
		///     Inits this class
		/// </summary>
		/// <param name="poSelectedPatientId">The Id of the selected patient</param>
		/// <param name="poDeviceService">Device service to be used</param>
		/// <param name="poDateTimeService">Date time service to be used</param>
		/// <param name="poUserActionNeeded">The delegate for requesting user action when needed</param>
		/// <param name="poProcessMessageBoxRequest"></param>
		/// <param name="poAuditLogService">Audit Log sevice to be used</param>
		/// <param name="poApplicationService">Application service to be used</param>
		public cDeviceImporter( Guid poSelectedPatientId,
														iDeviceService poDeviceService,
														cDateTimeService poDateTimeService,
														Action<cDeviceImportUiActionEventArgs> poUserActionNeeded,
														Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
														IAuditLogService poAuditLogService,
														IPatientService poPatientService,
														iApplicationService poApplicationService )
		{
			moSelectedPatientId = poSelectedPatientId;
			moDeviceService = poDeviceService;
			moDateTimeService = poDateTimeService;
			moUserActionNeeded = poUserActionNeeded;
			moProcessMessageBoxRequest = poProcessMessageBoxRequest;
			moAuditLogService = poAuditLogService;
			moPatientService = poPatientService;
			moApplicationService = poApplicationService;
			miNoOfEntryToBeRead = 0;
		}

		#region Properties
		
		/// <summary>
		/// Gets the current import state.
		/// </summary>
		/// <value>The state of the current import.</value>
		public eDeviceReadoutStep CurrentImportState { get; protected set; }

		/// <summary>
		/// Device that is connected
		/// </summary>
		public cDevice Device
		{
			get
			{
				return moDevice;
			}
		}
		
		/// <summary>
		/// Sets the device.
		/// </summary>
		/// <param name="poDevice">The device to be connected.</param>
		public void SetDevice( cDevice poDevice )
		{
			moDevice = poDevice;
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Disposes the instance
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		///     Starts the import of events that have been stored within a device.
		///     This is deeper logic, which should get called by a ViewModel, or a custom devised view
		/// </summary>
		/// <param name="poResultDataSet">The result data set, where all important data will be written into (e.g. found events)</param>
		/// <param name="poDeviceImportStateNotifier">The state of the import process. Timestamp is also provided</param>
		/// <param name="poPatients">A list of existing patients. (Might contain null, if not needed)</param>
		/// <returns>Returns false, if a problem during reading from the device occurs (e.g. connection lost), unu true, if all went well</returns>
		 protected async Task<bool> ReadDataFromDeviceAsyncNoExceptionHandling(cDeviceImportData poResultDataSet, 
																													iDeviceImportStateNotifier poDeviceImportStateNotifier , 
																													List<cMylifePatient> poPatients = null )
		{
			try
			{
				aLogger.LogDebug( GetType(), "async Task<bool> ReadDataFromDeviceAsync(cDeviceImportData poResultDataSet,   poImportData : "  + poResultDataSet.ToString() +  
 										" PcDateTimeOnReadout : " + poResultDataSet.PcDateTimeOnReadout.ToString() +
 						" poImportData.LastDeviceUpload    : " + ( poResultDataSet.LastDeviceUpload == null ? "" : poResultDataSet.LastDeviceUpload.ToString() ) + 
 						" poImportData.Device    : " + ( poResultDataSet.Device == null ? "" : poResultDataSet.Device.ToString() ) +
 						" poImportData.DataCorrectionByUserIsNeeded   : " + poResultDataSet.DataCorrectionByUserIsNeeded.ToString() +
 						" poresult.DeviceReadoutEntries :  "+ poResultDataSet.DeviceReadoutEntries.ToString() 
										 );
			}
			catch (Exception ex) { aLogger.LogException(this, ex); }
			// Created before BeforeImport so that a stop request made during the readout cancels
			// this run.
			moCancellationToken = new CancellationTokenSource();

			// Implement things, that need to be done before the import loop is started
			BeforeImport( poDeviceImportStateNotifier );
			
			// Read the device data
			var lbNoCommunicationProblem = await ImportDeviceData( moCancellationToken, poResultDataSet, poDeviceImportStateNotifier, poPatients );
			// Notify all event listeners, that the actual data has been registered 
			poDeviceImportStateNotifier.CurrentImportState = eImportState.DataHasBeenRead;

			// A cancelled or failed readout returns before the upload fields are filled, so the
			// result set keeps no patient or device details.
			if ( !lbNoCommunicationProblem || moCancellationToken.IsCancellationRequested ) return false;
			// The import is not yet ready! We have the raw data now (e.g. all events from the device), and we need to add some context information (e.g. the Patient, to which the device belongs)            
			FillMissingResultSetFields( poResultDataSet );
			// True only means the data was read; ownership and processing happen elsewhere.
			return true;
		}


					/// <summary>
					///     Starts the import of events that have been stored within a device.
					///     This is deeper logic, which should get called by a ViewModel, or a custom devised view
					/// </summary>
					/// <param name="poResultDataSet">The result data set, where all important data will be written into (e.g. found events)</param>
					/// <param name="poDeviceImportStateNotifier">The state of the import process. Timestamp is also provided</param>
					/// <param name="poPatients">A list of existing patients. (Might contain null, if not needed)</param>
					/// <returns>Returns false, if a problem during reading from the device occurs (e.g. connection lost), unu true, if all went well</returns>
		 public virtual async Task<bool> ReadDataFromDeviceAsync( cDeviceImportData poResultDataSet, 
																										 iDeviceImportStateNotifier poDeviceImportStateNotifier , 
																										 List<cMylifePatient> poPatients = null )
		 {
		 	try
		 	{
		 		// Awaited inside the try so that exceptions from the asynchronous readout also
		 		// reach the handlers below.
		 		return await ReadDataFromDeviceAsyncNoExceptionHandling( poResultDataSet, poDeviceImportStateNotifier, poPatients );
		 	}
		 	catch (cDeviceReadException exc)
		 	{
		 		aLogger.LogException(this, exc);

		 		// process by ViewModel if reference to an action has been provided
		 		moProcessMessageBoxRequest?.Invoke( new cDialogMessageEventArgs { Button = eMessageBoxButton.OK, Caption = MylifeTranslation.Error, Content = MylifeTranslation.Error_WhenReadingFromDevice + Environment.NewLine + exc.Message, Image = eMessageBoxImage.Error } );
		 	 	// Device read errors get a fixed translated text ahead of the exception message;
		 	 	// other errors show only the message.
		 	 	return false;
		 	}
		 	catch (Exception ex)
		 	{
		 		aLogger.LogException(this, ex);
					// process by ViewModel if reference to an action has been provided
					moProcessMessageBoxRequest?.Invoke( new cDialogMessageEventArgs { Button = eMessageBoxButton.OK, Caption = MylifeTranslation.Error, Content = ex.Message, Image = eMessageBoxImage.Error } );
					return false;
		 	}
		 }

		/// <summary>
		///     Stops the import procedure. This means, that if the reading from the device is done within a Task/thread, this
		///     thread is stopped. Furthermore, all allocated resources will be freed during this process.
		/// </summary>
		public void StopImportProcedure()
		{
			StopDeviceReadout();
		}

		/// <summary>
		///     The actual Disposable pattern implementation
		/// </summary>
		/// <param name="pbSafeToFreeManagedObjects">Indicates, if we can/may alter/dispose managed objects</param>
		protected void Dispose( bool pbSafeToFreeManagedObjects )
		{
			// The flag is ignored; the connection is closed both from Dispose and from the
			// finalizer.
			CloseDeviceConnection( );
		}
		
		/// <summary>
		///     Adds the read out activity async.
		/// </summary>
		/// <param name="poActivities">The po activities.</param>
		/// <param name="poPatientId">The patient id.</param>
		/// <param name="ptDeviceName">Name of the device.</param>
		private void AddReadOutActivityAsync( eActivities poActivities, Guid poPatientId, string ptDeviceName )
		{
			// The activity is built from the stored patient record, so the patient id must be
			// known to the patient service.
			var oActivity = cActivity.GetActivityFromPatient( moPatientService.GetPatientById ( poPatientId), poActivities, ptDeviceName );
			moAuditLogService.AddActivity( oActivity );
		}
		/// <summary>
		///     Adds an activity to the audit log
		/// </summary>
		/// <param name="poActivity">The kind of activity that happened (e.g. a device was imported/butchered/a container was changed)</param>
		public void AddReadOutActivity( eActivities poActivity )
		{
			try
			{
				aLogger.LogDebug( GetType()," void AddReadOutActivity(eActivities poActivity '" + poActivity + ",  ') " );
			}
			catch (Exception ex) { aLogger.LogException(this, ex); }
			// Without a selected patient no activity is written, because the audit log entry is
			// tied to a patient.
			if (moSelectedPatientId != Guid.Empty)
			{
				try
				{
					// The device name in the log is the type name plus serial number, for example
					// a type named "Pump" with serial "123" gives "Pump 123".
					AddReadOutActivityAsync(poActivity, moSelectedPatientId, GetDeviceType().Name + " " + DeviceSerialNumber);
				}
				catch (Exception ex) { aLogger.LogException(this, ex); }
			}
		}

		/// <summary>
		///     Executes the object migration.
		/// </summary>
		/// <param name="ptDeviceSerialNo">The serial number of the device</param>
		/// <param name="ptDeviceTypeId">Type id of the device.</param>
		/// <param name="poPatients">A list of existing patients. (Might contain null, if not needed)</param>
		/// <returns>True if the device belongs to the right patient, else false (e.g. cancellation)</returns>
		protected bool EnsureCurrentPatientOwnsConnectedDevice(string ptDeviceSerialNo, int ptDeviceTypeId, List<cMylifePatient> poPatients)
		{
			try
			{
				aLogger.LogDebug( GetType(), " bool EnsureCurrentPatientOwnsConnectedDevice(string ptDeviceSerialNo '" + ptDeviceSerialNo + "' , Patients count:  '" + ( poPatients != null ? poPatients.Count.ToString() : "NULL'") ) ;
			}
			catch (Exception ex) { aLogger.LogException(this, ex); }
			// Stays empty when the device is unknown; the UI below treats empty as a device
			// without an owner.
			Guid loMappedPatientId = Guid.Empty;
			bool poPatientsNotNull = poPatients != null;
			List<Guid> poPatientIds = new List<Guid>();
			#region Get a list of all patient ids, known to the application
			// With no patient list given, every patient id known to the patient service is used to
			// search for the device.
			if (!poPatientsNotNull) poPatientIds = moPatientService.GetPatientIds().ToList();
			else
			{
				foreach (cMylifePatient poPatient in poPatients)
				{
					poPatientIds.Add(poPatient.Id);
				}
			}
			#endregion 	
			aLogger.LogDebug( GetType()," EnsureCurrentPatientOwnsConnectedDevice (.... ) ->  if (moDeviceService.TryGetDevice(ptDeviceSerialNo, out moDevice, loPatientIds))  line 293 " ) ;

			// Passing the patient ids limits the search to devices mapped to those patients.
			if (moDeviceService.TryGetDevice(ptDeviceSerialNo, ptDeviceTypeId, out moDevice, poPatientIds))
			{
				loMappedPatientId = moDevice.MappedPatientId;
				// If the device has already provided data, and that data belongs to the current active patient
				if ((loMappedPatientId == moSelectedPatientId) && (moSelectedPatientId != Guid.Empty))
				{
					// we do not want to communicate anything else to the user, as this is the 'we're happy' case
					AddReadOutActivity( eActivities.DeviceImporterPatientInformationMatched );

					if ( ActivityAdded != null )
					{
						ActivityAdded( moDevice );
					}

					// There was an existing connection with a device.
					return true;
				}
			}// The device was never used in this application
			else loMappedPatientId = Guid.Empty;

			// We will provide as much as possible information to the UI layer, althought the info is not needed for the unmapped device scenario
			cDeviceImportUiActionEventArgs oEventArgs = null;
			// A failing GetDeviceType leaves the arguments null, and the code below then fails
			// when it sets ActionKind.
			try
			{
				oEventArgs = new cDeviceImportUiActionEventArgs
											{
												DeviceSerialNo = DeviceSerialNumber,
												DeviceType = GetDeviceType(),
												DeviceOwnerId = loMappedPatientId,
												UserCanceledAction = true
											};
			}catch (Exception ex) { aLogger.LogException(this, ex); }

			// A device owned by someone while no patient is selected asks the user to choose an
			// owner.
			if ((loMappedPatientId != Guid.Empty) && (moSelectedPatientId == Guid.Empty)) // The device is mapped to someone, but no one selected for data import
				oEventArgs.ActionKind = cDeviceImportUiActionEventArgs.eActionKind.SelectOwnerWhenSelectionEmpty;
			else if (loMappedPatientId == Guid.Empty)
			{ // We only need to create a device, if it's not already existing!
				try
				{
					// A new device is created only for an unmapped device; a failure leaves Device
					// null while the user is still asked to assign an owner.
					oEventArgs.Device = CreateNewDevice( );
				}catch (Exception ex) { aLogger.LogException(this, ex); }
				oEventArgs.ActionKind = cDeviceImportUiActionEventArgs.eActionKind.AssignOwner;
			}
			else if (loMappedPatientId != moSelectedPatientId) // Try to mach one device with another patient
				oEventArgs.ActionKind = cDeviceImportUiActionEventArgs.eActionKind.SelectOwnerOrAssignNewOwner;

			// process by ViewModel if reference to an action has been provided
			if ( moUserActionNeeded != null )
			{
				// UserCanceledAction starts as true, so the handler must clear it before the
				// import can go on.
				moUserActionNeeded( oEventArgs );
				// if the request has been handled synchron we will not continue here any further. 
				// Otherwise the call to BeforeImprort is made to early to continue the device readout.
				if( !oEventArgs.Synchron ) 
					return false;	
			}
			// The action has been canceled by the UI, so we're done
			if (oEventArgs.UserCanceledAction) return false;

			// The patient chosen in the dialog becomes the selected patient for the rest of this
			// import and for FillMissingResultSetFields.
			moSelectedPatientId = oEventArgs.SelectedPatientId;

			// Do one last check if a device is already known
			if (moDeviceService.TryGetDevice(ptDeviceSerialNo, ptDeviceTypeId, out moDevice, poPatientIds))
			{
				// The dialog may have mapped the device, so the owner is read again.
				loMappedPatientId = moDevice.MappedPatientId;
				// If the device has already provided data, and that data belongs to the current active patient
				if (loMappedPatientId == moSelectedPatientId)
				{
					// we do not want to communicate anything else to the user, as this is the 'we're happy' case
					AddReadOutActivity( eActivities.DeviceImporterPatientInformationMatched );
					if ( ActivityAdded != null )
					{
						ActivityAdded( moDevice );
					}
					// There was an existing connection with a device.
					return true;
				}
			}

			// The user chose an owner that still does not match the stored mapping, so the import
			// stops.
			return false; // if nothing is okay, it's a no, which means, that the connection between the device and the patient is not possible
		}

		/// <summary>
		///     Gets the last device upload which has been given by the selected patient, and has been imported via the mobile phone
		/// </summary>
		/// <param name="poLastDeviceImportId">The id of the device import, which is to be retrieved</param>
		/// <param name="poSelectedPatientId">The patient, for which the info is needed</param>
		/// <returns>Null, if their is no such id on the database, otherwise the searched device import</returns>
		protected Task<cDeviceUpload> GetLastDeviceUploadAsync( Guid? poLastDeviceImportId, Guid poSelectedPatientId )
		{
			// The device uploads are read on a pool thread; with no id the task returns null
			// without querying.
			return Task.Run( () =>
											 {
												 if( poLastDeviceImportId.HasValue )
												 return moDeviceService.GetDeviceUploads( poSelectedPatientId )
																			 .Where( loUpload => loUpload.Id == poLastDeviceImportId.Value )
																			 .FirstOrDefault();
												 return null;
											 } );
		}


		/// <summary>
		///     Initializes values, which are needed later for a readout progress report
		/// </summary>
		/// <param name="piTotalEntryCountToBeRead"></param>
		protected void InitializeProgressReport( int piTotalEntryCountToBeRead )
		{
			// Must be called before the first progress report; with a total of zero every report
			// is skipped.
			miTotalEntryCountToBeRead = piTotalEntryCountToBeRead;
		}

		/// <summary>
		///     A method, providing a hey, still alive message to the UI.
		/// </summary>
		internal void OnEntryReadProgressReport()
		{
			// Reports past the total still raise the counter but send no message, so the bar never
			// goes above 100.
			miNoOfEntryToBeRead++;
			if ( miNoOfEntryToBeRead <= miTotalEntryCountToBeRead )
			{
				try
				{
					// Value is a percentage, for example 25 of 200 entries gives 12.5.
					Messenger.Default.Send( new cImportProgressReportMessage
					{
						ConnectedDevice = GetDeviceType().Name + " " + DeviceSerialNumber,
						LabelToDisplay = string.Format( MylifeTranslation.ReadingXFromY,
																						miNoOfEntryToBeRead,
																						miTotalEntryCountToBeRead ),
						Value = ( ( double )miNoOfEntryToBeRead / miTotalEntryCountToBeRead) * 100
					} ); 
				}
				catch (Exception ex) { aLogger.LogException(this, ex); }
			}
		}

		/// <summary>
		///     Stops the current device import process.
		/// </summary>
		protected void StopDeviceReadout()
		{ 
			aLogger.LogDebug( GetType() , " void StopDeviceReadout()");
			// Only requests cancellation; the readout sees it when ImportDeviceData returns and
			// the token is checked.
			moCancellationToken?.Cancel();
		}

		/// <summary>
		///     Fills the missing result set fields.
		/// </summary>
		/// <param name="poDeviceImportData">The po device import data.</param>
		public void FillMissingResultSetFields( cDeviceImportData poDeviceImportData )
		{
			try
			{
				aLogger.LogDebug( GetType(), "void FillMissingResultSetFields( cDeviceImportData poDeviceImportData )   poImportData : " + poDeviceImportData.ToString() +
				" PcDateTimeOnReadout : " + poDeviceImportData.PcDateTimeOnReadout.ToString() +
				" poImportData.LastDeviceUpload    : " + poDeviceImportData.LastDeviceUpload + 
				" poImportData.Device    : " + poDeviceImportData.Device  +
				" poImportData.DataCorrectionByUserIsNeeded   : " + poDeviceImportData.DataCorrectionByUserIsNeeded.ToString() +
				" poDeviceImportData.OmnipodMarkers :  " + poDeviceImportData.OmnipodMarkers);
			}
			catch (Exception ex) { aLogger.LogException(this, ex); }

			// The upload object is changed in place, so the caller's data set holds these values
			// afterwards.
			cDeviceUpload loResult = poDeviceImportData.DeviceDataSet;
			cDeviceType loDeviceType = null;
			#region Safely fill all fields that are needed to ensure a working framework
			// One try covers all assignments, so a failure leaves the fields after it unset.
			try
			{
				// Retrieve the device information, which provided the data
				loDeviceType = GetDeviceType();
				loResult.DeviceName = loDeviceType.Name;
				loResult.DeviceTypeId = loDeviceType.DeviceTypeId;
				loResult.DeviceSerialNumber = DeviceSerialNumber;
				// The upload time is the PC time when the fields are filled, not the device clock.
				loResult.UploadDateTime = moDateTimeService.Now;
				// This is the selected patient after any choice the user made while ownership was
				// being checked.
				loResult.PatientId = moSelectedPatientId;
				loResult.DeviceVersion = DeviceVersion;
				loResult.PumpBaseServiceVersion = PumpBaseServiceVersion;
				loResult.HistoryServiceVersion = HistoryServiceVersion;
				loResult.SettingsServiceVersion = SettingsServiceVersion;
			}
			catch (Exception ex) { aLogger.LogException(this, ex); }
			#endregion
		}

		/// <summary>
		/// Gets the application service.
		/// </summary>
		/// <returns>iApplicationService.</returns>
		public iApplicationService GetApplicationService()
		{
			return moApplicationService;
		}

		/// <summary>
		///     Releases all resources (including unmanaged ones) used by this instance
		/// </summary>
		~cDeviceImporter()
		{
			// Runs only when Dispose was never called, because Dispose suppresses finalization.
			Dispose( false );
		}
		#endregion
	}
}
