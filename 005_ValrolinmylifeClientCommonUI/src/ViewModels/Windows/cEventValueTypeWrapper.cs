/*
 * Wraps one eEventValueType in a settable object, so that a value type can be listed and selected
 * as an item.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{

    public class cEventValueTypeWrapper
    {

        public cEventValueTypeWrapper(eEventValueType poEventValueType)
        {
            EventValueType = poEventValueType;
        }

        public eEventValueType EventValueType { get; set; }
    }
}
