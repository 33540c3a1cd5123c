/*
 * Builds the two pump settings tables a report shows. The basal rate table comes from a device
 * upload plus the date and time service. The bolus settings table comes from bolus calculator
 * settings, formatted for the given glucose unit and culture.
 */
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using System.Globalization;

namespace Valrolin.mylife.Client.PDFReport
{
    public interface IPumpSettingsGatherer
    {
        iBasalRateTable GetBasalRateTable(cDeviceUpload poLastImport, cDateTimeService poDatetimeService);
        iBolusSettingsTable GetBolusSettingsTable(iFormatting poFormatting,
            cBoluscalcSettings loCurrentSettingsBolusCalc, eBloodGlucoseUnit peCurrentUnit, CultureInfo poCurrentCulture);
    }
}
