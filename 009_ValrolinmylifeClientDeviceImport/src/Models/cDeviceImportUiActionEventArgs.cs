namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System;
   using System.Collections.Generic;

   using NodaTime;

   using Valrolin.mylife.Client.Entities;

   /// <summary>
   ///    Represents an user activity event started by the device import process.
   /// </summary>
   public class cDeviceImportUiActionEventArgs
   {
      /// <summary>
      /// The kind tells the handler which of the other properties are meaningful for this request.
      /// </summary>
      public enum eActionKind
      {
         SelectOwnerWhenSelectionEmpty, // for Microtech DropDown
         SelectOwnerOrAssignNewOwner,
         AssignOwner,
         CorrectImportEventData,
         SelectOtherDeviceTypeForDataImport,
         SelectQuarovoPump // for other Valrolin Pumps than QuarovoPro
      }

      public cDeviceImportUiActionEventArgs()
      {
         // Requests default to synchronous handling unless the sender clears this flag.
         Synchron = true;
      }

      /// <summary>
      ///    Gets or sets a value indicating whether the activity should be synchron.
      /// </summary>
      /// <value><c>true</c> if synchron; otherwise, <c>false</c>.</value>
      public bool Synchron { get; set; }

      /// <summary>
      ///    Gets or sets a value indicating whether the user has canceled the action.
      /// </summary>
      /// <value><c>true</c> if user canceled action; otherwise, <c>false</c>.</value>
      public bool UserCanceledAction { get; set; }

      /// <summary>
      /// Gets or sets the device serial no.
      /// </summary>
      /// <value>
      /// The device serial no.
      /// </value>
      public string DeviceSerialNo { get; set; }

      /// <summary>
      /// Gets or sets the device mac address.
      /// </summary>
      /// <value>
      /// The device mac address.
      /// </value>
      public string DeviceMacAddress { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether [device already discovered].
      /// </summary>
      /// <value>
      /// <c>true</c> if [device already discovered]; otherwise, <c>false</c>.
      /// </value>
      public bool DeviceAlreadyDiscovered { get; set; }

      /// <summary>
      /// Gets or sets the type of the device.
      /// </summary>
      /// <value>
      /// The type of the device.
      /// </value>
      public cDeviceType DeviceType { get; set; }

      /// <summary>
      /// Gets or sets the kind of the action.
      /// </summary>
      /// <value>
      /// The kind of the action.
      /// </value>
      public eActionKind ActionKind { get; set; }

      public cDevice Device { get; set; }
      public cDeviceImportData DeviceImportData { get; set; }
      /// <summary>
      /// Nonzero when the device clock differs from the PC clock; a Duration may be negative.
      /// </summary>
      public Duration TimeDifferenceBetweenPcAndDevice { get; set; }
      public Guid DeviceOwnerId { get; set; }
      public Guid SelectedPatientId { get; set; }
      public cDeviceImportDorbetiaDevice SelectedOtherDeviceType { get; set; }
      public int SelectedPortNo { get; set; }
      public string OtherDeviceTypeImageDirectory { get; set; }
      /// <summary>
      /// Populated for SelectOtherDeviceTypeForDataImport, and the handler returns its choice in
      /// SelectedOtherDeviceType.
      /// </summary>
      public List<cDeviceImportDorbetiaDevice> OtherDeviceTypes { get; set; }

      /// <summary>
      /// Gets or sets the data. Contains the bloodsugar data after reading
      /// </summary>
      /// <value>
      /// The data.
      /// </value>
      public object Data { get; set; }
   }
}
