using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.EntitiesWS;

namespace Valrolin.mylife.Data.Entities
{
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [KnownType(typeof(cQuarovoPumpImportData11DTO))]
    [KnownType(typeof(cQuarovoPumpImportData15DTO))]
    [KnownType(typeof(cYPImportData15WithServiceDTO))]
    [DataContract(Name = "cDataTransferObjectBase", Namespace = "http://schemas.datacontract.org/2004/07/Valrolin.mylife.Data.Entities")]
    public class cDataTransferObjectBase
    {
        public cDataTransferObjectBase()
        {
        }
    }
}
