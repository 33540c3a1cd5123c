using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.DeviceImport.Models;
using NodaTime;

using QuarovoPumpEventType = Valrolin.mylife.Core.Common.cCommonContants.eQuarovoPumpEventType;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump 
{
	/// <summary>
	/// cQuarovoPumpBasalRateState keeps track of the state of the active basal rate profile.
	/// Instantiate the class with a list of QuarovoPumpTime's (sorted by time, and above that by sequence-number) from the pump.
	/// It will traverse the list from first to last (in chronological order) by traversing it unsorted in the reverse order.
	/// This makes handling active basal rate profile and activation of/deactivation of the pump easy.
	/// </summary>
	internal class cQuarovoPumpBasalRateState 
	{
		public List<cBasalProgram>	BasalPrograms 			{ get; private set; }
		public string				ActiveBasalProgramName 	{ get; set; }
		public bool					PumpIsOn				{ get; set; }

		/// <summary>
		/// Without a previous upload, the programs and the active name start from the data set and
		/// are walked back through the events in reverse order; with one, the previous upload's
		/// state is taken as it stands and the events are not read.
		/// </summary>
		public cQuarovoPumpBasalRateState( cDeviceImportData poData , IEnumerable< cQuarovoPumpImportEntry > poSortedList )
		{
			if( poData.LastDeviceUpload != null )
			{
				// Programs are cloned so that the walk back through the events never changes the
				// data set's own programs.
				BasalPrograms = CloneBasalPrograms( poData.LastDeviceUpload.BasalPrograms );
				ActiveBasalProgramName = poData.LastDeviceUpload.ActiveBasalProgramName;
				PumpIsOn = poData.LastDeviceUpload.YpsopumpSettings.PumpIsOn;
			}
			else
			{
				BasalPrograms = CloneBasalPrograms( poData.DeviceDataSet.BasalPrograms );
				ActiveBasalProgramName = poData.DeviceDataSet.ActiveBasalProgramName;
				// PumpIsOn is only set here by a stop event; with no such event it keeps its
				// default of false.
				InitializeQuarovoPumpState( poSortedList.Reverse() );
			}
		}

		private void ChangeBasalProgramEntryReverse( cQuarovoPumpImportEntry poEntry , string ptProgramName )
		{
			// Value1 is matched against the hour of each program entry, so an entry whose time
			// falls on the same hour gets the new rate.
			int liHourProgram = (int) poEntry.Value1;

			var lAdjustEntry = BasalPrograms.Where( loProg => loProg.BasalProgramName == ptProgramName)
				.SelectMany( loProg => loProg.BasalProgramEntries , ( loProg , loEntry ) => new { loProg , loEntry } )
				.Where( x => x.loEntry.Time.Hour == liHourProgram)
				.Select( x => x.loEntry );

			foreach ( cBasalProgramEntry loEntry in lAdjustEntry)
			{
				// Value2 is the "old" rate, already divided by 100 by the entry factory, so 150
				// from the pump gives 1.5 here.
				loEntry.UnitsPerHour = poEntry.Value2;
			}
		}

        private static List<cBasalProgram> CloneBasalPrograms( List<cBasalProgram> poSrc )
		{
			List<cBasalProgram> roDst = new List<cBasalProgram>();
			foreach ( cBasalProgram loProg in poSrc )
			{
				cBasalProgram loNewProg = new cBasalProgram();
				loNewProg.BasalProgramName = loProg.BasalProgramName;
				foreach ( cBasalProgramEntry loEntry in loProg.BasalProgramEntries )
				{
					loNewProg.AddBasalProgramEntry( new cBasalProgramEntry {Time = loEntry.Time, UnitsPerHour = loEntry.UnitsPerHour});
				}
				roDst.Add(loNewProg);
			}
			return roDst;
		}

        private void InitializeQuarovoPumpState( IEnumerable<cDeviceImportEntry> poSortedImportEntries )
		{
			// The list is expected in reverse, so each case below overwrites the state with the
			// value that held before that event.
			foreach ( cQuarovoPumpImportEntry loEntry in poSortedImportEntries )
			{
				switch ( loEntry.QuarovoPumpEventType )
				{
					case QuarovoPumpEventType.SelectBasalProfile:
						string lProfileA, lProfileB;
						loEntry.GetProfiles( out lProfileA , out lProfileB );
						// The second profile from the event is taken as the active name.
						ActiveBasalProgramName = lProfileB;
						break;

					case QuarovoPumpEventType.ChangeBasalProfileA:
						ChangeBasalProgramEntryReverse( loEntry , cQuarovoPumpImportEntry.BASAL_PROGRAM_A );
						break;

					case QuarovoPumpEventType.ChangeBasalProfileB:
						ChangeBasalProgramEntryReverse( loEntry , cQuarovoPumpImportEntry.BASAL_PROGRAM_B );
						break;

					case QuarovoPumpEventType.PumpStop :
					case QuarovoPumpEventType.PumpStop_2 :
						// The state is inverted because the list is walked backwards: the state
						// before this event is the opposite of the one it reports.
						this.PumpIsOn = ! loEntry.IsPumpActive();
						break;
				}
			}
		}

	}
}
