/*
 * Holds one patient's glucose evaluation settings as a bindable view model: tier values for
 * average glucose, hypo count, standard deviation and testing frequency, the hypo, hyper and
 * target glucose limits, the night and meal time windows, and a list of tracked event type IDs.
 * Every public property reads its backing field and writes through the base class's SetProperty,
 * except Id, which uses Set. Values move between instances through the three copy methods.
 * HasSameValueAs tests equality, and Clone duplicates a profile and gives the copy its own
 * tracked-ID list. Validation rules come from the cPatientProfileValidator handed out by
 * GetValidator.
 */
namespace Valrolin.mylife.Client.Entities
{
    using System.Linq.Expressions;
    using EntityBase;
    using FluentValidation;
    using NodaTime;
    using System.Collections.Generic;
    using System;
    using Valrolin.mylife.Core.Common;
    using Valrolin.mylife.Client.Entities.Validators;

    /// <summary>
    /// Derives from cEntityViewModelBase, which supplies the SetProperty and Set calls used by
    /// every setter, the Clone this class overrides and the GetValidator hook overridden at the
    /// end.
    /// </summary>
    public class cPatientProfile : cEntityViewModelBase
    {
        /// <summary>
        /// Only CopyAllFieldValuesTo writes this onto another profile; the other two copy methods
        /// leave the target's PatientId unchanged.
        /// </summary>
        private Guid mtPatientId;
     
        /// <summary>
        /// Three average-glucose tier values for Excellent, Good and Satisfactory, stored as
        /// sBloodGlucose.
        /// </summary>
        private sBloodGlucose mdAvBloodGlucoseReadingExcellentSmallerThan;
        private sBloodGlucose mdAvBloodGlucoseReadingGoodSmallerThan;
        private sBloodGlucose mdAvBloodGlucoseReadingSatisfactorySmallerThan;
       
        /// <summary>
        /// Hypo-count tier values are plain ints, unlike the glucose-valued tiers around them.
        /// </summary>
        private int mdAvNumberOfHyposExcellentSmallerThan;
        private int mdAvNumberOfHyposGoodSmallerThan;
        private int mdAvNumberOfHyposSatisfactorySmallerThan;
       
        /// <summary>
        /// Standard deviation tiers share the sBloodGlucose type with the average-glucose tiers.
        /// </summary>
        private sBloodGlucose mdStandardDeviationExcellentSmallerThan;
        private sBloodGlucose mdStandardDeviationGoodSmallerThan;
        private sBloodGlucose mdStandardDeviationSatisfactorySmallerThan;

        /// <summary>
        /// Testing-frequency tiers are the only group with four levels, including Poor, and the
        /// only ones whose names end in GreaterThan.
        /// </summary>
        private int miFrequencyBgExcellentGreaterThan;
        private int miFrequencyBgGoodGreaterThan;
        private int miFrequencyBgSatisfactoryGreaterThan;
        private int miFrequencyBgPoorGreaterThan;
        
        /// <summary>
        /// Together with the hypo limit below, these are the four glucose limits that
        /// CopyFieldValuesExceptPatientIdAndGlucoseTargetsTo skips.
        /// </summary>
        private sBloodGlucose miGlucoseHyper;
        private sBloodGlucose miGlucoseTargetLower;
        private sBloodGlucose miGlucoseTargetUpper;
       
        /// <summary>
        /// No copy method reads or writes this list, and HasSameValueAs ignores it. Clone is the
        /// only member here that carries it to another instance.
        /// </summary>
        private List<int> mListOfTrackedEventTypeIDs;
       
        /// <summary>
        /// Copied, compared and skipped together with the hyper and target limits, even though it
        /// is declared apart from them.
        /// </summary>
        private sBloodGlucose moGlucoseHypo;

        /// <summary>
        /// Time-of-day windows as NodaTime LocalTime values, with no date or time zone. The night
        /// window and each before- and after-meal window are a From/To pair, fourteen values in
        /// all.
        /// </summary>
        private LocalTime mNightTimeRangeFrom;
        private LocalTime mNightTimeRangeTo;
        private LocalTime mBeforeBreakfastTimeRangeFrom;
        private LocalTime mBeforeBreakfastTimeRangeTo;
        private LocalTime mAfterBreakfastTimeRangeFrom;
        private LocalTime mAfterBreakfastTimeRangeTo;
        private LocalTime mBeforeLunchTimeRangeFrom;
        private LocalTime mBeforeLunchTimeRangeTo;
        private LocalTime mAfterLunchTimeRangeFrom;
        private LocalTime mAfterLunchTimeRangeTo;
        private LocalTime mBeforeDinnerTimeRangeFrom;
        private LocalTime mBeforeDinnerTimeRangeTo;
        private LocalTime mAfterDinnerTimeRangeFrom;
        private LocalTime mAfterDinnerTimeRangeTo;

        /// <summary>
        /// Both partial copy methods write this onto the target, so a copied-to profile ends up
        /// with the source's record Id.
        /// </summary>
        private int miId;

        /// <summary>
        /// Every property below follows one pattern: the getter returns the field, and the setter
        /// passes SetProperty a lambda naming the property, the field by ref, the new value and
        /// true.
        /// </summary>
        public sBloodGlucose AvBloodGlucoseReadingExcellentSmallerThan { get => mdAvBloodGlucoseReadingExcellentSmallerThan; set => SetProperty(()=> AvBloodGlucoseReadingExcellentSmallerThan, ref mdAvBloodGlucoseReadingExcellentSmallerThan, value, true); }
        public sBloodGlucose AvBloodGlucoseReadingGoodSmallerThan { get => mdAvBloodGlucoseReadingGoodSmallerThan; set => SetProperty(()=> AvBloodGlucoseReadingGoodSmallerThan, ref mdAvBloodGlucoseReadingGoodSmallerThan, value, true); }
        public sBloodGlucose AvBloodGlucoseReadingSatisfactorySmallerThan { get => mdAvBloodGlucoseReadingSatisfactorySmallerThan; set => SetProperty(()=> AvBloodGlucoseReadingSatisfactorySmallerThan, ref mdAvBloodGlucoseReadingSatisfactorySmallerThan, value, true); }

        public int FrequencyBgExcellentGreaterThan { get => miFrequencyBgExcellentGreaterThan; set => SetProperty(()=> FrequencyBgExcellentGreaterThan, ref miFrequencyBgExcellentGreaterThan, value, true); }
        public int FrequencyBgGoodGreaterThan { get => miFrequencyBgGoodGreaterThan; set => SetProperty(()=> FrequencyBgGoodGreaterThan, ref miFrequencyBgGoodGreaterThan, value, true); }
        public int FrequencyBgSatisfactoryGreaterThan { get => miFrequencyBgSatisfactoryGreaterThan; set => SetProperty(()=> FrequencyBgSatisfactoryGreaterThan, ref miFrequencyBgSatisfactoryGreaterThan, value, true); }
        public int FrequencyBgPoorGreaterThan { get => miFrequencyBgPoorGreaterThan; set => SetProperty(()=> FrequencyBgPoorGreaterThan, ref miFrequencyBgPoorGreaterThan, value, true); }
        public sBloodGlucose GlucoseHyper { get => miGlucoseHyper; set => SetProperty(()=> GlucoseHyper, ref miGlucoseHyper, value, true); }
        public sBloodGlucose GlucoseHypo { get => moGlucoseHypo; set => SetProperty(()=> GlucoseHypo, ref moGlucoseHypo, value, true); }
        public sBloodGlucose GlucoseTargetLower { get => miGlucoseTargetLower; set => SetProperty(()=> GlucoseTargetLower, ref miGlucoseTargetLower, value, true); }
        public sBloodGlucose GlucoseTargetUpper { get => miGlucoseTargetUpper; set => SetProperty(()=> GlucoseTargetUpper, ref miGlucoseTargetUpper, value, true); }
        /// <summary>
        /// The setter receives the caller's list reference itself, not a copy of its items.
        /// </summary>
        public List<int> ListOfTrackedEventTypeIDs { get => mListOfTrackedEventTypeIDs; set => SetProperty(()=> ListOfTrackedEventTypeIDs, ref mListOfTrackedEventTypeIDs, value, true); }
        public Guid PatientId { get => mtPatientId; set => SetProperty(()=> PatientId, ref mtPatientId, value, true); }

        public int AvNumberOfHyposExcellentSmallerThan { get => mdAvNumberOfHyposExcellentSmallerThan; set => SetProperty(()=> AvNumberOfHyposExcellentSmallerThan, ref mdAvNumberOfHyposExcellentSmallerThan, value, true); }
        
        public int AvNumberOfHyposGoodSmallerThan { get => mdAvNumberOfHyposGoodSmallerThan; set => SetProperty(()=> AvNumberOfHyposGoodSmallerThan, ref mdAvNumberOfHyposGoodSmallerThan, value, true); }
        
        public int AvNumberOfHyposSatisfactorySmallerThan { get => mdAvNumberOfHyposSatisfactorySmallerThan; set => SetProperty(()=> AvNumberOfHyposSatisfactorySmallerThan, ref mdAvNumberOfHyposSatisfactorySmallerThan, value, true); }

        public sBloodGlucose StandardDeviationExcellentSmallerThan { get => mdStandardDeviationExcellentSmallerThan; set => SetProperty(()=> StandardDeviationExcellentSmallerThan, ref mdStandardDeviationExcellentSmallerThan, value, true); }
        
        public sBloodGlucose StandardDeviationGoodSmallerThan { get => mdStandardDeviationGoodSmallerThan; set => SetProperty(()=> StandardDeviationGoodSmallerThan, ref mdStandardDeviationGoodSmallerThan, value, true); }
        
        public sBloodGlucose StandardDeviationSatisfactorySmallerThan { get => mdStandardDeviationSatisfactorySmallerThan; set => SetProperty(()=> StandardDeviationSatisfactorySmallerThan, ref mdStandardDeviationSatisfactorySmallerThan, value, true); }

        public LocalTime NightTimeRangeFrom { get => mNightTimeRangeFrom; set => SetProperty(()=> NightTimeRangeFrom, ref mNightTimeRangeFrom, value, true); }
        public LocalTime NightTimeRangeTo { get => mNightTimeRangeTo; set => SetProperty(()=> NightTimeRangeTo, ref mNightTimeRangeTo, value, true); }
        public LocalTime BeforeBreakfastTimeRangeFrom { get => mBeforeBreakfastTimeRangeFrom; set => SetProperty(()=> BeforeBreakfastTimeRangeFrom, ref mBeforeBreakfastTimeRangeFrom, value, true); }
        public LocalTime BeforeBreakfastTimeRangeTo { get => mBeforeBreakfastTimeRangeTo; set => SetProperty(()=> BeforeBreakfastTimeRangeTo, ref mBeforeBreakfastTimeRangeTo, value, true); }
        public LocalTime AfterBreakfastTimeRangeFrom { get => mAfterBreakfastTimeRangeFrom; set => SetProperty(()=> AfterBreakfastTimeRangeFrom, ref mAfterBreakfastTimeRangeFrom, value, true); }
        public LocalTime AfterBreakfastTimeRangeTo { get => mAfterBreakfastTimeRangeTo; set => SetProperty(()=> AfterBreakfastTimeRangeTo, ref mAfterBreakfastTimeRangeTo, value, true); }
        public LocalTime BeforeLunchTimeRangeFrom { get => mBeforeLunchTimeRangeFrom; set => SetProperty(()=> BeforeLunchTimeRangeFrom, ref mBeforeLunchTimeRangeFrom, value, true); }
        public LocalTime BeforeLunchTimeRangeTo { get => mBeforeLunchTimeRangeTo; set => SetProperty(()=> BeforeLunchTimeRangeTo, ref mBeforeLunchTimeRangeTo, value, true); }
        public LocalTime AfterLunchTimeRangeFrom { get => mAfterLunchTimeRangeFrom; set => SetProperty(()=> AfterLunchTimeRangeFrom, ref mAfterLunchTimeRangeFrom, value, true); }
        public LocalTime AfterLunchTimeRangeTo { get => mAfterLunchTimeRangeTo; set => SetProperty(()=> AfterLunchTimeRangeTo, ref mAfterLunchTimeRangeTo, value, true); }
        public LocalTime BeforeDinnerTimeRangeFrom { get => mBeforeDinnerTimeRangeFrom; set => SetProperty(()=> BeforeDinnerTimeRangeFrom, ref mBeforeDinnerTimeRangeFrom, value, true); }
        public LocalTime BeforeDinnerTimeRangeTo { get => mBeforeDinnerTimeRangeTo; set => SetProperty(()=> BeforeDinnerTimeRangeTo, ref mBeforeDinnerTimeRangeTo, value, true); }
        public LocalTime AfterDinnerTimeRangeFrom { get => mAfterDinnerTimeRangeFrom; set => SetProperty(()=> AfterDinnerTimeRangeFrom, ref mAfterDinnerTimeRangeFrom, value, true); }
        public LocalTime AfterDinnerTimeRangeTo { get => mAfterDinnerTimeRangeTo; set => SetProperty(()=> AfterDinnerTimeRangeTo, ref mAfterDinnerTimeRangeTo, value, true); }
        
        /// <summary>
        /// Id is the only property that goes through Set, and it passes no trailing true argument,
        /// unlike every SetProperty call above.
        /// </summary>
        public int Id { get => miId; set => Set(()=> Id, ref miId, value); }

        /// <summary>
        /// Runs CopyFieldValuesExceptPatientIdTo and then writes PatientId, so PatientId is the
        /// last value set on the target. The tracked ID list is still not copied.
        /// </summary>
        public void CopyAllFieldValuesTo(cPatientProfile pTarget)
        {
            this.CopyFieldValuesExceptPatientIdTo(pTarget);
            pTarget.PatientId = this.PatientId;
        }

        /// <summary>
        /// Assigns the tiers, the four glucose limits, all fourteen time-window values and Id onto
        /// pTarget through its own setters, so each assignment runs the target's SetProperty or
        /// Set. PatientId and the tracked ID list are left as they were, and a null pTarget throws
        /// NullReferenceException at the first assignment.
        /// </summary>
        public void CopyFieldValuesExceptPatientIdTo(cPatientProfile pTarget)
        {
            pTarget.AvBloodGlucoseReadingExcellentSmallerThan = this.AvBloodGlucoseReadingExcellentSmallerThan;
            pTarget.AvBloodGlucoseReadingGoodSmallerThan = this.AvBloodGlucoseReadingGoodSmallerThan;
            pTarget.AvBloodGlucoseReadingSatisfactorySmallerThan = this.AvBloodGlucoseReadingSatisfactorySmallerThan;
            pTarget.FrequencyBgExcellentGreaterThan = this.FrequencyBgExcellentGreaterThan;
            pTarget.FrequencyBgGoodGreaterThan = this.FrequencyBgGoodGreaterThan;
            pTarget.FrequencyBgSatisfactoryGreaterThan = this.FrequencyBgSatisfactoryGreaterThan;
            pTarget.FrequencyBgPoorGreaterThan = this.FrequencyBgPoorGreaterThan;
            pTarget.StandardDeviationExcellentSmallerThan = this.StandardDeviationExcellentSmallerThan;
            pTarget.StandardDeviationGoodSmallerThan = this.StandardDeviationGoodSmallerThan;
            pTarget.StandardDeviationSatisfactorySmallerThan = StandardDeviationSatisfactorySmallerThan;
            pTarget.AvNumberOfHyposExcellentSmallerThan = this.AvNumberOfHyposExcellentSmallerThan;
            pTarget.AvNumberOfHyposGoodSmallerThan = this.AvNumberOfHyposGoodSmallerThan;
            pTarget.AvNumberOfHyposSatisfactorySmallerThan = this.AvNumberOfHyposSatisfactorySmallerThan;
            // These four limit assignments are the only lines this method has that
            // CopyFieldValuesExceptPatientIdAndGlucoseTargetsTo lacks.
            pTarget.GlucoseHyper = this.GlucoseHyper;
            pTarget.GlucoseTargetLower = this.GlucoseTargetLower;
            pTarget.GlucoseTargetUpper = this.GlucoseTargetUpper;
            pTarget.GlucoseHypo = this.GlucoseHypo;

            pTarget.NightTimeRangeFrom = NightTimeRangeFrom;
            pTarget.NightTimeRangeTo = NightTimeRangeTo;
            pTarget.BeforeBreakfastTimeRangeFrom = BeforeBreakfastTimeRangeFrom;
            pTarget.BeforeBreakfastTimeRangeTo = BeforeBreakfastTimeRangeTo;
            pTarget.AfterBreakfastTimeRangeFrom = AfterBreakfastTimeRangeFrom;
            pTarget.AfterBreakfastTimeRangeTo = AfterBreakfastTimeRangeTo;
            pTarget.BeforeLunchTimeRangeFrom = BeforeLunchTimeRangeFrom;
            pTarget.BeforeLunchTimeRangeTo = BeforeLunchTimeRangeTo;
            pTarget.AfterLunchTimeRangeFrom = AfterLunchTimeRangeFrom;
            pTarget.AfterLunchTimeRangeTo = AfterLunchTimeRangeTo;
            pTarget.BeforeDinnerTimeRangeFrom = BeforeDinnerTimeRangeFrom;
            pTarget.BeforeDinnerTimeRangeTo = BeforeDinnerTimeRangeTo;
            pTarget.AfterDinnerTimeRangeFrom = AfterDinnerTimeRangeFrom;
            pTarget.AfterDinnerTimeRangeTo = AfterDinnerTimeRangeTo;

            // The target's own Id is overwritten, so after the call both profiles carry the same
            // record Id.
            pTarget.Id = Id;
        }

        /// <summary>
        /// Copies the same values as CopyFieldValuesExceptPatientIdTo, except GlucoseHyper,
        /// GlucoseHypo, GlucoseTargetLower and GlucoseTargetUpper. For example, a target whose
        /// GlucoseHypo is h keeps h while taking every tier, time window and Id from this profile.
        /// </summary>
        public void CopyFieldValuesExceptPatientIdAndGlucoseTargetsTo(cPatientProfile pTarget)
        {
            pTarget.AvBloodGlucoseReadingExcellentSmallerThan = this.AvBloodGlucoseReadingExcellentSmallerThan;
            pTarget.AvBloodGlucoseReadingGoodSmallerThan = this.AvBloodGlucoseReadingGoodSmallerThan;
            pTarget.AvBloodGlucoseReadingSatisfactorySmallerThan = this.AvBloodGlucoseReadingSatisfactorySmallerThan;
            pTarget.FrequencyBgExcellentGreaterThan = this.FrequencyBgExcellentGreaterThan;
            pTarget.FrequencyBgGoodGreaterThan = this.FrequencyBgGoodGreaterThan;
            pTarget.FrequencyBgSatisfactoryGreaterThan = this.FrequencyBgSatisfactoryGreaterThan;
            pTarget.FrequencyBgPoorGreaterThan = this.FrequencyBgPoorGreaterThan;
            pTarget.StandardDeviationExcellentSmallerThan = this.StandardDeviationExcellentSmallerThan;
            pTarget.StandardDeviationGoodSmallerThan = this.StandardDeviationGoodSmallerThan;
            pTarget.StandardDeviationSatisfactorySmallerThan = StandardDeviationSatisfactorySmallerThan;
            pTarget.AvNumberOfHyposExcellentSmallerThan = this.AvNumberOfHyposExcellentSmallerThan;
            pTarget.AvNumberOfHyposGoodSmallerThan = this.AvNumberOfHyposGoodSmallerThan;
            pTarget.AvNumberOfHyposSatisfactorySmallerThan = this.AvNumberOfHyposSatisfactorySmallerThan;

            pTarget.NightTimeRangeFrom = NightTimeRangeFrom;
            pTarget.NightTimeRangeTo = NightTimeRangeTo;
            pTarget.BeforeBreakfastTimeRangeFrom = BeforeBreakfastTimeRangeFrom;
            pTarget.BeforeBreakfastTimeRangeTo = BeforeBreakfastTimeRangeTo;
            pTarget.AfterBreakfastTimeRangeFrom = AfterBreakfastTimeRangeFrom;
            pTarget.AfterBreakfastTimeRangeTo = AfterBreakfastTimeRangeTo;
            pTarget.BeforeLunchTimeRangeFrom = BeforeLunchTimeRangeFrom;
            pTarget.BeforeLunchTimeRangeTo = BeforeLunchTimeRangeTo;
            pTarget.AfterLunchTimeRangeFrom = AfterLunchTimeRangeFrom;
            pTarget.AfterLunchTimeRangeTo = AfterLunchTimeRangeTo;
            pTarget.BeforeDinnerTimeRangeFrom = BeforeDinnerTimeRangeFrom;
            pTarget.BeforeDinnerTimeRangeTo = BeforeDinnerTimeRangeTo;
            pTarget.AfterDinnerTimeRangeFrom = AfterDinnerTimeRangeFrom;
            pTarget.AfterDinnerTimeRangeTo = AfterDinnerTimeRangeTo;

            pTarget.Id = Id;
        }
        
        /// <summary>
        /// Compares every value property one by one but not ListOfTrackedEventTypeIDs, so two
        /// profiles that differ only in that list return true. Glucose values are compared with the
        /// == of sBloodGlucose, and time windows with the == of LocalTime.
        /// </summary>
        public bool HasSameValueAs(cPatientProfile poProfile)
        {
            // A null argument is never equal.
            if (poProfile == null ) 
            { return false; }
            
            // When the == check against this instance succeeds, the method returns true before any
            // field is read.
            if (poProfile == this) 
            { return true; }

            // The && chain stops at the first differing value, starting with PatientId, and
            // returns false.
            return PatientId.Equals(poProfile.PatientId)
                   && AvBloodGlucoseReadingExcellentSmallerThan  == poProfile.AvBloodGlucoseReadingExcellentSmallerThan
                   && AvBloodGlucoseReadingGoodSmallerThan == poProfile.AvBloodGlucoseReadingGoodSmallerThan
                   && AvBloodGlucoseReadingSatisfactorySmallerThan == poProfile.AvBloodGlucoseReadingSatisfactorySmallerThan
                   && FrequencyBgExcellentGreaterThan == poProfile.FrequencyBgExcellentGreaterThan
                   && FrequencyBgGoodGreaterThan == poProfile.FrequencyBgGoodGreaterThan
                   && FrequencyBgSatisfactoryGreaterThan == poProfile.FrequencyBgSatisfactoryGreaterThan
                   && FrequencyBgPoorGreaterThan == poProfile.FrequencyBgPoorGreaterThan
                   && StandardDeviationExcellentSmallerThan == poProfile.StandardDeviationExcellentSmallerThan
                   && StandardDeviationGoodSmallerThan == poProfile.StandardDeviationGoodSmallerThan
                   && StandardDeviationSatisfactorySmallerThan == poProfile.StandardDeviationSatisfactorySmallerThan
                   && AvNumberOfHyposExcellentSmallerThan  == poProfile.AvNumberOfHyposExcellentSmallerThan
                   && AvNumberOfHyposGoodSmallerThan == poProfile.AvNumberOfHyposGoodSmallerThan
                   && AvNumberOfHyposSatisfactorySmallerThan == poProfile.AvNumberOfHyposSatisfactorySmallerThan
                   && GlucoseHyper == poProfile.GlucoseHyper
                   && GlucoseHypo == poProfile.GlucoseHypo
                   && GlucoseTargetLower == poProfile.GlucoseTargetLower
                   && GlucoseTargetUpper  == poProfile.GlucoseTargetUpper
                   && NightTimeRangeFrom == poProfile.NightTimeRangeFrom
                   && NightTimeRangeTo == poProfile.NightTimeRangeTo
                   && BeforeBreakfastTimeRangeFrom == poProfile.BeforeBreakfastTimeRangeFrom
                   && BeforeBreakfastTimeRangeTo == poProfile.BeforeBreakfastTimeRangeTo
                   && AfterBreakfastTimeRangeFrom == poProfile.AfterBreakfastTimeRangeFrom
                   && AfterBreakfastTimeRangeTo == poProfile.AfterBreakfastTimeRangeTo
                   && BeforeLunchTimeRangeFrom == poProfile.BeforeLunchTimeRangeFrom
                   && BeforeLunchTimeRangeTo == poProfile.BeforeLunchTimeRangeTo
                   && AfterLunchTimeRangeFrom == poProfile.AfterLunchTimeRangeFrom
                   && AfterLunchTimeRangeTo == poProfile.AfterLunchTimeRangeTo
                   && BeforeDinnerTimeRangeFrom == poProfile.BeforeDinnerTimeRangeFrom
                   && BeforeDinnerTimeRangeTo == poProfile.BeforeDinnerTimeRangeTo
                   && AfterDinnerTimeRangeFrom == poProfile.AfterDinnerTimeRangeFrom
                   && AfterDinnerTimeRangeTo == poProfile.AfterDinnerTimeRangeTo
                   && PatientId == poProfile.PatientId
                   && Id == poProfile.Id;
        }

        /// <summary>
        /// Builds the copy through the base Clone, then gives it a new tracked-ID list, so the
        /// clone never shares the list instance with this profile and never holds null. For
        /// example, an original list {3, 7} gives a clone list {3, 7}, and adding 9 to the clone's
        /// list leaves the original at {3, 7}.
        /// </summary>
        public override object Clone()
        {
            cPatientProfile loRET = (cPatientProfile)base.Clone();
       
            // A null list on the original becomes an empty list on the clone rather than staying
            // null.
            if (this.mListOfTrackedEventTypeIDs == null)
            {
                loRET.ListOfTrackedEventTypeIDs = new List<int>();
            }
            else
            {
                // The List<int> copy constructor copies the ints into a separate list, so later
                // edits to either list do not show in the other.
                loRET.ListOfTrackedEventTypeIDs = new List<int>(this.mListOfTrackedEventTypeIDs);
            }
            
            return loRET;
        }

        /// <summary>
        /// Hands the base class a new cPatientProfileValidator on each call; the rules themselves
        /// live in that validator.
        /// </summary>
        protected override IValidator GetValidator()
        { return new cPatientProfileValidator(); }
    }
}
