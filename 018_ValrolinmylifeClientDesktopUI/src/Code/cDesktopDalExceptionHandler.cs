/*
 * Creates the asynchronous event objects that the data layer reports through, and turns their
 * callbacks into user messages. Every reported exception is logged and shown through the message
 * service. An event reload notice is shown only when it concerns the currently selected patient.
 * The online and user settings events share a single handler instance.
 */
using Autofac.Core;
using System;
using System.Windows.Controls;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Logging;


using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Client.DesktopUI.Code {
    public class cDesktopDalExceptionHandler {
        private readonly iCurrentPatientChangeNotifier moCurrentPatientChangeNotifier;
        private readonly cEventAsyncEvents moEventAsyncEvents;
        private readonly iMessageService moMessagingService;
        private readonly cProfileAsyncEvents moProfileDalEvents;
        private readonly cAsyncExceptionHandler moAsyncExceptionHandler;

        public cDesktopDalExceptionHandler(iMessageService poMessagingService, iCurrentPatientChangeNotifier poCurrentPatientChangeNotifier) {
            moMessagingService = poMessagingService;
            moCurrentPatientChangeNotifier = poCurrentPatientChangeNotifier;
            moEventAsyncEvents = new cEventAsyncEvents();
            // Exceptions from events, profiles and the shared handler all go to the same logging
            // and display method.
            moEventAsyncEvents.ExceptionOccured += DalOnExceptionHandler;
            moEventAsyncEvents.ReloadRequired += DalOnEventsReloadRequired;
            moProfileDalEvents = new cProfileAsyncEvents();
            moProfileDalEvents.ExceptionOccured += DalOnExceptionHandler;
            moProfileDalEvents.ReloadRequired += DalOnProfileReloadRequired;
            // This instance is returned by both OnlineAsyncEvents and UserSettingsAsyncEvents, so
            // connection and settings errors share one path.
            moAsyncExceptionHandler = new cAsyncExceptionHandler();
            moAsyncExceptionHandler.ExceptionOccured += DalOnExceptionHandler;
        }

        public cEventAsyncEvents EventAsyncEvents {
            get {
                return moEventAsyncEvents;
            }
        }

        public cProfileAsyncEvents ProfileAsyncEvents {
            get {
                return moProfileDalEvents;
            }
        }

        /// <summary>
        /// Events being triggered happen in Data Getters (Connection Errors)
        /// </summary>
        public cAsyncExceptionHandler OnlineAsyncEvents {
            get {
                return moAsyncExceptionHandler;
            }
        }

        public cAsyncExceptionHandler UserSettingsAsyncEvents {
            get {
                return moAsyncExceptionHandler;
            }
        }

        private void DalOnEventsReloadRequired(Guid poPatientId, int piYear, int piMonth) {
            // Reloads for other patients are ignored, and the year and month only describe the
            // affected period without changing the message.
            if (moCurrentPatientChangeNotifier.SelectedPatient.Id != poPatientId) {
                return;
            }

            moMessagingService.DisplayMessage(MylifeTranslationDesigner.GetString("Information"), MylifeTranslationDesigner.GetString("ReloadForEventDataNeeded"), TypeOfMessage.Information, false);
        }

        private void DalOnExceptionHandler(Exception poException) {
            // The exception is logged before it is displayed, so it is recorded even if the
            // display fails.
            aLogger.LogException(this, poException);
            moMessagingService.DisplayException(poException, true);
        }

        private void DalOnProfileReloadRequired(Guid poPatientId) {
            if (moCurrentPatientChangeNotifier.SelectedPatient.Id != poPatientId) {
            }
        }
    }
}
