namespace Valrolin.mylife.WebService.Data
{
    /// <summary>
    /// Stores the different states of datasharing.
    /// </summary>
    public enum eDatasharingStatus
    {
        LOCAL_PATIENT,
        NONE,
        REQUESTED,
        READ_WRITE
    }
}
