/*
 * Holds three flags for choosing which quartile lines to show, plus a command that forwards to a
 * callback set by the caller. The backing fields are static, so every instance shares the same
 * three flags. Setting a flag on one instance changes what all instances and the static
 * Is...Active properties report. PropertyChanged is raised only on the instance whose setter ran.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cQuartileTypeSelector : INotifyPropertyChanged
    {
        public cQuartileTypeSelector()
        {
            Quartile025 = false;
            Quartile05 = false;
            Quartile075 = false;

            // CallBack invokes QuartileTypeChosenEvent without a null check, so that action must
            // be assigned before the command runs.
            QuartileChangedCommand = new RelayCommand(() => CallBack());
        }

        public RelayCommand QuartileChangedCommand { get; set; }
        

        public bool Quartile025
        {
            get { return mbQuartile025; }
            set { mbQuartile025 = value; OnPropertyChanged("Quartile025"); }
        }
        public bool Quartile05
        {
            get { return mbQuartile05; }
            set { mbQuartile05 = value; OnPropertyChanged("Quartile05"); }
        }
        public bool Quartile075
        {
            get { return mbQuartile075; }
            set { mbQuartile075 = value; OnPropertyChanged("Quartile075"); }
        }

        public Action QuartileTypeChosenEvent { get; set; }

        /// <summary>
        /// These static properties read the shared fields, so code without an instance can ask
        /// which quartiles are selected.
        /// </summary>
        public static bool IsQuartile025Active
        {
            get { return mbQuartile025; }
        }
        public static bool IsQuartile05Active
        {
            get { return mbQuartile05; }
        }
        public static bool IsQuartile075Active
        {
            get { return mbQuartile075; }
        }

        private void CallBack()
        {
            this.QuartileTypeChosenEvent();
        }

        /// <summary>
        /// Resets the shared flags for every instance, but raises notifications only on this one.
        /// </summary>
        public void Clear()
        {
            Quartile025 = false;
            Quartile05 = false;
            Quartile075 = false;
        }

        private static bool mbQuartile025 = false;
        private static bool mbQuartile05 = false;
        private static bool mbQuartile075 = false;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string ptProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(ptProperty));
            }
        }
    }
}
