namespace MacUploader
{
    /// <summary>
    /// Names the main window shows and the bundled manual files.
    /// </summary>
    public static class cHelperFunctions
    {
        /// <summary>
        /// Reference (catalogue) number shown for Canada; blank until the product's number is known.
        /// </summary>
        public const string RefNumber = "";

        /// <summary>
        /// The manual in the current language, e.g. "MacUploaderManual_en-CA".
        /// </summary>
        public static string ManualName
        {
            get { return "MacUploaderManual_" + cSettings.Instance.CurrentCulture; }
        }

        /// <summary>
        /// The English manual, looked for when none exists in the current language.
        /// </summary>
        public static string FallbackManualName
        {
            get { return "MacUploaderManual_en"; }
        }
    }
}
