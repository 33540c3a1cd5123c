namespace Valrolin.mylife.Client.CommonUI.Messages
{
    /// <summary>
    /// Has no members, so only its type carries meaning when it is sent or received.
    /// </summary>
    public class cPatientSubViewMessage
    {
    }
}
