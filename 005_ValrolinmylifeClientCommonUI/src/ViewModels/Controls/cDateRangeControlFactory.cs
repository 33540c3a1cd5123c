/*
 * Creates a new cDateRangeControl on each call, passing the language service, execution context
 * and formatter straight through to its constructor.
 */
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDateRangeControlFactory
    {
        public cDateRangeControl GetDateRangeControl(cLanguageService poLanguage, IExecutionContext poExecutionContext, iFormatting poFormatting)
        {
            return new cDateRangeControl(poLanguage, poExecutionContext, poFormatting);
        }
    }
}
