namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// A user's access to a patient; stored as short (T_USER_PATIENT_MAPPING.ACCESS) and sent
    /// with the sync session.
    /// </summary>
    public enum eUserAccess
    {
        eNone = 0,
        eRead = 1,
        eWrite = 2
    }

    /// <summary>
    /// T_USER_PATIENT_MAPPING.STATE.
    /// </summary>
    public enum eUserPatientMappingState
    {
        ACTIVE = 1
    }

    /// <summary>
    /// T_USER_CONFIRMATION action of a confirmation token.
    /// </summary>
    public enum eConfirmationAction
    {
        Activation = 1,
        PasswordReset = 2,
        EmailChange = 3
    }
}
