namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    /// <summary>
    /// Patient invitation states, from None through Accepted or Declined.
    /// </summary>
    public enum ePatientInvitationState
    {
        None,
        NotYetInvited,
        InProgress,
        Declined,
        Accepted
    }
}
