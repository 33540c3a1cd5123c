using System;

namespace Valrolin.mylife.Client.DeviceImport
{
	/// <summary>
	/// DataType holds values of eSDDataType stored as an int, so values outside the enum are not
	/// rejected.
	/// </summary>
	public class cDeviceImportMeterData
	{
		/// <summary>
		/// Datatype from SDFile
		/// </summary>
		public enum eSDDataType
		{
			/// <summary>
			/// The blood glucose in mg/dL
			/// </summary>
			BloodGlucoseinMGDL = 1,

			/// <summary>
			/// The eventmarker
			/// </summary>
			EventMarker = 2,

			/// <summary>
			/// The carbs in grams
			/// </summary>
			CarbsInGrams = 3,

			/// <summary>
			/// The bolus insulin
			/// </summary>
			BolusInsulin = 4,

			/// <summary>
			/// The basal insulin
			/// </summary>
			BasalInsulin = 5,

			/// <summary>
			/// The blood pressure
			/// </summary>
			BloodPressure = 6,

			/// <summary>
			/// The remark
			/// </summary>
			Remark = 7,

			/// <summary>
			/// The exercise
			/// </summary>
			Exercises = 8,

			/// <summary>
			/// The body weight
			/// </summary>
			BodyWeight = 9,

			/// <summary>
			///     The basal profile of an insulin pump
			/// </summary>
			BasalprofileInsulinPump = 10,

			/// <summary>
			/// The file attachments
			/// </summary>
			FileAttachments = 11
		}

		/// <summary>
		/// The timestamp of the entry
		/// </summary>
		public DateTime Timestamp;

		/// <summary>
		///     The data type of the entry
		/// </summary>
		public int DataType;

		/// <summary>
		///     The value
		/// </summary>
		public string Value;

		/// <summary>
		/// Indicates whether the entry is mylife data
		/// </summary>
		public bool IsMylifeData;
	}
}
