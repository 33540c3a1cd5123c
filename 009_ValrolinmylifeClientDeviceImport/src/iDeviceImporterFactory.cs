namespace Valrolin.mylife.Client.DeviceImport
{
   using System;
   using System.Threading.Tasks;

   using Valrolin.mylife.Client.DeviceImport.Models;
   using Valrolin.mylife.Client.Entities;
   using Valrolin.mylife.Client.Services;
   using Valrolin.mylife.Client.Services.EntityFactories;
   using Valrolin.mylife.Core.Common.Tools;

   /// <summary>
   ///    Provides device importers for a selected patient.
   /// </summary>
   public interface iDeviceImporterFactory
   {
      /// <summary>
      ///    Gets the device importer.
      /// </summary>
      Task<cDeviceImporter> GetDeviceImporter(
         Guid poSelectedPatientId,
         iDeviceService poDeviceService,
         cDateTimeService poDateTimeService,
         cGenericTypeCollection<cEventType> poEventTypes,
         cEventFactory poEventFactory,
         iFormatting poFormatting,
         Action<cDeviceImportUiActionEventArgs> poOnUserActionNeededEvent,
         Action<cDialogMessageEventArgs> poProcessMessageBoxRequest,
         IPatientService poPatientService,
         IAuditLogService poAuditLogService,
         string ptSourceFile = null);
   }
}
