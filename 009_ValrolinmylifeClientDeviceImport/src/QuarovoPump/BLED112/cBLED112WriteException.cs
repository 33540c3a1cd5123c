/*
 * Reports a failed write and keeps both statuses of a cWriteCommandStatus. The command status goes
 * to the base exception and the data status to WriteStatus, and both appear in the log message.
 */
using System;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
  public class cBLED112WriteException : cBLED112CommandException
  {
    public cBLED112WriteException(eBLED112ErrorSubject peErrorSubject, cBLED112Wrapper.cWriteCommandStatus poStatus)
        : base(peErrorSubject, poStatus.CommandStatus, GetMessage(peErrorSubject), GetLogMessage(peErrorSubject, poStatus))
    {
      WriteStatus = poStatus.DataStatus;
    }

    public int WriteStatus { get; private set; }

    private static string GetLogMessage(eBLED112ErrorSubject peErrorSubject, cBLED112Wrapper.cWriteCommandStatus poStatus)
    {
      var lsNL = Environment.NewLine;
      return $"Could not write data to the Ypsopump: {peErrorSubject}{lsNL}Command status: {poStatus.CommandStatus}{lsNL}Data status: {poStatus.DataStatus}";
    }
  }
}
