namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// The client program; sent as int to the server at login and update checks (the Mac
    /// uploader sends 5).
    /// </summary>
    public enum ePlatform
    {
        Desktop = 1,
        ApplicationWindows21 = 2,
        DataUploaderWindows31 = 3,
        ePlatformAPP = 5
    }
}
