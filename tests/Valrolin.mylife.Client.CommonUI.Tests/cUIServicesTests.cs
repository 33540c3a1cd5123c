/*
 * Tests of cUIDateSelectionService, cUISynchService and patient selection. The date tests build
 * the service on its own and check three range moves: forward without passing today, to the last
 * possible range with a single change event, and, for a new patient, a main week with a comparison
 * week of the same length before it. The sync test lets the online CGM fetch fail and waits for
 * the final state reported through PatientSyncCompleted. The last test raises the sync service's
 * deletion event through its mock and expects the active patient to fall back to NullPatient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Moq;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// The date range, sync and patient UI services, over the container and store of cCommonUITests.
    /// </summary>
    public partial class cCommonUITests
    {
        [Fact]
        public void NextDateRangeStopsAtToday()
        {
            var loService = new cUIDateSelectionService();
            // A week ending six days ago: moved by its length it would end tomorrow.
            loService.UpdateDateRangeData(new SelectedDateServiceModel { DateFrom = DateTime.Today.AddDays(-12), DateTo = DateTime.Today.AddDays(-5).AddSeconds(-1) });

            // True means the range moved; the assert below then needs it clipped so it ends today
            // instead of tomorrow.
            Assert.True(loService.SetNextDateRange());

            Assert.Equal(DateTime.Today, loService.GetCurrentDateRange().DateTo.Value.Date);
        }

        [Fact]
        public void LastPossibleDateTellsTheNewPresetOnce()
        {
            var loService = new cUIDateSelectionService();
            // A week that ended two weeks ago, so moving to the last possible date is a real
            // change.
            loService.UpdateDateRangeData(new SelectedDateServiceModel { DateFrom = DateTime.Today.AddDays(-20), DateTo = DateTime.Today.AddDays(-14) });
            var lcolKinds = new List<eDateRangeKind>();
            loService.DateSelectionChanged += (poSender, poRange) => lcolKinds.Add(poRange.SelectedKindOfDateRange);

            // The handler collects every event, so a second DateSelectionChanged from this one
            // call would fail the Single below.
            loService.SetLastPossibleDate();

            Assert.Equal(eDateRangeKind.Last7Days, Assert.Single(lcolKinds));
        }

        [Fact]
        public void ComparisonRangeOfANewPatientIsTheWeekBeforeHisLatestWeek()
        {
            var loService = new cUIDateSelectionService();

            // Given an end one second before midnight, the main week must start at midnight six
            // days earlier and the comparison week seven days before that, with equal spans.
            loService.SetLatestEventDateForNewPatient(new DateTime(2024, 3, 20, 23, 59, 59));

            SelectedDateServiceModel loMain = loService.GetCurrentDateRange(), loCompare = loService.GetCurrentSecondDateRange();
            Assert.Equal(new DateTime(2024, 3, 14), loMain.DateFrom);
            Assert.Equal(new DateTime(2024, 3, 7), loCompare.DateFrom);
            Assert.Equal(loMain.TimeSpanBetween, loCompare.TimeSpanBetween);
        }

        [Fact]
        public void FailedCgmFetchEndsTheSyncAsFailed()
        {
            var loPatient = new cPatient { Id = Guid.NewGuid(), OnlineId = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster" };
            // Any time window and any string match; only the patient's OnlineId is fixed.
            moOnline.Setup(loO => loO.GetCGMReadingsAsync(loPatient.OnlineId, It.IsAny<DateTime>(), It.IsAny<DateTime>(), It.IsAny<string>())).ThrowsAsync(new TimeoutException());
            // The network facade reports a connection, so the sync goes on to the failing fetch.
            var loSync = new cUISynchService(moOnline.Object, null, new cUIDateSelectionService(), null, null, Mock.Of<iUINetworkFacade>(loN => loN.IsConnectedToInternet), moMessages.Object);
            var loEnd = new TaskCompletionSource<eCloudSyncState>();
            // Intermediate IsSynchronizing reports are skipped; TrySetResult keeps the first final
            // state if more arrive.
            loSync.PatientSyncCompleted += peState => { if (peState != eCloudSyncState.IsSynchronizing) loEnd.TrySetResult(peState); };

            loSync.SynchCGMData(new cPatientPresenter(loPatient, moContainer.Resolve<iFormatting>(), null));

            // Until a final state arrives the sync counts as running, and device read-outs are refused.
            Assert.True(loEnd.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(eCloudSyncState.Failed, loEnd.Task.Result);
        }

        [Fact]
        public void PatientDeletedByTheCloudSyncIsNoLongerActive()
        {
            cPatient loPatient = AddPatientWithEvents();
            var loPatients = moContainer.Resolve<iUIPatientService>();
            loPatients.SelectPatientByID(loPatient.Id);

            iUISynchService loSync = moContainer.Resolve<iUISynchService>();
            // Mock.Get works only because the container's iUISynchService is a Moq mock; raising
            // on it stands in for the sync reporting the deletion.
            Mock.Get(loSync).Raise(loS => loS.SynchedPatientDeleted += null, loSync, loPatient.Id);

            // Assert.Same requires the service's own NullPatient instance, not null or another
            // empty patient.
            Assert.Same(loPatients.NullPatient, loPatients.GetActivePatient());
        }
    }
}
