/*
 * Navigation request: go to the previous view, or to a view model type with a sub view and an
 * untyped payload.
 */
namespace Valrolin.mylife.Client.CommonUI.Messages
{
    public class cNavigateToViewModelMessage
    {
        public bool GoToPrevious { get; set; }

        public System.Type GoToViewModel { get; set; }

        public SubViews SubView { get; set; }

        public object Payload { get; set; }
    }
}
