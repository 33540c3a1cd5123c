/*
 * Carries a country record with a registration flag and three service addresses as a data
 * contract.
 */
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cCountryDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Id))]
        public int Id { get; set; }

        [DataMember(Name = nameof(Name))]
        public string Name { get; set; }

        /// <summary>
        /// The contract name is fixed as IsoAlpha2 while the property is IsoAlpha. Serialized data
        /// therefore uses IsoAlpha2, and renaming the property leaves the wire name unchanged.
        /// </summary>
        [DataMember(Name = "IsoAlpha2")]
        public string IsoAlpha { get; set; }

        [DataMember(Name = nameof(AllowRegistration))]
        public bool AllowRegistration { get; set; }

        [DataMember(Name = nameof(ServiceUrl))]
        public string ServiceUrl { get; set; }

        [DataMember(Name = nameof(LoginUrl))]
        public string LoginUrl { get; set; }

        [DataMember(Name = nameof(RestServiceUrl))]
        public string RestServiceUrl { get; set; }
    }
}
