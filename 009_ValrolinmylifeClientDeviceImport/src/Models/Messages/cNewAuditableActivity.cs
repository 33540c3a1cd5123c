/*
 * Holds one activity in a public, settable field and nothing else.
 */
namespace Valrolin.mylife.Client.DeviceImport.Models.Messages
{
   using GalaSoft.MvvmLight.Messaging;

   using Valrolin.mylife.Client.Entities;

   public class cNewAuditableActivity
   {
      public cActivity Activity;
   }
}
