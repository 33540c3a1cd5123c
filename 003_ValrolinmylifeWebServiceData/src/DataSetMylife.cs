/*
 * Declares typed tables and rows over the mylife database whose schema comes from the row classes
 * by reflection. Each table's constructor turns the public properties declared on its row class
 * into columns, and its row factory builds that row class through its internal constructor. Row
 * properties read their column through Get<T>, which takes the column name from the property name,
 * so a property must be named exactly as its column. Rows here are read-only: no column property
 * has a setter.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Valrolin.mylife.WebService.Data
{
    /// <summary>
    /// The typed DataSet over the mylife SQL Server database: the tables, columns and rows the
    /// data layer reads. A table's columns are the properties of its row class; the queries are
    /// in DataSetMylifeTableAdapters.
    /// </summary>
    public class DataSetMylife : DataSet
    {
        #region Bases

        /// <summary>
        /// A typed table named after its class (T_USERDataTable holds T_USER).
        /// </summary>
        public abstract class aTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            protected aTable()
            {
                // For example, T_USER_PATIENT_MAPPINGDataTable gives the table name
                // T_USER_PATIENT_MAPPING.
                this.TableName = this.GetType().Name.Replace("DataTable", "");
                // DeclaredOnly keeps the inherited properties of cRow and DataRow, such as Table
                // or ItemArray, out of the columns, and the IsXNull members are methods, so only
                // the row class's own column properties count; for aTable<cRow> this adds no
                // columns at all.
                foreach (var loProperty in typeof(TRow).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Each column takes its property's type, so the int ROUNDS becomes an Int32
                    // column; any further column a query returns, such as the joined PLATFORM_ID
                    // and VERSION of T_AUTH, is added by the adapter's Fill.
                    this.Columns.Add(loProperty.Name, loProperty.PropertyType);
                }
            }

            /// <summary>
            /// After a Fill, zero means the query matched no row.
            /// </summary>
            public int Count => this.Rows.Count;

            /// <summary>
            /// Must name the same class that NewRowFromBuilder builds.
            /// </summary>
            protected override Type GetRowType() => typeof(TRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder poBuilder)
            {
                // The row constructors are internal, hence NonPublic; every row class needs a
                // constructor taking exactly one DataRowBuilder, or CreateInstance throws
                // MissingMethodException.
                return (DataRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { poBuilder }, null);
            }
        }

        public class cRow : DataRow
        {
            internal cRow(DataRowBuilder poBuilder) : base(poBuilder) { }

            /// <summary>
            /// Throws StrongTypingException when the column holds DBNull.
            /// </summary>
            protected T Get<T>([CallerMemberName] string ptColumn = null)
            {
                // CallerMemberName fills ptColumn with the calling property's name, so ID =>
                // Get<string>() reads column ID. DBNull is not a T, so the pattern fails and the
                // exception below is thrown.
                if (this[ptColumn] is T loValue)
                {
                    return loValue;
                }
                throw new StrongTypingException("The value for column '" + ptColumn + "' in table '" + this.Table.TableName + "' is DBNull.", null);
            }
        }

        #endregion

        #region Tables

        public class T_SETTINGSDataTable : aTable<T_SETTINGSRow> { }
        public class T_USERDataTable : aTable<T_USERRow> { }
        public class T_AUTHDataTable : aTable<T_AUTHRow> { }
        public class T_PATIENTDataTable : aTable<T_PATIENTRow> { }
        public class T_USER_PATIENT_MAPPINGDataTable : aTable<T_USER_PATIENT_MAPPINGRow> { }
        public class T_USER_CONFIRMATIONDataTable : aTable<T_USER_CONFIRMATIONRow> { }
        public class T_VERSIONDataTable : aTable<T_VERSIONRow> { }
        public class T_VERSION_INFODataTable : aTable<T_VERSION_INFORow> { }
        public class T_USER_PENDING_INVITATIONDataTable : aTable<T_USER_PENDING_INVITATIONRow> { }
        /// <summary>
        /// These tables get all their columns from the filling query, and since cRow has no public
        /// column properties their values are read through the DataRow indexer.
        /// </summary>
        public class T_PLATFORMDataTable : aTable<cRow> { }
        public class T_DISTRIBUTORDataTable : aTable<cRow> { }
        public class T_FEATURE_COUNTRYDataTable : aTable<cRow> { }
        public class T_G6_COMPATIBLE_COUNTRYDataTable : aTable<cRow> { }
        public class T_G6_COMPATIBLE_DEVICEDataTable : aTable<cRow> { }

        #endregion

        #region Rows

        public class T_SETTINGSRow : cRow
        {
            internal T_SETTINGSRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public string VALUE => Get<string>();
        }

        public class T_USERRow : cRow
        {
            internal T_USERRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public string ID => Get<string>();
            public string LOGIN => Get<string>();
            public string PASSWORD => Get<string>();
            public string SALT => Get<string>();
            public int ROUNDS => Get<int>();
            public string METHOD => Get<string>();
            public string EMAIL => Get<string>();
            public string NEW_EMAIL => Get<string>();
            public string PHONE => Get<string>();
            public string FIRST_NAME => Get<string>();
            public string LAST_NAME => Get<string>();
            public DateTime BIRTH_DATE => Get<DateTime>();
            public string COUNTRY => Get<string>();
            public int STATUS => Get<int>();
            public decimal ROLE_ID => Get<decimal>();
            public bool ACCEPTED_PRIVACY_2018 => Get<bool>();
            /// <summary>
            /// Only these three columns have a null test; reading one of them while it is DBNull
            /// throws, so test first.
            /// </summary>
            public bool IsBIRTH_DATENull() => IsNull("BIRTH_DATE");
            public bool IsCOUNTRYNull() => IsNull("COUNTRY");
            public bool IsNEW_EMAILNull() => IsNull("NEW_EMAIL");
        }

        public class T_AUTHRow : cRow
        {
            internal T_AUTHRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public string USER_ID => Get<string>();
            public bool ACTIVE => Get<bool>();
        }

        public class T_PATIENTRow : cRow
        {
            internal T_PATIENTRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public string ID => Get<string>();
            public string FIRST_NAME => Get<string>();
            public string LAST_NAME => Get<string>();
            public DateTime BIRTH_DATE => Get<DateTime>();
            public string OWNER_ID => Get<string>();
            /// <summary>
            /// A birth date passed as null to T_PATIENTTableAdapter.Insert or
            /// UpdateNameAndBirthDate is stored as NULL, which IsBIRTH_DATENull reports.
            /// </summary>
            public bool IsFIRST_NAMENull() => IsNull("FIRST_NAME");
            public bool IsLAST_NAMENull() => IsNull("LAST_NAME");
            public bool IsBIRTH_DATENull() => IsNull("BIRTH_DATE");
            public bool IsOWNER_IDNull() => IsNull("OWNER_ID");
        }

        public class T_USER_PATIENT_MAPPINGRow : cRow
        {
            internal T_USER_PATIENT_MAPPINGRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public decimal ID => Get<decimal>();
            public string USER_ID => Get<string>();
            public string PATIENT_ID => Get<string>();
            /// <summary>
            /// ACCESS holds eUserAccess and STATE holds eUserPatientMappingState values as shorts,
            /// written by T_USER_PATIENT_MAPPINGTableAdapter with (short) casts.
            /// </summary>
            public short ACCESS => Get<short>();
            public short STATE => Get<short>();
            public string INVITING_PATIENT_ID => Get<string>();
        }

        public class T_USER_CONFIRMATIONRow : cRow
        {
            internal T_USER_CONFIRMATIONRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public decimal ID => Get<decimal>();
            public string USER_ID => Get<string>();
            public string TOKEN => Get<string>();
            public int ACTION => Get<int>();
        }

        public class T_VERSIONRow : cRow
        {
            internal T_VERSIONRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public int ID => Get<int>();
            public string FILE_VERSION => Get<string>();
        }

        public class T_VERSION_INFORow : cRow
        {
            internal T_VERSION_INFORow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public string INFO => Get<string>();
        }

        public class T_USER_PENDING_INVITATIONRow : cRow
        {
            internal T_USER_PENDING_INVITATIONRow(DataRowBuilder poBuilder) : base(poBuilder) { }
            public decimal ID => Get<decimal>();
            public string USER_ID => Get<string>();
            public string INVITING_PATIENT_ID => Get<string>();
        }

        #endregion
    }
}
