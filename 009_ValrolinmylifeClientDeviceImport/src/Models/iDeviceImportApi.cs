namespace Valrolin.mylife.Client.DeviceImport.Models
{
   using System;
   using System.Collections.Generic;
   using System.Threading.Tasks;

   using Valrolin.mylife.WebService.Data.Models;

   /// <summary>
   /// Contains the API for device import operations towards the viewmodel.
   /// </summary>
   public interface iDeviceImportAPI
   {
      /// <summary>
      /// Will be raised when the import process needs user interaction.
      /// </summary>
      event EventHandler<cDeviceImportUiActionEventArgs> UserActionNeededEvent;

      /// <summary>
      /// Will be raised for user activities that will occure outside the device import window.
      /// </summary>
      event EventHandler<cDialogMessageEventArgs> ProcessMessageBoxRequestEvent;

      /// <summary>
      /// Will be raised when a driver host window is needed.
      /// </summary>
      event EventHandler<cDorbetiaDriverHostWindowEventArgs> DeviceImportDorbetiaDriverHostWindowEvent;

      /// <summary>
      /// Executes the import procedure.
      /// </summary>
      /// <param name="poSelectedPatientId">The patient Guid to import data to.</param>
      /// <param name="peImportKind">Kind of the import.</param>
      /// <param name="poPatients">The patients data from the cloud</param>
      Task ExecuteImportProcedure(Guid poSelectedPatientId, eImportKind peImportKind, List<cMylifePatient> poPatients = null);

      /// <summary>
      ///    Stops the import procedure.
      /// </summary>
      void StopImportProcedure();

      /// <summary>
      /// Gets a value indicating whether [last import successfull].
      /// </summary>
      /// <returns>
      ///   <c>true</c> if [last import successfull]; otherwise, <c>false</c>.
      /// </returns>
      bool GetIsLastImportSuccessfull();
   }
}
