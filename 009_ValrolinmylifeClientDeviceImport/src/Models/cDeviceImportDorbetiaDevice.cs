/*
 * Describes one supported measuring device as a plain record of public, mutable fields: its kind,
 * how it connects, its measuring range and features, and the driver executable and port
 * preselection to use. String fields start empty rather than null.
 */
namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System;

   public class cDeviceImportDorbetiaDevice
   {
      /// <summary>
      /// Values are explicit: 0 to 6 run in sequence and Other is 99, so any stored or cast number
      /// must match these exactly.
      /// </summary>
      public enum eSDConnectionType
      {
         ComPort = 0,
         USB = 1,
         FileImport = 2,

         Bluetooth = 3, // Bluetooth
         Infrared = 4, // Infrared
         USB2Serial = 5, // USB2Serial
         NFC = 6, // NFC
         Other = 99
      }

      public enum eSDMeterType
      {
         BloodGlucoseMeter = 0,
         BloodPressureMeter = 1,
         InsulinPump = 2,
         Software = 3,
         BloodGlucosePlusBloodPressureMeter = 4,
         Pedometer = 5,
         WeightScale = 6,
      }

      public int GUID;

      public int MeterIndex;
      public String Manufacturer = "";
      public String MeterName = "";
      /// <summary>
      /// Rebuilt on every read, so Manufacturer "Acme" and MeterName "X1" give "Acme X1".
      /// </summary>
      public String DisplayName => Manufacturer + " " + MeterName;

      public eSDMeterType MeterType;
      public eSDConnectionType ConnectionType;
      public Boolean USB2SerialAdapterAllowed;
      public Boolean HasDiary;
      public Boolean PlasmaCalibration;
      public int SizeOfMemory;
      public int LowValue;
      public int HighValue;
      public float BloodSampleSize;
      public int TimeForMeasuring;
      public Boolean WithoutStripCoding;
      public Boolean Talking;
      public Boolean HasMoreSettings;

      public String DriverExeName = "";
      public String DriverExeVersion = "";
      public String ComPortPreselectionName = "";

      public String MeterDisplayCom = "";
   }
}
