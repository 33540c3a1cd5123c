/*
 * Extends the event entity with a string Value, stored through the base class's SetProperty so
 * that edits can raise change notification.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    internal class cEditEventVM : cEvent
    {
        private string mtValue;

        public string Value
        {
            get => mtValue;
            set =>
                SetProperty(() => Value, ref mtValue, value);
        }
    }
}
