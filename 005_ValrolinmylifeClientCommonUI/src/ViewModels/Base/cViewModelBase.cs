/*
 * Base view model on MvvmLight's ViewModelBase that keeps the language service passed in. The
 * parameterless constructor exists only for XAML references and always throws.
 */
using System;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Base
{
    public class cViewModelBase : ViewModelBase
    {
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once VariableHidesOuterVariable
        protected cLanguageService gk;
        protected cLanguageService LanguageService => gk;

        [Obsolete("This constructor is only added, that the viewmodel can be referenced from a usercontrol in xaml. Do NOT use it in code, it will raise an Exception!", false)]
        protected cViewModelBase()
        {
           // Any code path that reaches this constructor at runtime fails here.
           throw new Exception("cViewModelBase constructor called.");
        }

        protected cViewModelBase(cLanguageService poLanguageService)
        {
            gk = poLanguageService;
        }

        /// <summary>
        /// Each read of this property runs OnViewLoaded and returns null, so a binding that reads
        /// it triggers the hook.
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
