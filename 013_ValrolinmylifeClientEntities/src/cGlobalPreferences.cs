using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Core.AppLanguage.Language;

namespace Valrolin.mylife.Client.Entities
{
    /// <summary>
    /// Models the globalPreferences.
    /// </summary>
    public class cGlobalPreferences : cEntityViewModelBase
    {
        #region A T T R I B U T E S

        private List<cLocale> moSupportedLanguages;
        private DateTime moLastLanguageUpdate;

        #endregion

        /// <summary>
        /// The last Language Update.
        /// </summary>
        public DateTime LastLanguageUpdate
        {
            get
            {
                return this.moLastLanguageUpdate;
            }

            set
            {
                this.SetProperty(() => this.LastLanguageUpdate, ref this.moLastLanguageUpdate, value, true);
            }
        }

        /// <summary>
        /// Supported languages in the app.
        /// </summary>
        public List<cLocale> SupportedLanguages
        {
            get
            {
                return this.moSupportedLanguages;
            }

            set
            {
                this.SetProperty(() => this.SupportedLanguages, ref this.moSupportedLanguages, value, true);
            }
        }

        /// <summary>
        /// Applies these preferences to the target instance.
        /// </summary>
        /// <param name="poTarget">The target cGlobalPreferences</param>
        public void ApplyTo(cGlobalPreferences poTarget)
        {
            // Copies this instance's values into poTarget, so the target's own setters and
            // notifications are bypassed.
            poTarget.OverwriteSettings(this);
        }

        /// <summary>
        /// Overwrites the cGlobalPreferences Object.
        /// </summary>
        /// <param name="poSettings">Overwrite settings with.</param>
        public void OverwriteSettings(cGlobalPreferences poSettings)
        {
            // Shares the same list reference, not a copy; later changes to the list are seen by
            // both instances. No change notification is raised.
            this.moSupportedLanguages = poSettings.SupportedLanguages;
            this.moLastLanguageUpdate = poSettings.LastLanguageUpdate;
        }

        /// <summary>
        /// Compares two objects and verifies that all properties are equal.
        /// </summary>
        /// <param name="poOther">Check equality with the these object.</param>
        /// <returns>Returns true in case both objects are consisting of equal data.</returns>
        public bool HasSameValueAs(cGlobalPreferences poOther)
        {
            if (poOther == null)
            {
                return false;
            }

            if (ReferenceEquals(this, poOther))
            {
                return true;
            }

            // Lists are compared by reference through object.Equals, so two distinct lists with
            // the same locales count as different; two null lists count as equal.
            return this.moLastLanguageUpdate.Equals(poOther.LastLanguageUpdate) &&
                    object.Equals(this.moSupportedLanguages, poOther.SupportedLanguages);
        }
    }
}
