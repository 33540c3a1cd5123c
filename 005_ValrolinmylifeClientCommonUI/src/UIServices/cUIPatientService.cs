/*
 * Keeps an in-memory cache of patient presenters keyed by patient id. The cache is filled from the
 * patient service at construction and kept in step with local edits and with cloud sync add,
 * change and delete events. ChangePatient sets the active patient and drives the steps that depend
 * on it: CGM cache invalidation, the current-patient notifier, the latest event date, default
 * filters, the ActivePatientChanged event, an audit entry and a background sync. Edits go to the
 * cache, storage and audit log, and raise PatientDataChanged when they touch the active patient. A
 * flag lets callers block patient changes.
 */
namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Entities;
    using Entities.BoluscalcSettings;
    using NodaTime;
    using Services;
    using System.Threading.Tasks;
    using ViewModels.EntityPresenters;
    using Valrolin.mylife.Core.Common;
    using Valrolin.mylife.Core.Common.Tools;
    using Valrolin.mylife.Core.Logging;
    using Valrolin.mylife.WebService.Data;

    public class cUIPatientService : iUIPatientService
    {
        private iFormatting moFormattingService;
        private IPatientService moPatientService;
        private iDeviceService moDevices;
        private iUIFilterSelectorService moUIFilterSelectorService;
        private cPatientPresenter moActivePatient;
        private Models.cCurrentPatientChangeNotifier moCUrrentPatientChangedNotifier;
        private iEventService moEventService;
        private iUIDateSelectionService moUIDateSelectionService;
        private IExecutionContext moExecutionContext;
        private IAuditLogService moAuditLogService;
        /// <summary>
        /// Keyed by cPatient.Id. Dictionary.Add throws on a duplicate id, so adding or loading a
        /// patient already cached fails.
        /// </summary>
        private Dictionary<Guid, cPatientPresenter> mdicPatientPresenterCache;
        /// <summary>
        /// While false, ChangePatient returns false and changes nothing.
        /// ChangePatientFromImportService does not check it.
        /// </summary>
        private bool mbPatientChangeIsAvailable;
        private iUISynchService moUISyncService;
        private ICgmDataCache moCgmDataCache;
        /// <summary>
        /// Created lazily, with no device types. Code compares ids with this presenter's patient to
        /// tell "no patient" from a real one.
        /// </summary>
        public cPatientPresenter NullPatient
        {
            get
            {
                if (moNullPatient == null)
                {
                    moNullPatient = new cPatientPresenter(cPatient.Null, moFormattingService, null);
                }

                return moNullPatient;
            }
        }

        private cPatientPresenter moNullPatient;

        /// <summary>
        /// Handlers are attached before the initial load, and LoadAllPatientsFromStorage runs last,
        /// once every dependency field is set.
        /// </summary>
        public cUIPatientService(IPatientService poPatientService, iFormatting poFormatting, iDeviceService poDeviceService, Models.cCurrentPatientChangeNotifier poPatientChangedNotifier,
            iUIFilterSelectorService poFilterSelectorService, iEventService poEventService, iUIDateSelectionService poUIDateSelectionService, IExecutionContext poExecutionCOntext,
            IAuditLogService poAuditLogService, iUISynchService poUISyncService, ICgmDataCache poCgmDataCache)
        {
            moUIDateSelectionService = poUIDateSelectionService;
            moEventService = poEventService;
            moPatientService = poPatientService;
            moFormattingService = poFormatting;
            moDevices = poDeviceService;
            moCUrrentPatientChangedNotifier = poPatientChangedNotifier;
            moUIFilterSelectorService = poFilterSelectorService;
            moExecutionContext = poExecutionCOntext;
            moAuditLogService = poAuditLogService;
            moCgmDataCache = poCgmDataCache;
            moUISyncService = poUISyncService;
            mdicPatientPresenterCache = new Dictionary<Guid, cPatientPresenter>();
            moUIFilterSelectorService.CurrentFilterSettingsChanged += MoUIFilterSelectorService_CurrentFilterSettingsChanged;

            moUISyncService.SynchedPatientDeleted += OnPatientDeletedByCloudSync;
            moUISyncService.SynchedPatientAdded += OnPatientAddedByCloudSync;
            moUISyncService.SynchedPatientChanged += OnPatientChangedByCloudSync;

            mbPatientChangeIsAvailable = true;

            LoadAllPatientsFromStorage();
        }

        ~cUIPatientService()
        {
            moUISyncService.SynchedPatientDeleted -= OnPatientDeletedByCloudSync;
            moUISyncService.SynchedPatientAdded -= OnPatientAddedByCloudSync;
        }

        public event PatientDataChangedDelegate PatientDataChanged;

        public event ActivePatientChangedDelegate ActivePatientChanged;

        public event PatientChangeAvailableChangedDelegate PatientChangeAvailableChanged;

        /// <summary>
        /// The cache is written first. A duplicate id throws there, before anything reaches storage
        /// or the audit log.
        /// </summary>
        public void AddPatient(cPatientPresenter poAddedPatient)
        {
            mdicPatientPresenterCache.Add(poAddedPatient.Patient.Id, poAddedPatient);
            moPatientService.AddPatient(poAddedPatient.Patient);

            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(poAddedPatient.Patient, eActivities.AddedPatient, ""));
        }

        public void AddPatient(cPatient poAddedPatient)
        {
            AddPatient(new cPatientPresenter(poAddedPatient, moFormattingService, moDevices.GetDeviceTypes()));
        }

        /// <summary>
        /// Returns false only when patient changes are blocked. Otherwise it always finishes the
        /// change and returns true.
        /// </summary>
        public bool ChangePatient(cPatientPresenter poPatient)
        {
            if (!mbPatientChangeIsAvailable)
            {
                return false;
            }

            // The CGM cache is cleared on every allowed call, even when the same patient is
            // selected again.
            moCgmDataCache.InvalidateCache();

            if (poPatient == null)
            {
                poPatient = NullPatient;
            }

            LocalDate? loLatestEvent = null;

            // Without administration rights, the request is replaced by the first cached presenter
            // in dictionary enumeration order. The requested patient is used only when the cache
            // is empty.
            if (!moExecutionContext.GetUserPreferences().AdministrationEnabled)
            {
                List<cPatientPresenter> userPatients = this.GetAllPatients();
                if (userPatients.Count > 0)
                {
                    poPatient = userPatients[0];
                }
            }

            // Set before the notifier, date and filter steps, so handlers running from them
            // already see the new patient.
            this.moActivePatient = poPatient;

            //make sure that event filter is set before event is triggered!
            try
            {
                // A real patient updates the notifier and looks up its latest event day. The null
                // patient falls back to today.
                if (poPatient.Patient.Id != this.NullPatient.Patient.Id)
                {
                    moCUrrentPatientChangedNotifier.SelectedPatient = poPatient.Patient;
                    loLatestEvent = moEventService.GetLatestEventsRangeDay(poPatient.Patient.Id, -1);
                }
                else
                {
                    loLatestEvent = new LocalDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                }

                if (loLatestEvent != null)
                {
                    // Ends the range at 23:59:59 on the latest event day, so that whole day is
                    // included.
                    moUIDateSelectionService.SetLatestEventDateForNewPatient(new DateTime(loLatestEvent.Value.Year, loLatestEvent.Value.Month, loLatestEvent.Value.Day, 23, 59, 59));
                }
                else
                {
                    // Used when no event day was found. Today plus one day minus one second is
                    // 23:59:59 today.
                    moUIDateSelectionService.SetLatestEventDateForNewPatient(DateTime.Today.AddDays(1).AddSeconds(-1));
                }
            }
            catch (System.Exception ex)
            {
                // Errors in the date steps are logged, and the change still goes on to filters,
                // event, audit and sync.
                aLogger.LogException(this, ex);
            }

            moUIFilterSelectorService.ApplyDefaultSettings();

            if (ActivePatientChanged != null)
            {
                ActivePatientChanged(moActivePatient);
            }

            // The selection is audited even when the active patient is the null patient.
            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(moActivePatient.Patient, eActivities.SelectedPatient, ""));

            // Runs on the thread pool, so ChangePatient returns without waiting. The lambda reads
            // moActivePatient when it runs, not when it is queued.
            Task.Run(() =>
            {
                moUISyncService.SynchPatient(moActivePatient);
            });

            return true;
        }

        /// <summary>
        /// Deletes from storage first, then drops the cache entry. If the deleted patient was
        /// active, it switches to the null patient.
        /// </summary>
        public void DeletePatient(cPatient poPatient)
        {
            moPatientService.DeletePatient(poPatient);

            if (mdicPatientPresenterCache.ContainsKey(poPatient.Id))
            {
                mdicPatientPresenterCache.Remove(poPatient.Id);
            }

            if (this.moActivePatient != null && this.moActivePatient.PatientId == poPatient.Id)
            {
                // This goes through ChangePatient, so the switch is skipped while patient changes
                // are blocked.
                this.ChangePatient(this.NullPatient);
            }

            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(poPatient, eActivities.DeletedPatient, ""));
        }

        public cPatientPresenter GetActivePatient()
        {
            // Before any selection, callers get the null patient rather than null.
            if(moActivePatient == null)
            {
                return NullPatient;
            }

            return moActivePatient;
        }

        /// <summary>
        /// Adds every stored patient to the cache and returns all cached presenters. The
        /// constructor already calls this, so a second call with the same stored patients throws on
        /// the first duplicate id.
        /// </summary>
        public List<cPatientPresenter> LoadAllPatientsFromStorage()
        {
            List<cPatient> loPatients = moPatientService.GetPatients().ToList();

            foreach (cPatient lpPatient in loPatients)
            {
                mdicPatientPresenterCache.Add(lpPatient.Id, new cPatientPresenter(lpPatient, moFormattingService, moDevices.GetDeviceTypes()));
            }

            return mdicPatientPresenterCache.Values.ToList();
        }

        public void ReLoadCurrentPatientFromStorage()
        {
            // Requires an active patient. A fresh presenter is built from storage and replaces
            // both the cache entry and the active reference.
            cPatientPresenter loPatientToReplace = new cPatientPresenter(moPatientService.GetPatientById(this.moActivePatient.PatientId), moFormattingService, moDevices.GetDeviceTypes());
            mdicPatientPresenterCache[loPatientToReplace.PatientId] = loPatientToReplace;
            moActivePatient = loPatientToReplace;
            if (PatientDataChanged != null)
            {
                PatientDataChanged();
            }
        }

        /// <summary>
        /// Only a change to the active patient is acted on. Entries for other patients keep their
        /// current presenters.
        /// </summary>
        private void OnPatientChangedByCloudSync(object poSender, Guid poPatientId)
        {
            if (moActivePatient != null && moActivePatient.PatientId == poPatientId)
            {
                cPatientPresenter loPatientToReplace = new cPatientPresenter(moPatientService.GetPatientById(poPatientId), moFormattingService, moDevices.GetDeviceTypes());
                mdicPatientPresenterCache[poPatientId] = loPatientToReplace;
                moActivePatient = loPatientToReplace;
                if (PatientDataChanged != null)
                {
                    PatientDataChanged();
                }
            }
        }

        private void OnPatientAddedByCloudSync(object poSender, Guid poPatientId)
        {
            // Ids already cached are ignored, so an existing presenter object is kept as it is.
            if (!mdicPatientPresenterCache.ContainsKey(poPatientId))
            {
                cPatientPresenter loPatientToReplace = new cPatientPresenter(moPatientService.GetPatientById(poPatientId), moFormattingService, moDevices.GetDeviceTypes());
                mdicPatientPresenterCache[poPatientId] = loPatientToReplace;
            }
        }

        /// <summary>
        /// Mirrors DeletePatient for a deletion made by sync, but neither writes to storage nor
        /// adds an audit entry.
        /// </summary>
        private void OnPatientDeletedByCloudSync(object poSender, Guid poPatientId)
        {
            if (mdicPatientPresenterCache.ContainsKey(poPatientId))
            {
                mdicPatientPresenterCache.Remove(poPatientId);
            }

            if (this.moActivePatient != null && this.moActivePatient.PatientId == poPatientId)
            {
                this.ChangePatient(this.NullPatient);
            }
        }

        public List<cPatientPresenter> GetAllPatients()
        {
            return mdicPatientPresenterCache.Values.ToList();
        }

        /// <summary>
        /// The cache entry is replaced, or added if missing. The active patient is swapped and
        /// PatientDataChanged raised before storage is updated; the audit entry comes last.
        /// </summary>
        public void UpdatePatient(cPatient poPatient)
        {
            mdicPatientPresenterCache[poPatient.Id] = new cPatientPresenter(poPatient, moFormattingService, moDevices.GetDeviceTypes());
            if (this.moActivePatient != null && this.moActivePatient.Patient.Id == poPatient.Id)
            {
                this.moActivePatient = mdicPatientPresenterCache[poPatient.Id];
                if (PatientDataChanged != null)
                {
                    PatientDataChanged();
                }
            }

            moPatientService.UpdatePatient(poPatient);

            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(poPatient, eActivities.EditedPatient, ""));
        }

        public void SelectPatientByID(Guid poGUID)
        {
            // Throws KeyNotFoundException for an id not in the cache. The result of ChangePatient
            // is discarded.
            ChangePatient(mdicPatientPresenterCache[poGUID]);
        }

        /// <summary>
        /// Case-insensitive substring match on the full name via ToLower. For example, the term
        /// "AN" matches any name containing "an". An empty term matches every patient.
        /// </summary>
        public cPatientPresenter[] FindPatientsBy(string ptSearchTerm)
        {
            var loResult = from loSearchResult in mdicPatientPresenterCache.Values.ToList()
                           where loSearchResult.PatientFullName.ToLower().Contains(ptSearchTerm.ToLower())
                           select loSearchResult.Patient;

            if (loResult.Any())
            {
                // Each match is wrapped in a new presenter, so callers do not get the cached
                // instances.
                return loResult.ToList().ConvertAll<cPatientPresenter>((cPatient input) => { return ConvertPatientToPresenter(input); }).ToArray();
            }

            return new cPatientPresenter[0];
        }

        private cPatientPresenter ConvertPatientToPresenter(cPatient input)
        {
            return new cPatientPresenter(input, moFormattingService, moDevices.GetDeviceTypes());
        }

        public cPatientPresenter GetPatientByID(Guid poGUID)
        {
            // Throws KeyNotFoundException for an id not in the cache.
            return this.mdicPatientPresenterCache[poGUID];
        }

        /// <summary>
        /// Storage returns the updated therapy. The cache entry gets the passed-in object, while
        /// the active patient gets the returned one.
        /// </summary>
        public cPatientTherapy UpdatePatientTherapy(cPatientTherapy poPatientTherapy)
        {
            cPatientTherapy loUpdatedTher = moPatientService.UpdateTherapy(poPatientTherapy);
            this.mdicPatientPresenterCache[poPatientTherapy.PatientId].Patient.PatientTherapy = poPatientTherapy;
            if (moActivePatient != null && moActivePatient.Patient.Id == poPatientTherapy.PatientId)
            {
                // When the active presenter is the cached instance, both assignments hit the same
                // patient object, so the returned therapy is what remains.
                moActivePatient.Patient.PatientTherapy = loUpdatedTher;
                if (PatientDataChanged != null)
                {
                    PatientDataChanged();
                }
            }

            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(mdicPatientPresenterCache[poPatientTherapy.PatientId].Patient, eActivities.EditedPatient, ""));

            return loUpdatedTher;
        }

        /// <summary>
        /// Storage is updated first. Both the cache entry and the active patient receive the
        /// passed-in profile, and the active check uses the returned profile's patient id.
        /// </summary>
        public cPatientProfile UpdateProfile(cPatientProfile poProfile)
        {
            cPatientProfile loUpdatedProfile = moPatientService.UpdateProfile(poProfile);
            mdicPatientPresenterCache[poProfile.PatientId].Patient.PatientProfile = poProfile;
            if (moActivePatient != null && loUpdatedProfile.PatientId == moActivePatient.Patient.Id)
            {
                moActivePatient.Patient.PatientProfile = poProfile;
                if (PatientDataChanged != null)
                {
                    PatientDataChanged();
                }
            }

            moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(mdicPatientPresenterCache[poProfile.PatientId].Patient, eActivities.EditedPatient, ""));

            return loUpdatedProfile;
        }

        /// <summary>
        /// Returns null when the audit log returns null. Otherwise it builds new presenters from
        /// the audited patients instead of using cached ones.
        /// </summary>
        public List<cPatientPresenter> GetLastXSelectedPatients(uint piAmountOfPatients)
        {
            IList<cPatient> loAuditPatients = moAuditLogService.GetLastXSelectedPatients(piAmountOfPatients);

            if(loAuditPatients == null)
            {
                return null;
            }

            IEnumerable<cPatientPresenter> loPatientsToLoad = loAuditPatients.Select(loPredicate => new cPatientPresenter(loPredicate, moFormattingService, moDevices.GetDeviceTypes()));

            if (loPatientsToLoad == null)
            {
                return null;
            }

            return loPatientsToLoad.ToList();
        }

        /// <summary>
        /// Keeps two ids in the active patient's tracked event types in line with the new filter
        /// flags: device glucose maps to Glucose_controlsol and manual glucose to Glucose. An id is
        /// added only if absent and removed only if present, so this never adds duplicates. For
        /// example, ShowDeviceGlucoseEntries true with the id absent adds it; true with the id
        /// present leaves the list unchanged.
        /// </summary>
        private void MoUIFilterSelectorService_CurrentFilterSettingsChanged(object sender, cFilterSettings peFilterSettings)
        {
            //sync device subscription with patient profile
            if (moActivePatient != null && moActivePatient.Patient.Id != NullPatient.Patient.Id)
            {
                bool lbDevicePrevChecked = moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Contains((int)eEventType.Glucose_controlsol);
                bool lbManualPrevChecked = moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Contains((int)eEventType.Glucose);

                //check of for difference and follow changes in filter
                if (peFilterSettings.ShowDeviceGlucoseEntries && !lbDevicePrevChecked)
                {
                    moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Add((int)eEventType.Glucose_controlsol);
                }
                else if (!peFilterSettings.ShowDeviceGlucoseEntries && lbDevicePrevChecked)
                {
                    moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Remove((int)eEventType.Glucose_controlsol);
                }

                if (peFilterSettings.ShowManualGlucoseEntries && !lbManualPrevChecked)
                {
                    moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Add((int)eEventType.Glucose);
                }
                else if (!peFilterSettings.ShowManualGlucoseEntries && lbManualPrevChecked)
                {
                    moActivePatient.Patient.PatientProfile.ListOfTrackedEventTypeIDs.Remove((int)eEventType.Glucose);
                }

                // The updated profile is written back to the cache entry only; nothing is sent to
                // storage here.
                mdicPatientPresenterCache[moActivePatient.Patient.Id].Patient.PatientProfile = moActivePatient.Patient.PatientProfile;
            }
        }

        public bool SelectPatientByOnlineID(Guid poOnlinePatientId)
        {
            // Takes the first cached presenter whose OnlineId matches.
            cPatientPresenter loPatientFound = mdicPatientPresenterCache.Values.Where(x => x.Patient.OnlineId == poOnlinePatientId).FirstOrDefault();
            if (loPatientFound != null)
            {
                ChangePatient(loPatientFound);
                // Returns true whenever a match exists, even if ChangePatient refused the change.
                return true;
            }
            return false;
        }

        public cBoluscalcSettings GetCurrentBolusCalcSettings(Guid poPatientId)
        {
            // Read straight from the patient service; the cache is not involved.
            return moPatientService.GetBoluscalcSettings(poPatientId);
        }

        /// <summary>
        /// Raises PatientChangeAvailableChanged with the new value even when the value did not
        /// change.
        /// </summary>
        public void SetPatientChangeAvailability(bool pbIsPatientChangeAvailable)
        {
            mbPatientChangeIsAvailable = pbIsPatientChangeAvailable;

            if (PatientChangeAvailableChanged != null)
            {
                PatientChangeAvailableChanged(mbPatientChangeIsAvailable);
            }
        }

        public bool IsPatientChangeAvailable()
        {
            return mbPatientChangeIsAvailable;
        }

        /// <summary>
        /// Repeats ChangePatient's selection steps but skips the availability check, the
        /// null-patient substitution, the audit entry and the background sync. Errors in the date
        /// steps are swallowed without logging.
        /// </summary>
        public void ChangePatientFromImportService(cPatientPresenter poPatient)
        {
            moCgmDataCache.InvalidateCache();

            LocalDate? loLatestEvent = null;

            if (!moExecutionContext.GetUserPreferences().AdministrationEnabled)
            {
                List<cPatientPresenter> userPatients = this.GetAllPatients();
                if (userPatients.Count > 0)
                {
                    poPatient = userPatients[0];
                }
            }

            this.moActivePatient = poPatient;

            try
            {
                if (poPatient.Patient.Id != this.NullPatient.Patient.Id)
                {
                    moCUrrentPatientChangedNotifier.SelectedPatient = poPatient.Patient;
                    loLatestEvent = moEventService.GetLatestEventsRangeDay(poPatient.Patient.Id, -1);
                }
                else
                {
                    loLatestEvent = new LocalDate(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                }

                if (loLatestEvent != null)
                {
                    moUIDateSelectionService.SetLatestEventDateForNewPatient(new DateTime(loLatestEvent.Value.Year, loLatestEvent.Value.Month, loLatestEvent.Value.Day, 23, 59, 59));
                }
                else
                {
                    moUIDateSelectionService.SetLatestEventDateForNewPatient(DateTime.Today.AddDays(1).AddSeconds(-1));
                }
            }
            catch (System.Exception)
            {
            }

            moUIFilterSelectorService.ApplyDefaultSettings();

            if (ActivePatientChanged != null)
            {
                ActivePatientChanged(moActivePatient);
            }
        }
    }

    public delegate void ActivePatientChangedDelegate(cPatientPresenter poChangedPatient);
    public delegate void PatientChangeAvailableChangedDelegate(bool pbCanChangeActivePatient);
    public delegate void PatientDataChangedDelegate();

    public interface iUIPatientService
    {
        cPatientPresenter NullPatient { get; }

        cPatientPresenter GetActivePatient();
        List<cPatientPresenter> GetAllPatients();
        void DeletePatient(cPatient poPatient);
        void AddPatient(cPatientPresenter poAddedPatient);
        void AddPatient(cPatient poAddedPatient);
        bool ChangePatient(cPatientPresenter poPatient);

        event PatientDataChangedDelegate PatientDataChanged;
        event ActivePatientChangedDelegate ActivePatientChanged;
        event PatientChangeAvailableChangedDelegate PatientChangeAvailableChanged;

        cPatientTherapy UpdatePatientTherapy(cPatientTherapy poPatientTherapy);
        void UpdatePatient(cPatient poPatient);
        void SelectPatientByID(Guid poPatientID);
        cPatientPresenter[] FindPatientsBy(string ptSearchTerm);
        cPatientPresenter GetPatientByID(Guid poPatientId);
        cPatientProfile UpdateProfile(cPatientProfile poProfile);
        List<cPatientPresenter> GetLastXSelectedPatients(uint piAmountOfPatients);
        List<cPatientPresenter> LoadAllPatientsFromStorage();
        void ReLoadCurrentPatientFromStorage();
        bool SelectPatientByOnlineID(Guid poOnlinePatientId);
        cBoluscalcSettings GetCurrentBolusCalcSettings(Guid poPatientId);
        void SetPatientChangeAvailability(bool pbIsPatientChangeAvailable);
        bool IsPatientChangeAvailable();
        void ChangePatientFromImportService(cPatientPresenter poPatient);
    }
}
