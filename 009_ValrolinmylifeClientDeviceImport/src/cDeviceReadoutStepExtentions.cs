/*
 * Maps readout step values to fixed English display text through an extension method, so callers
 * can write step.GetTranslation().
 */
using System;

namespace Valrolin.mylife.Client.DeviceImport
{
	public static class cDeviceReadoutStepExtentions
	{
		/// <summary>
		/// Returns a hard-coded literal for each listed step, so a new enum member must get its own
		/// case here.
		/// </summary>
		public static string GetTranslation(this eDeviceReadoutStep poSelf)
		{
			switch (poSelf)
			{
				case eDeviceReadoutStep.Connecting:
					return "Connecting";
				case eDeviceReadoutStep.Disconnecting:
					return "Disconnecting";
				case eDeviceReadoutStep.ReadingVersions:
					return "Reading versions";
				case eDeviceReadoutStep.GettingPairingKey:
					return "Getting Paring keys";
				case eDeviceReadoutStep.Authorizing:
					return "Authorizing";
				case eDeviceReadoutStep.GettingSerialNo:
					return "Getting serial number";
				case eDeviceReadoutStep.ReadBasalProgram:
					return "Read Basal Program";
				case eDeviceReadoutStep.ReadEvents:
					return "Reading events";
				case eDeviceReadoutStep.ReadAlerts:
					return "Reading alerts";
				case eDeviceReadoutStep.ReadSystemEntries:
					return "Reading system entries";
				case eDeviceReadoutStep.ReadingData:
					return "Reading data";
				default:
					// Any value without a case throws instead of returning fallback text,
					// including an integer cast to the enum that matches no member.
					throw new ArgumentOutOfRangeException(nameof(poSelf), poSelf, null);
			}
		}
	}
}
