/*
 * Holds a download percentage for a progress window to bind to, and lets callers close that window
 * through the CloseProgress event. Update can be fed from a download progress callback on any
 * thread: it queues the assignment on the application dispatcher at background priority, so
 * Percentage and its PropertyChanged notification change on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cProgressIndicator : INotifyPropertyChanged, iProgressIndicator
    {
        public double Percentage
        {
            get { return mdPercentage; }
            set
            {
                // An unchanged value raises no notification.
                if (value == mdPercentage) return;
                mdPercentage = value;
                OnPropertyChanged("Percentage");
            }
        }

        public void Update(DownloadProgressChangedEventArgs poProgress)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() => { Percentage = poProgress.ProgressPercentage; }));
        }

        public delegate void CloseEvent();

        public event CloseEvent CloseProgress;

        public event PropertyChangedEventHandler PropertyChanged;
        private double mdPercentage;

        public void OnPropertyChanged(string ptProperty)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(ptProperty));
        }

        public void Close()
        {
            if (CloseProgress != null) CloseProgress();
        }
    }
}
