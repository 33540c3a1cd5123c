namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
    /// <summary>
    /// Result of the BLED112 port calls (open port, start discovery): 0 is OK, errors are negative.
    /// </summary>
    public enum ePORTError
    {
        PORT_ERROR_OK = 0
    }
}
