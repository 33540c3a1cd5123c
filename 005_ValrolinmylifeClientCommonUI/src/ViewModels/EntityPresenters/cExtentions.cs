/*
 * Flattens an event presenter into the PDF report model. It copies the presenter's display strings
 * and replaces null or empty label, unit, value and device information with "".
 */
using System;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
  public static class cExtentions
  {
    public static cPDFReportEventPresenter AsPDFData(this cEventPresenter poSelf, iFormatting poFormatting)
    {
      // The day of week comes from the passed formatting in its long form, unlike the presenter's
      // short DayOfWeek; type ids of 1000 and above count as user-defined.
      return new cPDFReportEventPresenter()
      {
        Date = poSelf.Date,
        DayOfWeek = poFormatting.GetDayOfWeek(poSelf.DateAsLocalDate),
        InformationAsLargeString = (String.IsNullOrEmpty(poSelf.InformationFromDevice)) ? "" : poSelf.InformationFromDevice,
        Label = (String.IsNullOrEmpty(poSelf.EventDescriptionLabel)) ? "" : poSelf.EventDescriptionLabel,
        Time = poSelf.Time,
        Unit = (String.IsNullOrEmpty(poSelf.Unit)) ? "" : poSelf.Unit,
        Value = (String.IsNullOrEmpty(poSelf.Value)) ? "" : poSelf.Value,
        IsUserDefined = (poSelf.Event.EventTypeId >= 1000),
        EventTypeID = poSelf.Event.EventTypeId,
        IconPath = poSelf.IconFilePath,
        UserComment = poSelf.UserComment
      };
    }
  }
  
  
}
