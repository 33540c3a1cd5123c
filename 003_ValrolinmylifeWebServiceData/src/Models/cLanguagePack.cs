/*
 * Describes a language pack by language, version id, last edit time and the URL of its resource.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cLanguagePack
    {
        public DateTime LastEditTimestamp { get; set; }
        public int VersionId { get; set; }
        public string Language { get; set; }

        public string ResourceUrl { get; set; }
    }
}
