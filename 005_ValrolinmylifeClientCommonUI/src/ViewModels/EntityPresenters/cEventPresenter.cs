/*
 * Wraps one diary event for display, turning its type id, timestamp and value into localized
 * strings. The constructor does all the work that depends on outside services: it converts the
 * event time to a local date and time once, records whether a user comment exists and keeps a copy
 * of it. After that, every date and time property reads only those stored values. Label, icon and
 * unit come from the shared event type collection and fall back to a default when the type id is
 * unknown. NumValue is cached on first read, while Value, Unit and the tooltips are rebuilt on
 * every get, and equality and hashing go by EventId.
 */
using System;
using System.ComponentModel;
using NodaTime;
using NodaTime.Text;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
  public class cEventPresenter : IEquatable<cEventPresenter>, INotifyPropertyChanged
  {
    /// <summary>
    /// Caller-chosen units: they choose which unit label is shown and, for glucose, how many
    /// decimals Value keeps.
    /// </summary>
    private readonly eBloodGlucoseUnit mePreferredBgUnit;
    private readonly cEvent moEvent;
    private readonly eNutritionUnit mePreferredNutritionUnit;
    private readonly cGenericTypeCollection<cEventType> moEventTypes;
    private readonly iFormatting moFormatting;
    private string mtBackupUserComment;
    private bool mbHasUserComment;
    /// <summary>
    /// Together with mdNumValue this forms a one-shot cache for NumValue; it stays false until the
    /// first read.
    /// </summary>
    private bool mbNumValueCalculated;
    private decimal mdNumValue;

    /// <summary>
    /// Local date and time of the event, fixed in the constructor; every date and time property is
    /// derived from these two.
    /// </summary>
    private readonly LocalDate mdtDate;
    private readonly LocalTime mdtTime;

    public cEventPresenter(cEvent poEvent, iFormatting poFormatting, cDateTimeService poDateTimeService, cGenericTypeCollection<cEventType> poEventTypeCollection, eBloodGlucoseUnit pePreferredBgUnit, eNutritionUnit pePreferredNutritionUnit)
    {
      moEvent = poEvent;
      moFormatting = poFormatting;
      moEventTypes = poEventTypeCollection;
      mePreferredBgUnit = pePreferredBgUnit;
      mePreferredNutritionUnit = pePreferredNutritionUnit;


      // The comment as it stood when the presenter was built, kept aside while UserComment writes
      // straight through to the event.
      BackupUserComment = Event.UserComment;
      // Null and empty both count as no comment; setting HasUserComment here notifies nobody,
      // since no handler can be attached yet.
      if (!string.IsNullOrEmpty(moEvent.UserComment))
      {
        HasUserComment = true;
      }
      else
      {
        HasUserComment = false;
      }

      // The date service converts the stored EventDateTime once, and the result is frozen in
      // mdtDate and mdtTime.
      LocalDateTime c = poDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime);
      mdtDate = c.Date;
      mdtTime = c.TimeOfDay;
      
      // Overwrites the wrapped event's own InformationFromDevice with the parameterless formatted
      // text, whereas the InformationFromDevice property below formats with the preferred glucose
      // unit on every read.
      moEvent.InformationFromDevice = moEvent.GetFormattedInformationFromDevice();
    }

    public long Ticks
    {
      get
      {
        // Ticks of the minute-precision DateTime below, so seconds never contribute to this value.
        return TimeValueAsDateTime.Ticks;
      }
    }


    public string Date
    {
      get
      {
        return moFormatting.GetShortDate(mdtDate);
      }
    }

    public LocalDate DateAsLocalDate
    {
      get
      {
        return mdtDate;
      }
    }

    public string DayOfWeek
    {
      get { return moFormatting.GetShortDayOfWeek(mdtDate); }
    }

    public cEvent Event
    {
      get
      {
        return moEvent;
      }
    }

    public string BackupUserComment
    {
      get
      {
        return mtBackupUserComment;
      }
      set
      {
        mtBackupUserComment = value;
      }
    }

    public string EventDescriptionLabel
    {
      get
      {
        try
        {
          // The collection indexer throws for a type id it does not know; any exception is caught
          // and replaced by a translated fallback label.
          return moEventTypes[Event.EventTypeId].DescriptionLabel;
        }
        catch (Exception)
        {
          // This happens when a downloaded event is newer than this app version
          return MylifeTranslationDesigner.GetString("UnkownInThisVersion");
        }
      }
    }

    public string ValueAndUnit
    {
      get
      {
        // Joined with one space even when Unit is empty, so an event without a unit ends in a
        // trailing space.
        return Value + " " + Unit;
      }
    }

    public bool HasUserComment
    {
      get
      {
        return mbHasUserComment;
      }
      set
      {
        mbHasUserComment = value;
        // Raises the change notification on every set, even when the value is unchanged.
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("HasUserComment"));
        }
      }
    }

    public string IconFilePath
    {
      get
      {
        try
        {
          // Same lookup as the label, but an unknown type yields an empty path.
          return moEventTypes[Event.EventTypeId].IconTempFilePath;
        }
        catch (Exception)
        {
          // This happens when a downloaded event is newer than this app version
          return "";
        }
      }
    }

    public string InformationFromDevice { get { return Event.GetFormattedInformationFromDevice(mePreferredBgUnit); } }

    public decimal NumValue
    {
      get
      {
        // Read once and reused; moEvent is readonly, so only a change inside the event itself
        // could make the cached number differ from the event.
        if (mbNumValueCalculated)
        {
          return mdNumValue;
        }

        mdNumValue = Event.GetValueAsDecimal(moFormatting);
        mbNumValueCalculated = true;
        return mdNumValue;
      }
    }

    public string Time
    {
      get
      {
        return moFormatting.GetFormattedTime(mdtTime);
      }
    }

    public LocalTime TimeAsLocalTime
    {
      get
      {
        return mdtTime;
      }
    }

    public DateTime TimeValueAsDateTime
    {
      get
      {
        // Seconds and smaller parts are dropped, so a local time of 14:37:52 becomes 14:37:00 on
        // the event date.
        return new DateTime(DateAsLocalDate.Year, DateAsLocalDate.Month, DateAsLocalDate.Day,
          TimeAsLocalTime.Hour, TimeAsLocalTime.Minute, 0);
      }
    }

    public double TimeValue
    {
      get
      {
        // Fractional hour of day, for example 14:45 gives 14 + 45/60 = 14.75; seconds are ignored.
        return TimeAsLocalTime.Hour + (double) TimeAsLocalTime.Minute / 60;
      }
    }

    public DateTime TimeValueAsTime
    {
      get
      {
        // Today's date with the event's hour and minute, so events from different days compare
        // only by time of day.
        return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
          TimeAsLocalTime.Hour, TimeAsLocalTime.Minute, 0);
      }
    }

    public DateTime TimeValueAsDate
    {
      get
      {
        // Midnight of the event's local date.
        return new DateTime(DateAsLocalDate.Year, DateAsLocalDate.Month, DateAsLocalDate.Day);
      }
    }

    public string ToolTip
    {
      get
      {

        // Glucose tooltips print NumValue, the unrounded decimal, with the preferred unit and a
        // translated High or Low marker; other events use the Value and Unit display texts, and
        // lines are split by "\r\n".
        if (Event is cEventBg)
        {
          string result = EventDescriptionLabel + " \r\n" + Date + " " + Time + " \r\n" + NumValue.ToString() + " " + mePreferredBgUnit.GetTranslation();

          cEventBg oEventBg = Event as cEventBg;
          if (oEventBg.Value.BgValueType == eBGValueType.High)
          {
            result += " (" + MylifeTranslationDesigner.GetString("BGHigh") + ")";
          }
          else if (oEventBg.Value.BgValueType == eBGValueType.Low)
          {
            result += " (" + MylifeTranslationDesigner.GetString("BGLow") + ")";
          }

          return result;
        }
        else
        {
          String sResult = EventDescriptionLabel;
          sResult = sResult + " \r\n" + Date + " " + Time + " \r\n" + Value + " ";
          // The unit is only appended when it has visible characters; the space before it stays
          // either way.
          if (!string.IsNullOrWhiteSpace(Unit))
          {
            sResult += Unit;
          }

          return sResult;
        }
      }
    }


    public string ToolTipWithoutEventDescriptionLabel
    {
      get
      {

        if (Event is cEventBg)
        {
          cEventBg oEventBg = Event as cEventBg;

          // Same content as ToolTip without the label line, and with a comma between date and
          // time.
          string result = Date + ", " + Time + " \r\n" + NumValue.ToString() + " " + mePreferredBgUnit.GetTranslation();

          if (oEventBg.Value.BgValueType == eBGValueType.High)
          {
            result += " (" + MylifeTranslationDesigner.GetString("BGHigh") + ")";
          }
          else if (oEventBg.Value.BgValueType == eBGValueType.Low)
          {
            result += " (" + MylifeTranslationDesigner.GetString("BGLow") + ")";
          }

          return result;
        }
        else
        {
          string sResult = Date + ", " + Time + " \r\n" + Value + " ";
          if (!string.IsNullOrWhiteSpace(Unit))
          {
            sResult += Unit;
          }

          return sResult;
        }
      }
    }

    public string Unit
    {
      get
      {
        try
        {
          // Branch order matters. Glucose types are tested first, then exercise, food, the
          // insulin-unit types, basal rate, basal insulin and temporary basal profile. Only when
          // none of them matches, or a temporary basal event is not a cEventBasalProfileTemp, does
          // the type collection's own unit apply.
          if (cManufacturerEventTypes.IsBgValueEventType(Event.EventTypeId))
          {
            return mePreferredBgUnit.GetTranslation();
          }
          else if (Event.EventTypeId == cManufacturerEventTypes.ExerciseId)
          {
            return MylifeTranslationDesigner.GetString("ExerciseDurationMin");
          }
          else if (Event.EventTypeId == cManufacturerEventTypes.FoodId)
          {
            return mePreferredNutritionUnit.GetTranslation();
          }
          else if (cManufacturerEventTypes.IsBolusEvent(Event.EventTypeId) || Event.EventTypeId == cManufacturerEventTypes.TotalDailyInsulinId || Event.EventTypeId == cManufacturerEventTypes.PrimingFinishedId
            || Event.EventTypeId == cManufacturerEventTypes.mcTypeIdMotionDetected || Event.EventTypeId == cManufacturerEventTypes.mcTypeIdPauseDetected)
          {
            return MylifeTranslationDesigner.GetString("UnitsInsulin");
          }
          else if (Event.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalRate)
          {
            return MylifeTranslationDesigner.GetString("UnitsPerHour");
          }
          else if (Event.EventTypeId == cManufacturerEventTypes.BasalInsulinId)
          {
            return MylifeTranslationDesigner.GetString("UnitsInsulin");
          }
          else if (Event.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalProfileTemp)
          {
            cEventBasalProfileTemp oEvent = Event as cEventBasalProfileTemp;
            if (oEvent != null)
            {
              return oEvent.GetUnit();
            }
          }

          // An unknown id throws inside the indexer and ends in the catch below, which returns an
          // empty unit.
          return moEventTypes[Event.EventTypeId].Unit;
        }
        catch (Exception)
        {
          // This happens when a downloaded event is newer than this app version
          return "";
        }
      }
    }

    public string UserComment
    {
      get
      {
        return Event.UserComment;
      }
      set
      {
        // Writes straight into the wrapped event and leaves HasUserComment and BackupUserComment
        // untouched.
        Event.UserComment = value;
      }
    }

    public string Value
    {
      get
      {

        if (Event != null)
        {
          // These three types always show two decimals with the current culture's group separator,
          // so 1.5 becomes "1.50".
          if (Event.EventTypeId == cManufacturerEventTypes.MealBolusId || Event.EventTypeId == cManufacturerEventTypes.TotalDailyInsulinId || Event.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalRate)
          {

            //2 decimals needed for Bolus, Calculator Bolus and Basal Rate
            return string.Format("{0:N2}", Event.GetValueAsDecimal(moFormatting));
          }


          // Glucose values are rounded to whole numbers in mg/dL and to one decimal otherwise;
          // Math.Round on decimal rounds halves to even, so 123.5 shows as 124 and 6.85 as 6.8.
          if (Event is cEventBg)
          {
            cEventBg oEventBg = Event as cEventBg;
            // High and Low readings show only the translated word instead of a number.
            if (oEventBg.Value.BgValueType == eBGValueType.High)
              return MylifeTranslationDesigner.GetString("BGHigh");
            if (oEventBg.Value.BgValueType == eBGValueType.Low)
              return MylifeTranslationDesigner.GetString("BGLow");

            //show decimal point only if blood glucose values are displayed in mmol/l
            if (mePreferredBgUnit == eBloodGlucoseUnit.MG_DL)
            {
              //no decimal
              return Math.Round(Event.GetValueAsDecimal(moFormatting), 0).ToString();
            }

            //1 decimal
            return Math.Round(Event.GetValueAsDecimal(moFormatting), 1).ToString();
          }



          // Every other type lets the event format its own value text.
          return Event.GetValueAsText(moFormatting);
        }

        //no decimal
        return Math.Round(Event.GetValueAsDecimal(moFormatting), 0).ToString();

      }
    }

    public bool Equals(cEventPresenter poOther)
    {
      // Two presenters are equal when they wrap events with the same EventId, whatever their
      // formatting or units.
      return (poOther != null) && (Event.EventId == poOther.Event.EventId);
    }

    public override int GetHashCode()
    {
      // Hashes the same key that Equals compares, so presenters of the same event share a hash
      // code.
      return Event.EventId.GetHashCode();
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
