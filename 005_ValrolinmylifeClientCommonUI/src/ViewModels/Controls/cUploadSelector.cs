using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{

   /// <summary>
   /// Groups pump data uploads by device and steps through one device's uploads. Index 0 of each
   /// device list is treated as the newest upload, so "next" moves toward index 0 and "previous"
   /// toward the end.
   /// </summary>
   public class cUploadSelector : ViewModelBase
   {
       #region fields

       /// <summary>model for empty UploadItem in listbox</summary>
       private readonly cEmptyPumpUploadItem moEmptyUploadItem;

       /// <summary>marks if the ClearSelection Button is visible</summary>
       private bool mbClearSelectionCommandVisible;

       /// <summary>marks if the model of the empty Option in the listbox has been selected</summary>
       private bool mbIsEmptyItemSelected;

       /// <summary>marks if the Selection Popup of the UploadSelector is visible</summary>
       private bool mbUploadSelectionPopupVisible;


       /// <summary>model of the Upload selected in the UploadList</summary>
       private cPumpDataUploadPresenter moSelectedUpload;

       /// <summary>holds the currently selected item of the listbox</summary>
       private object moSelectedDeviceUploadInListbox;


       /// <summary>
       /// Liste der Uploads, die dem aktuell gewählten Gerät zugeordnet sind
       /// </summary>       
       private Dictionary<string, List<cPumpDataUploadPresenter>> mcolDeviceToUploadsList;

       /// <summary>
       /// indicates if the empty item is shown in the listbox of selectable items
       /// </summary>
       private readonly bool mbHasEmptyItem;

       /// <summary>
       /// available Pumps are saved to enable loading from other places in software
       /// </summary>
       private cModelSorter<string> mcolAvailablePumps;


       /// <summary>
       /// holds the currently selected Device
       /// </summary>
       private cPositionModel<string> moSelectedDevice;

       public Dictionary<string, cPumpDataUploadPresenter> mcolComparableUploads;

       #endregion

       #region constructors

       /// <summary>
       /// When pbHasEmptyItem is false, ClearSelectionCommandVisible always stays false, because
       /// IsEmptyItemSelected only shows the button when an empty item exists.
       /// </summary>
       public cUploadSelector(bool pbHasEmptyItem)
       {
           mbHasEmptyItem = pbHasEmptyItem;

           mcolDeviceToUploadsList = new Dictionary<string, List<cPumpDataUploadPresenter>>();

           SelectNextUploadCommand = new RelayCommand(SelectNextAction);

           SelectPreviousUploadCommand = new RelayCommand(SelectPreviousAction);

           ClearSelectionCommand = new RelayCommand(ClearSelectionAction);
       }
        #endregion
        #region events

        /// <summary>
        /// event is raised when selected item is changed
        /// </summary>
        public event EventHandler SelectionChangedEvent;
        #endregion

        #region commands

        /// <summary>
        /// Command to clear the current selection
        /// </summary>
        public RelayCommand ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Command to select the next Upload in list
        /// </summary>
        public RelayCommand SelectNextUploadCommand { get; private set; }

        /// <summary>
        /// Command to select the previous Upload in list
        /// </summary>
        public RelayCommand SelectPreviousUploadCommand { get; private set; }
        #endregion


        #region properties

        /// <summary>
        /// property that indicates if the clear selection button shall be shown
        /// </summary>
        public bool ClearSelectionCommandVisible
        {
            get { return mbClearSelectionCommandVisible; }
            set
            {
                // The last argument makes MVVM Light also broadcast the change through the
                // Messenger, in addition to raising PropertyChanged.
                Set(() => ClearSelectionCommandVisible, ref mbClearSelectionCommandVisible, value, true);
            }
        }

        /// <summary>
        /// Property that indicates if the upload listbox has selected the empty entry
        /// </summary>
        public bool IsEmptyItemSelected
        {
            get { return mbIsEmptyItemSelected; }
            set
            {
                // Set returns false when the value is unchanged, so the button visibility is only
                // recomputed on a real change.
                if (Set(() => IsEmptyItemSelected, ref mbIsEmptyItemSelected, value))
                {
                    ClearSelectionCommandVisible = mbHasEmptyItem && !mbIsEmptyItemSelected;
                }
            }
        }

        /// <summary>
        /// returns all devices in connection with pump data uploads
        /// </summary>
        public cModelSorter<string> AvailableDevices
        {
            get
            {
                return mcolAvailablePumps;
            }
        }

        /// <summary>
        /// Upload currently selected in the list of all uploads of currently choosen device
        /// </summary>
        public cPumpDataUploadPresenter SelectedUpload
        {
            get { return moSelectedUpload; }
            set
            {
                if (Set(() => SelectedUpload, ref moSelectedUpload, value))
                {
                    OnSelectionChanged();
                }

                
            }
        }

        /// <summary>
        /// property thats sets the visibility of the upload selection popup
        /// </summary>
        public bool UploadSelectionPopupVisible
        {
            get { return mbUploadSelectionPopupVisible; }
            set { Set(() => UploadSelectionPopupVisible, ref mbUploadSelectionPopupVisible, value); }
        }

        /// <summary>
        /// returns the currently selected Device
        /// </summary>
        public cPositionModel<string> SelectedDevice
        {
            get
            {
                // Before UseUploads has selected a device, a placeholder position model is
                // returned so bindings never see null. The placeholder's Model is null, so it must
                // not be used as a key into the upload dictionary.
                if (moSelectedDevice == null)
                {
                    return new cPositionModel<string>(null, "Gerät1");
                }

                return moSelectedDevice;
            }
            set
            {
                // The field is assigned before the lookup. If value.Model has no entry, the
                // indexer throws KeyNotFoundException after the device has already changed, and a
                // null value throws as well.
                moSelectedDevice = value;

                //first upload in list is the one with the latest upload
                SelectedUpload = mcolDeviceToUploadsList[value.Model].First();
                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the device-to-uploads map from the given history. Devices keep first-seen
        /// order, and each device's uploads keep the array order. On null, the map is cleared and
        /// AvailableDevices becomes null without raising a change notification.
        /// </summary>
        public void UseUploads(cPumpDataUploadPresenter[] paUploadHistory)
        {
            mcolDeviceToUploadsList.Clear();

            mcolAvailablePumps = null;

            //erstelle dictionary devices to alle gefilterten uploads
            List<string> colDevicesConnectedWithUploads = new List<string>();

            if (paUploadHistory is null)
            {
                moSelectedDevice = null;
                RaisePropertyChanged(nameof(SelectedDevice));
                SelectedUpload = null;
                return;
            }

            foreach (var vcPumpDataUpload in paUploadHistory)
            {
                //falls device(persLink) noch nicht bekannt, in dict hinzufügen

                if (!mcolDeviceToUploadsList.ContainsKey(vcPumpDataUpload.NameAndSerialNumber))
                {
                    colDevicesConnectedWithUploads.Add(vcPumpDataUpload.NameAndSerialNumber);
                    mcolDeviceToUploadsList.Add(vcPumpDataUpload.NameAndSerialNumber, new List<cPumpDataUploadPresenter> { vcPumpDataUpload });
                }
                else
                {
                    //device(persLink) ist schon bekannt, also hinten dran 
                    var colUploadList = mcolDeviceToUploadsList[vcPumpDataUpload.NameAndSerialNumber];
                    colUploadList.Add(vcPumpDataUpload);
                    // The list is a reference already held in the dictionary, so this reassignment
                    // leaves the contents unchanged.
                    mcolDeviceToUploadsList[vcPumpDataUpload.NameAndSerialNumber] = colUploadList;
                }
            }

            // cNoSortingComparer is passed so the device list keeps insertion order. The first
            // device chosen below then matches the first device in the history.
            mcolAvailablePumps = new cModelSorter<string>(colDevicesConnectedWithUploads, new cNoSortingComparer());

            RaisePropertyChanged(nameof(AvailableDevices));

            
            /*
             * jetzt das erste Gerät auswählen
             */
            if (mcolDeviceToUploadsList.Count > 0)
            {
                // The field is set directly, bypassing the SelectedDevice setter, and the first
                // upload is picked separately. Both refer to the first device, because the sorter
                // keeps insertion order and the dictionary has had no removals since Clear.
                moSelectedDevice = mcolAvailablePumps.First();
                RaisePropertyChanged(nameof(SelectedDevice));
                SelectedUpload = mcolDeviceToUploadsList.First().Value.First();
            }
            else
            {
                moSelectedDevice = null;
                RaisePropertyChanged(nameof(SelectedDevice));
                SelectedUpload = null;
            }
        }

        #region event handlers

        private void ClearSelectionAction()
        {
            
        }

        /// <summary>
        /// Event for raising the Onselectionchanged-event
        /// </summary>
        private void OnSelectionChanged()
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            var oHandler = SelectionChangedEvent;
            oHandler?.Invoke(this, EventArgs.Empty);
        }

        private void SelectNextAction()
        {
            if (moSelectedDevice == null)
            {
                return;
            }

            //0 is the newest upload 

            var liIndex = mcolDeviceToUploadsList[moSelectedDevice.Model].IndexOf(SelectedUpload);
            if (liIndex <= 0)
            {
                return;
            }

            SelectedUpload = mcolDeviceToUploadsList[moSelectedDevice.Model][--liIndex];
            
        }

        private void SelectPreviousAction()
        {
            if (moSelectedDevice == null)
            {
                return;
            }

            var iUploadIndex = mcolDeviceToUploadsList[moSelectedDevice.Model].ToList().IndexOf(SelectedUpload);
            // Stops at the last index. For example, with 5 uploads the largest index that may
            // still advance is 3, giving index 4. An index of -1 passes this check and moves to
            // index 0.
            if (iUploadIndex > mcolDeviceToUploadsList[moSelectedDevice.Model].Count - 2)
            {
                return;
            }

            SelectedUpload = mcolDeviceToUploadsList[moSelectedDevice.Model][++iUploadIndex];
        }


        /// <summary>
        /// method that sets the value of the selected item in the UploadList
        /// </summary>
        private void UpdateSelectedObject()
        {
            // The listbox item is either the shared empty placeholder, which maps to no upload, or
            // a cPumpDataUploadPresenter. Any other type throws InvalidCastException.
            SelectedUpload = ReferenceEquals(moSelectedDeviceUploadInListbox, moEmptyUploadItem) ? null : (cPumpDataUploadPresenter)moSelectedDeviceUploadInListbox;
            IsEmptyItemSelected = SelectedUpload == null;
        }


        #endregion

    }

}
