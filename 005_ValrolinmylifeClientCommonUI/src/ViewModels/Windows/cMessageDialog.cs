/*
 * Holds the content of a general message box: title, message text, whether a cancel button is
 * shown, optional icon and the two button labels. Everything is fixed by the constructor; the
 * label and icon properties do not raise change notifications, so later assignments are not
 * reflected in an already bound view.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using System;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cMessageDialog : ViewModelBase
    {
        #region Constructor
        public cMessageDialog(string ptHeader, 
                              string ptContent, 
                              bool pbCancelIsVisible,
                              TypeOfMessage peTypeOfMessage,
                              string ptPositivBtnLbl,
                              string ptNegativBtnLbl)
        {
            this.CancelIsVisible = pbCancelIsVisible;
            this.WindowTitle     = ptHeader;
            this.Message         = ptContent;
            // Only null falls back to the translated "OK" and "Cancel"; an empty string is kept as
            // given.
            PositivBtnLbl = ptPositivBtnLbl != null ? ptPositivBtnLbl : MylifeTranslationDesigner.GetString("OK");
            NegativBtnLbl = ptNegativBtnLbl != null ? ptNegativBtnLbl : MylifeTranslationDesigner.GetString("Cancel");

            

            // Every type except Question shows the error icon; yes/no questions show no
            // image.
            if (peTypeOfMessage != TypeOfMessage.Question)
            {
                // The icon is loaded through a WPF pack URI from the resources assembly's Icons
                // folder.
                ImageUri = new Uri("pack://application:,,,/Valrolin.myLife.CommonUIResources;component/Icons/ValidationError.png");
            }
        }

        private string mtWindowTitle;
        private bool mbCancelIsVisible;

        private string mtMessage;
        private Uri moImageUri;
        private string moPositivBtnLbl;
        private string moNegativBtnLbl;
        #endregion

        #region Public Properties
        public bool CancelIsVisible
        {
            get { return mbCancelIsVisible; }
            set { Set(() => CancelIsVisible, ref mbCancelIsVisible, value); }
        }

        public string WindowTitle
        {
            get { return mtWindowTitle; }
            set { Set(() => WindowTitle, ref mtWindowTitle, value); }
        }

        public string Message
        {
            get { return mtMessage; }
            set { Set(() => Message, ref mtMessage, value); }
        }

        public Uri ImageUri
        {
            get { return moImageUri; }
            // Unlike the properties above, this setter stores the value without raising
            // PropertyChanged.
            set { moImageUri = value; }
        }

        /// <summary>
        /// Plain properties: changing a label after the view has bound to it does not update the
        /// button.
        /// </summary>
        public string PositivBtnLbl
        {
            get { return moPositivBtnLbl; }
            set { moPositivBtnLbl = value; }
        }

        public string NegativBtnLbl
        {
            get { return moNegativBtnLbl; }
            set { moNegativBtnLbl = value; }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SendCommand { get; private set; }

        #endregion
    }
}
