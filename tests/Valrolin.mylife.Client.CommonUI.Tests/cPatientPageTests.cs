/*
 * Three tests drive the patient page's view models over the shared container and store of
 * cCommonUITests, each starting from a patient that AddPatientWithEvents stores. The first edits a
 * patient through cEditPatientControl. Its save callback captures the saved patient, which is
 * passed on to cEditPatientTherapyControl. The profile cache is then dropped and the store is read
 * back through a new container, so both saves must have reached the store. The second checks that
 * a therapy save keeps a patient's device of type 2. The third turns administration on, opens the
 * page and checks that invite on the list calls the online service once for that patient.
 */
using System;
using System.Linq;
using Autofac;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// The patient page's edit, therapy and list views, over the container and store of cCommonUITests.
    /// </summary>
    public partial class cCommonUITests
    {
        [Fact]
        public void StoredPatientAndHisTherapyEditedAndSavedAreReadBackFromAFreshContainer()
        {
            cPatient loPatient = AddPatientWithEvents();
            // Opening a stored patient on the page makes him the active one (cPatientPage.SetView); the edit views are
            // built as cPatientSettingsPatientSelected builds them, whose overview holds a WPF converter.
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            // Filled only by the save callback given to cEditPatientControl; the therapy view
            // below is built from it, so a save that never calls back hands that view a null
            // patient.
            cPatient loSaved = null;
            var loEdit = new cEditPatientControl(moMessages.Object, moContainer.Resolve<cLanguageService>(), moContainer.Resolve<IExecutionContext>(), moContainer.Resolve<cDateTimeService>(),
                loPatient, moContainer.Resolve<IAuditLogService>(), null, moContainer.Resolve<iUIPatientService>(), moContainer.Resolve<iFormatting>(), (peView, poSaved) => loSaved = poSaved, null);
            loEdit.LastName = "Berger";
            loEdit.DateOfBirth = new DateTime(1981, 6, 18);
            // ElementAt picks by position in GenderValues, so reordering that collection changes
            // which gender is saved.
            loEdit.SelectedGender = loEdit.GenderValues.ElementAt(1);
            loEdit.SaveCommand.Execute(null);
            // The saved patient is handed on to the therapy view, as cPatientSettingsPatientSelected does.
            var loDevices = moContainer.Resolve<iDeviceService>();
            var loTherapy = new cEditPatientTherapyControl(moContainer.Resolve<cLanguageService>(), loSaved, moContainer.Resolve<cDateTimeService>(), loDevices.GetDeviceTypes(),
                moContainer.Resolve<IAuditLogService>(), moMessages.Object, moContainer.Resolve<iUIPatientService>(), loDevices, moContainer.Resolve<iFormatting>(), null, null, null);
            // Chosen by position: the read-back assert expects position 2 of TypesOfDiabetesValues
            // to be Diabetes1 and position 1 of TypesOfTherapyValues to be CSII, so reordering
            // either collection breaks the test.
            loTherapy.SelectedDiabetesType = loTherapy.TypesOfDiabetesValues.ElementAt(2);
            loTherapy.SelectedDiabetesTherapyType = loTherapy.TypesOfTherapyValues.ElementAt(1);
            loTherapy.DiagnosisDate = new DateTime(2020, 3, 5);
            loTherapy.SaveCommand.Execute(null);

            // The cached profile instance is disposed before the fresh container is built, so the
            // read-back is not served by the instance the saves went through.
            cCacheProfile.DisposeInstance();
            using (IContainer loFresh = NewContainer())
            {
                // Assert.Single also proves that the edit updated the stored patient instead of
                // adding a second one.
                cPatient loRead = Assert.Single(loFresh.Resolve<IPatientService>().GetPatients());
                // The DateTime set on the view must come back as a NodaTime LocalDate; comparing
                // tuples lets one assert cover both fields.
                Assert.Equal(("Berger", new LocalDate(1981, 6, 18)), (loRead.LastName, loRead.DateOfBirth.Value));
                Assert.Equal((eDiabetesType.Diabetes1, eDiabetesTherapyType.CSII, new LocalDate(2020, 3, 5)),
                    (loRead.PatientTherapy.DiabetesType, loRead.PatientTherapy.DiabetesTherapyType, loRead.PatientTherapy.DiagnosisDate.Value));
            }
        }

        [Fact]
        public void SavingTheTherapyKeepsTheDeviceItsListDoesNotShow()
        {
            cPatient loPatient = AddPatientWithEvents();
            var loDevices = moContainer.Resolve<iDeviceService>();
            // Devices of type 2 are left out of the therapy view's device list.
            cDevice loUnlisted = loDevices.AddDevice(new cDevice { DeviceId = Guid.NewGuid(), DeviceTypeId = 2, SerialNumber = "1234" }, loPatient.Id);
            // The patient is given his device list from the store, so the therapy view is built
            // with the device it does not list.
            loPatient.Devices = loDevices.GetPatientDevices(loPatient.Id).ToList();
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            var loTherapy = new cEditPatientTherapyControl(moContainer.Resolve<cLanguageService>(), loPatient, moContainer.Resolve<cDateTimeService>(), loDevices.GetDeviceTypes(),
                moContainer.Resolve<IAuditLogService>(), moMessages.Object, moContainer.Resolve<iUIPatientService>(), loDevices, moContainer.Resolve<iFormatting>(), null, null, null);

            // Only the diagnosis date changes; the save must still leave the unlisted device in
            // place.
            loTherapy.DiagnosisDate = new DateTime(2020, 3, 5);
            loTherapy.SaveCommand.Execute(null);

            // Exactly one device must remain and it must be the unlisted one, so the save neither
            // dropped it nor added another.
            Assert.Equal(loUnlisted.DeviceId, Assert.Single(loDevices.GetPatientDevices(loPatient.Id)).DeviceId);
        }

        [Fact]
        public void InviteOnThePatientListInvitesTheChosenPatient()
        {
            // Switched on before the page is resolved, so anything the page reads from the
            // preferences while it builds its view already sees the new value.
            moPreferences.AdministrationEnabled = true;
            cPatient loPatient = AddPatientWithEvents();
            var loPage = moContainer.Resolve<cPatientPage>();
            loPage.BeforePageIsDisplayed();
            // The cast throws, failing the test, if BeforePageIsDisplayed left any other view
            // current.
            var loList = (cPatientSettingsNoPatientSelected)loPage.CurrentView;

            // The command takes the list entry as its parameter; Single requires the list to hold
            // exactly the one stored patient.
            loList.InvitePatientCommand.Execute(loList.PatientsCollection.Single());

            // Matched by Id, because the object the online service receives need not be the
            // cPatient that was stored.
            moOnline.Verify(loO => loO.InvitePatient(It.Is<cPatient>(loP => loP.Id == loPatient.Id)), Times.Once);
        }
    }
}
