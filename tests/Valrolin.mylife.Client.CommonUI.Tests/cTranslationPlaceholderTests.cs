/*
 * One test checks that the English question shown when an import must ask for a device's owner has
 * the patient's name and the serial number filled into its placeholders. It builds a formatting
 * service from default preferences with a day-first dotted date format and mocks the patient
 * lookup, the message service and the import API. A cBGMDeviceImportUIActionHandler is created
 * over them, the owner-selection event is raised on the API mock, and the text the handler passes
 * to the message service is verified.
 */
using System;
using System.IO;
using Moq;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Core.AppLanguage;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// The English texts the program formats values into, as the program builds the message.
    /// </summary>
    public class cTranslationPlaceholderTests
    {
        [Fact]
        public void DeviceOwnerQuestionNamesThePatientAndTheSerial()
        {
            // Points the language service at the folder beside the test binaries, from which the
            // English texts are taken.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            var loOwner = new cPatient { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster" };
            cUserPreferences loPreferences = cManufacturerDefaults.GetDefaultPreferences();
            loPreferences.DateFormat = cDateFormatDDMMYYDot.FormatName;
            var loFormatting = new cDefaultFormattingService(new cTestExecutionContext(loPreferences));
            var loPatients = new Mock<iUIPatientService>();
            // The owner's name can reach the message only through this lookup by DeviceOwnerId.
            loPatients.Setup(loP => loP.GetPatientByID(loOwner.Id)).Returns(new cPatientPresenter(loOwner, loFormatting, null));
            var loMessages = new Mock<iMessageService>();
            var loImportApi = new Mock<iDeviceImportAPI>();

            using (new cBGMDeviceImportUIActionHandler(null, loImportApi.Object, loPatients.Object, loMessages.Object, null, null, loFormatting, null))
            {
                // Raised inside the using block, while the handler that subscribed to the API is
                // still alive.
                loImportApi.Raise(loA => loA.UserActionNeededEvent += null, loImportApi.Object, new cDeviceImportUiActionEventArgs
                {
                    ActionKind = cDeviceImportUiActionEventArgs.eActionKind.SelectOwnerWhenSelectionEmpty, DeviceOwnerId = loOwner.Id, DeviceSerialNo = "SN-4711"
                });
            }

            // Both values must appear in the text, and the call must be a Question with its last
            // flag true; any other arguments fail the verification.
            loMessages.Verify(loM => loM.DisplayMessage(It.IsAny<string>(), It.Is<string>(ltText => ltText.Contains("Anna Muster") && ltText.Contains("SN-4711")), TypeOfMessage.Question, true));
        }
    }
}
