using Valrolin.mylife.Core.AppLanguage;
using System;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Base
{
    /// <summary>
    ///  This is the base for the Viewmodels which are used for the <see cref="Design.Views.Pages.cPageContentUserControl"/> and need to be translated. 
    ///  This viewmodel ensures that if the language is changed, the viewmodel will be updated.
    /// </summary>
    public abstract class cTranslatedViewModelWithInitialization : cViewModelWithInitialization
    {
        /// <summary>
        /// Derived classes may use this field to look up translated text in OnLanguageChanged.
        /// </summary>
        protected cLanguageService moLanguageService;

        /// <summary>
        /// The handler is attached and never removed, so the language service keeps every instance
        /// alive and keeps notifying it.
        /// </summary>
        protected cTranslatedViewModelWithInitialization(cLanguageService poLanguageService) : base()
        {
            moLanguageService = poLanguageService;
            moLanguageService.LanguageChangedEvent += OnLanguageChanged;          
        }

        /// <summary>
        /// Called on every language change; implementations refresh all translated text they show.
        /// </summary>
        protected abstract void OnLanguageChanged(Object sender, EventArgs e);
    }
}
