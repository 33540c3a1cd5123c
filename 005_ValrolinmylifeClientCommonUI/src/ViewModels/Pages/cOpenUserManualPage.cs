/*
 * A page model whose display step opens the user manual. The manual's language comes from the
 * stored manual-language preference when the installation country is Deutschland, and from the
 * current UI language in every other case.
 */
using System;
using System.Text;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cOpenUserManualPage : cPageViewModelBase
    {
        private readonly iXamlClient moXamlClient;
        private readonly IExecutionContext moExecutionContext;

        public cOpenUserManualPage(iXamlClient poXamlClient,
                                    IExecutionContext poExecutionContext,
                                    cLanguageService poLanguage,
                                    iFormatting poFormatting,
                                    iUIPatientService poUIPatientService,
                                    iUIFilterSelectorService poFilterSelectorService)
            : base(poLanguage, poFormatting, poUIPatientService, poFilterSelectorService)
        {
            moXamlClient = poXamlClient;
            moExecutionContext = poExecutionContext;
        }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("UserManual");
        }

        public override eHelpMark HelpMark { get { return eHelpMark.None; } }

        public override bool PageIsNotToBeDisplayed => true;

        protected override bool GetFilterHeaderSectionAvailable()
        {
            return false;
        }

        /// <summary>
        /// The base call runs first, then exactly one OpenUserManual call is made with the chosen
        /// language.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            
            // open special manual for Germany
            if (moExecutionContext.GetUserPreferences().InstallationCountryName.Equals("Deutschland"))
            {
                // Reached only when the stored country name equals "Deutschland" exactly, since
                // the comparison is case-sensitive.
                moXamlClient.OpenUserManual(moExecutionContext.GetUserPreferences().ManualLanguage);
            }
            else
            {
                // Every other country, including a Deutschland spelled another way, gets the
                // manual in the current UI language.
                moXamlClient.OpenUserManual(moExecutionContext.LanguageService.CurrentLanguage);
            }
            
        }
        
    }
}
