/*
 * Contract for pages: a name, an eHelpMark for the manual, and flags for display, a secondary date
 * range, the filter header and the patient control. Hooks are named for before display and before
 * close, and a filter service and a settable cancel flag are exposed. iSearchResultDisplay
 * separately lets a page start an asynchronous search for a term.
 */
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.AppLanguage.Language;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.CommonUI.Code;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Base
{
    public interface IPageViewModel
    {
        bool PageIsNotToBeDisplayed { get; }
        bool SecondaryDateRangeNeeded { get; }

        string PageName { get; }

        eHelpMark HelpMark { get; }
        bool IsCurrentPage { get; set; }

        void BeforePageIsClosed();
        void BeforePageIsDisplayed();

        iUIFilterSelectorService FilterSelectorService { get; }
        
        bool IsFilterHeaderSectionAvailable { get; }
        
        bool IsPatientControlAvailable { get; }
        bool IsCancelled { get; set; }
    }

    public interface iSearchResultDisplay
    {
        Task StartSearchForSearchTerm(string ptSearchTerm);
    }
}
