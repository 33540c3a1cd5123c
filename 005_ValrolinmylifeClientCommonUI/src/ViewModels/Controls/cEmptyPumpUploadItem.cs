using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cEmptyPumpUploadItem : ViewModelBase
    {
       #region fields

        /// <summary>
        /// model for date and time caption
        /// </summary>
        private string mtDataAndTimeCaption;
       #endregion

       #region constructors

       #endregion

       #region commands

       #endregion

       #region properties

       /// <summary>
       /// model date/time caption in the UploadListbox
       /// </summary>
       public string DataAndTimeCaption
       {
           get { return mtDataAndTimeCaption; }
           set
           {
               Set(() => DataAndTimeCaption, ref mtDataAndTimeCaption, value);
           }
       }
       #endregion

       #region event handlers

       #endregion

    }
}
