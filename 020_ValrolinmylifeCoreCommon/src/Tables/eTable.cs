namespace Valrolin.mylife.Core.Common.Tables
{
    /// <summary>
    /// The tables whose column settings are stored; the name is stored as sColumnSetting.TableName.
    /// </summary>
    public enum eTable
    {
        ePatienTable
    }
}
