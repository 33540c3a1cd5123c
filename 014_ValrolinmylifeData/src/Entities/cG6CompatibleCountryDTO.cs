using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// A G6 compatible country DTO class.
    /// </summary>
    public class cG6CompatibleCountryDTO : cDataTransferObjectBase
    {
        #region public properties

        /// <summary>
        /// Id.
        /// </summary>
        [DataMember(Name = nameof(Id))]
        public int Id { get; set; }

        /// <summary>
        /// LastEditTimeStamp.
        /// </summary>
        [DataMember(Name = nameof(LastEditTimeStamp))]
        public DateTime LastEditTimeStamp { get; set; }

        /// <summary>
        /// Country.
        /// </summary>
        [DataMember(Name = nameof(Country))]
        public string Country { get; set; }

        /// <summary>
        /// IsoAlpha2.
        /// </summary>
        [DataMember(Name = nameof(IsoAlpha2))]
        public string IsoAlpha2 { get; set; }

        /// <summary>
        /// IsActive.
        /// </summary>
        [DataMember(Name = nameof(IsActive))]
        public bool IsActive { get; set; }

        /// <summary>
        /// FollowEnabled.
        /// </summary>
        [DataMember(Name = nameof(FollowEnabled))]
        public bool FollowEnabled { get; set; }

        #endregion public properties
    }
}
