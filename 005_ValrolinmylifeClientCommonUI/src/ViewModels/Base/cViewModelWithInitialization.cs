using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Base
{
    /// <summary>
    /// This ViewModel is to be used, if the models properties are initialized later than the viewmodel. 
    /// If the viewmodel is created, this viewmodel will try to subscribe to the messenger messages, which can only be send later. 
    /// To solve that initalize the viewmodel in the constructor (setting models, etc) and afterwards call the register messages.
    /// This is now also implemented for this different cases, where the <see cref="cTranslatedViewModelWithInitialization"/> viewmodels are used for a <see cref="Design.Views.Pages.cPageContentUserControl"/>.
    /// Since the cTranslatedViewModelWithInitialization viewmodels are initialzed in the MainWindowViewmodel.InitializePages method.
    /// </summary>
    public abstract class cViewModelWithInitialization : ViewModelBase
    {
        /// <summary>
        /// A binding read of this property runs OnViewLoaded and returns null; the hook runs once
        /// per read, not once per view.
        /// </summary>
        public object ViewLoaded
        {
            get
            {
                OnViewLoaded();
                return null;
            }
        }

        protected virtual void OnViewLoaded()
        {
        }
    }
}
