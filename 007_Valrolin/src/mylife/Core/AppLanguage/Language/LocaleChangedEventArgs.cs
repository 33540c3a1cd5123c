/*
 * Carries the newly selected cLocale to handlers of a locale-change event, whose handler signature
 * is the delegate below.
 */
using System;
namespace Valrolin.mylife.Core.AppLanguage.Language {
    public class LocaleChangedEventArgs : EventArgs{

        public cLocale NewLocale { get; set; }

        public LocaleChangedEventArgs(cLocale poNewLocale) {
            this.NewLocale = poNewLocale;
        }
    }
    
    public delegate void LocaleChangedEventHander(object sender, LocaleChangedEventArgs e);
}
