namespace Valrolin.mylife.Data.EntitiesWS {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cQuarovoPumpImportData11DTO", Namespace="http://schemas.datacontract.org/2004/07/Valrolin.mylife.Data.EntitiesWS")]
    public class cQuarovoPumpImportData11DTO : Valrolin.mylife.Data.Entities.cDataTransferObjectBase {
        
        private byte[][] AlertsField;
        
        private byte[][] EventsField;
        
        private byte[] MasterSoftwareVersionField;
        
        private byte[] SerialNumberField;
        
        private byte[][] SettingsField;
        
        private byte[] SupervisorSoftwareVersionField;
        
        private byte[] SystemDateField;
        
        private byte[] SystemTimeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Alerts {
            get {
                return this.AlertsField;
            }
            set {
                this.AlertsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Events {
            get {
                return this.EventsField;
            }
            set {
                this.EventsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] MasterSoftwareVersion {
            get {
                return this.MasterSoftwareVersionField;
            }
            set {
                this.MasterSoftwareVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                this.SerialNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Settings {
            get {
                return this.SettingsField;
            }
            set {
                this.SettingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SupervisorSoftwareVersion {
            get {
                return this.SupervisorSoftwareVersionField;
            }
            set {
                this.SupervisorSoftwareVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SystemDate {
            get {
                return this.SystemDateField;
            }
            set {
                this.SystemDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SystemTime {
            get {
                return this.SystemTimeField;
            }
            set {
                this.SystemTimeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cQuarovoPumpImportData15DTO", Namespace="http://schemas.datacontract.org/2004/07/Valrolin.mylife.Data.EntitiesWS")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Valrolin.mylife.Data.EntitiesWS.cYPImportData15WithServiceDTO))]
    public class cQuarovoPumpImportData15DTO : Valrolin.mylife.Data.Entities.cDataTransferObjectBase {
        
        private byte[][] AlertsField;
        
        private byte[][] EventsField;
        
        private byte[] MasterSoftwareVersionField;
        
        private byte[] SerialNumberField;
        
        private byte[][] SettingsField;
        
        private byte[] SupervisorSoftwareVersionField;
        
        private byte[] SystemDateField;
        
        private byte[][] SystemEntriesField;
        
        private byte[] SystemTimeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Alerts {
            get {
                return this.AlertsField;
            }
            set {
                this.AlertsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Events {
            get {
                return this.EventsField;
            }
            set {
                this.EventsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] MasterSoftwareVersion {
            get {
                return this.MasterSoftwareVersionField;
            }
            set {
                this.MasterSoftwareVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                this.SerialNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] Settings {
            get {
                return this.SettingsField;
            }
            set {
                this.SettingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SupervisorSoftwareVersion {
            get {
                return this.SupervisorSoftwareVersionField;
            }
            set {
                this.SupervisorSoftwareVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SystemDate {
            get {
                return this.SystemDateField;
            }
            set {
                this.SystemDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[][] SystemEntries {
            get {
                return this.SystemEntriesField;
            }
            set {
                this.SystemEntriesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SystemTime {
            get {
                return this.SystemTimeField;
            }
            set {
                this.SystemTimeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cYPImportData15WithServiceDTO", Namespace="http://schemas.datacontract.org/2004/07/Valrolin.mylife.Data.EntitiesWS")]
    public class cYPImportData15WithServiceDTO : Valrolin.mylife.Data.EntitiesWS.cQuarovoPumpImportData15DTO {
        
        private byte[] HistoryServiceVersionField;
        
        private byte[] PumpBaseServiceVersionField;
        
        private byte[] SettingsServiceVersionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] HistoryServiceVersion {
            get {
                return this.HistoryServiceVersionField;
            }
            set {
                this.HistoryServiceVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] PumpBaseServiceVersion {
            get {
                return this.PumpBaseServiceVersionField;
            }
            set {
                this.PumpBaseServiceVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] SettingsServiceVersion {
            get {
                return this.SettingsServiceVersionField;
            }
            set {
                this.SettingsServiceVersionField = value;
            }
        }
    }
}
