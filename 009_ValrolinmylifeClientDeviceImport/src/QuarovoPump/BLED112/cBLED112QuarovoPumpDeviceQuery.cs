/*
 * Checks that a BLED112 dongle is attached, opens its port and starts pump discovery, returning
 * true while discovery runs. On success the port stays open until StopDeviceQuery stops discovery
 * and closes the port. If opening or starting discovery fails, discovery is stopped and the port
 * closed before false is returned.
 */
using System;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112
{
  public class cBLED112QuarovoPumpDeviceQuery : iQuarovoPumpDeviceQuery
  {
    public bool StartDeviceQuery()
    {
      return Read();
    }

    private bool Read()
    {
      try
      {
        if (!cBLED112Wrapper.IsBLED112Connected())
        {
          return false;
        }

        var liResult = cBLED112Wrapper.OpenPortAndPrepareDongleThreadSafe();

        if (liResult != (int)ePORTError.PORT_ERROR_OK)
        {
          return false;
        }
      }
      catch (Exception loEx)
      {
        aLogger.LogException(this, loEx);
      }

      try
      {
        // close the discovery, if it was open
        cBLED112Wrapper.StopDiscovery();

        // StartDiscovery throws while its event callback is still set, and the StopDiscovery call
        // above always clears it.
        var liDiscoveryResult = cBLED112Wrapper.StartDiscovery();

        if (liDiscoveryResult == (int)ePORTError.PORT_ERROR_OK)
        {
          return true;
        }
      }
      catch (Exception loEx)
      {
        aLogger.LogException(this, loEx);
      }

      try
      {
        // no device found, stop and close all
        cBLED112Wrapper.StopDiscovery();
      }
      finally
      {
        cBLED112Wrapper.ClosePortAndReleaseThreadSafe();
      }

      return false;
    }

    public void StopDeviceQuery()
    {
      try
      {
        cBLED112Wrapper.StopDiscovery();
      }
      finally
      {
        cBLED112Wrapper.ClosePortAndReleaseThreadSafe();
      }
    }
  }
}
