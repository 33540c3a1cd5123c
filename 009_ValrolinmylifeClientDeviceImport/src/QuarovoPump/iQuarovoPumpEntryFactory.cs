namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
   using NodaTime;

   using Valrolin.mylife.Client.DeviceImport.Models;
   using Valrolin.mylife.Client.Entities;
   using Valrolin.mylife.Core.Common;

   /// <summary>
   /// Represents a ypsopump entry factory contract.
   /// </summary>
   public interface iQuarovoPumpEntryFactory
   {
      /// <summary>
      /// Gets the entry.
      /// </summary>
      /// <param name="peQuarovoPumpVersion">The quarovo pump version the entry was imported from.</param>
      /// <param name="plEventDateTime">The event date time.</param>
      /// <param name="piEntryType">Type of the entry.</param>
      /// <param name="piEntryValue1">The entry value1.</param>
      /// <param name="piEntryValue2">The entry value2.</param>
      /// <param name="piEntryValue3">The entry value3.</param>
      /// <param name="piCounterOrSequenceNumber">The counter or sequence number.</param>
      /// <returns>New entry instance.</returns>
      cDeviceImportEntry GetEntry(
         eQuarovoPumpVersion peQuarovoPumpVersion,
         Instant plEventDateTime,
         int piEntryType,
         int piEntryValue1,
         int piEntryValue2,
         int piEntryValue3,
         uint piCounterOrSequenceNumber);

      /// <summary>
      /// Gets the basal program entry.
      /// </summary>
      /// <param name="pdtTime">The time.</param>
      /// <param name="piValue">The value.</param>
      /// <returns>cBasalProgramEntry.</returns>
      cBasalProgramEntry GetBasalProgramEntry(LocalTime pdtTime, int piValue);
   }
}
