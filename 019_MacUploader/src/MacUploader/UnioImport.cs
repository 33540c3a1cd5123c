/*
 * Reads a connected Unio device through natively linked functions, joins the replies into one
 * string and uploads it for the selected patient. ImportData is the entry point. It calls
 * ReadUnio, which prepares the native side through the getImporter singleton and then runs the
 * queries in a fixed order. Each query fills a native buffer that getData exposes, and the text is
 * copied out with Marshal.PtrToStringAnsi right after the call. The upload blocks on a
 * ManualResetEventSlim, and the finally block releases the device and clears the singleton, so the
 * next import prepares the native side again.
 */
using MacUploader.Unio.Exceptions;
using Valrolin.mylife.Core.AppLanguage;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using System.Text;
using System.Threading.Tasks;

namespace MacUploader
{
    /// <summary>
    /// Holds a status and an exception from the constructor; the model name, meter ID, firmware and
    /// records stay null until SetImportDate is called.
    /// </summary>
    public class cUnioImportResult
    {

        public enum eUnioImportResult
        {
            SUCCESSFUL,
            NOT_SUCCESSFUL
        }

        public cUnioImportResult(eUnioImportResult peImportStatus, Exception poUnioException)
        {
            this.ImportStatus = peImportStatus;
            this.UnioException = poUnioException;
        }

        /// <summary>
        /// Unlike the other properties, the status has a public setter, so it can change after
        /// construction.
        /// </summary>
        public eUnioImportResult ImportStatus { get; set; }

        public Exception UnioException { get; private set; }

        public char[] ModelName{ get; private set; }

        public char[] MeterID {get; private set; }

        public char[] FirmwareVersion { get; private set; }

        public System.Collections.ArrayList Records { get; private set; }

        /// <summary>
        /// Sets all four device fields in one call; it does not check the values, so nulls are
        /// stored as given.
        /// </summary>
        public void SetImportDate(char[] loModelName, char[] loMeterID, 
            char[] loFirmwareVersion, System.Collections.ArrayList loRecords)
        {
            this.ModelName = loModelName;
            this.MeterID = loMeterID;
            this.FirmwareVersion = loFirmwareVersion;
            this.Records = loRecords;
        }

    }

    /// <summary>
    /// Immutable outcome of ImportData: the exception is null on success and holds the caught
    /// exception on failure.
    /// </summary>
    public class cPumpImportResult
    {
        public enum ePumpImportResult
        {
            SUCCESSFUL,
            NOT_SUCCESSFUL
        }

        public cPumpImportResult(ePumpImportResult peImportResult, Exception poException)
        {
            this.ImportResult = peImportResult;
            this.Exception = poException;
        }

        public ePumpImportResult ImportResult { get; private set; }

        public Exception Exception { get; private set; }
    }

    public class cUnioImport
    {
#region fields

        /// <summary>
        /// Updated by ReadRecordCount: the device's count on success, 0 when the native call fails.
        /// </summary>
        private int miRecordCount;
        /// <summary>
        /// Shared singleton; getImporter creates it and ReleaseUnioDevice sets it back to null.
        /// </summary>
        private static cUnioImport moInstance;
        /// <summary>
        /// Static, so the stored device number is shared by every instance and outlives
        /// ReleaseUnioDevice.
        /// </summary>
        private static String mtCurrentDeviceNr;

        private System.ComponentModel.AsyncCompletedEventArgs moServerArguments;

#endregion

#region unio_native_code

        /// <summary>
        /// Every native call here reports failure with a negative return value; the C# wrappers
        /// turn that into a cUnioException carrying the code.
        /// </summary>
        [DllImport("__Internal", EntryPoint="prepareValrolinUnio")]
        private static extern int prepareValrolinUnio();

        [DllImport("__Internal", EntryPoint="queryModelName")]
        private static extern int queryModelName([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);
       
        [DllImport("__Internal", EntryPoint="queryFirmwareVersion")]
        private static extern int queryFirmwareVersion([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        [DllImport("__Internal", EntryPoint="queryMeterID")]
        private static extern int queryMeterID([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        [DllImport("__Internal", EntryPoint="enableReadMeterStatus")]
        private static extern int enableReadMeterStatus([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        [DllImport("__Internal", EntryPoint="readMeterStatusByte1")]
        private static extern int readMeterStatusByte1([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        [DllImport("__Internal", EntryPoint="readMeterStatusByte2")]
        private static extern int readMeterStatusByte2([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        [DllImport("__Internal", EntryPoint="readMeterDateTime")]
        private static extern int readMeterDateTime([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);

        /// <summary>
        /// Here a non-negative return value is the record count itself, not only a status.
        /// </summary>
        [DllImport("__Internal", EntryPoint="readRecordCount")]
        private static extern int readRecordCount([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer);   

        /// <summary>
        /// The index is passed by value; the record text comes back through getData, not through
        /// the buffer.
        /// </summary>
        [DllImport("__Internal", EntryPoint="readRecordAt")]
        private static extern int readRecordAt([MarshalAs(UnmanagedType.LPArray, SizeConst=64)]Char[] buffer, int index);   

        [DllImport("__Internal", EntryPoint="releaseUnio")]
        private static extern void releaseUnio();




        /*
         * In OSX the native code must be linked statically with the application.
         * To read the buffered result we use a workaround. Method returns a pointer to the 
         * buffered result. With Marshal.PtrToStringAnsi we convert the Ptr into a string.
         * 
         * This is better than memcpy(public_buffer, data, 64);
         * because multithreading support. Otherwise we should organize
         * easy ressource-locking.
         */
        [DllImport("__Internal", EntryPoint="getData", CallingConvention=CallingConvention.Cdecl)]
        private static extern IntPtr getData();


        /*
          * Singleton getInstance method. 
          * just for safety
          */
        public static cUnioImport getImporter()
        {
            // Only a newly created instance runs prepareValrolinUnio; an existing one returns at
            // once without preparing again.
            if (cUnioImport.moInstance == null)
            {
                moInstance = new cUnioImport();
            }
            else
            {
                return moInstance;
            }
            // The preparation runs only on the path that just created the instance.
            Int32 liError = prepareValrolinUnio();
            if (liError < 0)
            {
                // Clearing the field on failure means the next getImporter call creates a new
                // instance and tries to prepare again.
                moInstance = null;
                Util.WriteToFile("cUnioImport =" + liError);
                throw new cUnioException(cUnioException.ErrorSubject.PREPARE_UNIO, liError);
            }
            else
            {
                return moInstance;
            }
        }

        /*
        * The method returns the model name of  the connected unio device.
        * The buffer should store  a maximum of 64 bytes.
        */
        private String QueryModelName()
        {
            // The buffer satisfies the native signature, but the result is read through getData;
            // the same pattern repeats in the other query wrappers.
            Char[] lcBuffer = new Char[64];
            Int32 liError = queryModelName(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.QUERY_MODEL_NAME,
                    liError);
            }
            else
            {
                // getData must be read right after the query, before any other native call
                // replaces the buffered result.
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
        * Method returns the firmware version of the connected unio device.
        */
        private String QueryFirmwareVersion()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = queryFirmwareVersion(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.QUERY_FIRM_WARE_VERSION,
                    liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
        * Method returns serial number. Contains also seperaters! 
        * e.g. S/N=10700223
        */
        private String QueryMeterID()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = queryMeterID(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.QUERY_METER_ID, liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
        * Method returns serial number. Without setpaarators !!!!
        * e.g. 10700223_
        */
        private String RealQueryMeterID()
        {
            String ltMeterId = this.QueryMeterID();
            // Drops the first five characters and the last two. A result shorter than 7 characters
            // makes len negative, and Substring then throws ArgumentOutOfRangeException.
            int len = ltMeterId.Length - 7;
            return ltMeterId.Substring(5, len);
        }

        private String RealQueryMeterIDWithTag()
        {
            String ltMeterId = this.QueryMeterID();
            // Keeps the prefix and drops only the last two characters; a result shorter than 2
            // characters throws.
            int len = ltMeterId.Length - 2;
            return ltMeterId.Substring(0, len);
        }

        private String EnableReadMeterStatus()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = enableReadMeterStatus(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.ENABLE_READ_METER_STATUS,
                    liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
         * Returns the current settings of the pump. Maybe required for decoding special events.
         */
        private String ReadMeterStatusByteFirst()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = readMeterStatusByte1(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.ENABLE_READ_METER_STATUS,
                    liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
         * Returns the current settings of the pump. Maybe required for decoding special events.
         */
        private String ReadMeterStatusByteSecond()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = readMeterStatusByte2(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.ENABLE_READ_METER_STATUS,
                    liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        private String ReadMeterDateTime()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = readMeterDateTime(lcBuffer);
            if (liError < 0)
            {
                throw new cUnioException(cUnioException.ErrorSubject.READ_METER_DATETIME,
                    liError);
            }
            else
            {
                return Marshal.PtrToStringAnsi(getData());
            }
        }

        /*
         * This method returns the count number of records which the current Unio device has stored.
         * Please notice that the record at index 0 (zero) is not stored.
         */
        private Int32 ReadRecordCount()
        {
            Char[] lcBuffer = new Char[64];
            Int32 liError = readRecordCount(lcBuffer);
            if (liError < 0)
            {
                // Reset before throwing so the field never keeps a count from an earlier device.
                this.miRecordCount = 0;
                throw new cUnioException(cUnioException.ErrorSubject.READ_RECORD_COUNT,
                    liError);
            }
            else
            {
                // The same value is stored and returned, so ReadUnio's loop can rely on the return
                // value alone.
                this.miRecordCount = liError;
                return liError;
            }
        }
        /*
         * This method returns a particluar record. 
         * Attention. Never ask for the index=0. 
         * Please observer the return value of the ReadRecordCount method.
         */
        private String ReadRecord(Int32 piIndex)
        {
            char[] lcBuffer = new char[64];
            // For an index of 0 or below, no native read happens, and getData returns whatever the
            // previous native call left there.
            if (piIndex > 0)
            {
                Int32 liError = readRecordAt(lcBuffer, piIndex);
                if (liError < 0)
                {
                    throw new cUnioException(cUnioException.ErrorSubject.READ_RECORDS,
                       liError);
                }
            }
            return Marshal.PtrToStringAnsi(getData());

        }


        /*
         * After all queues are performed you should call this method to release the connection to the pen device.
         */
        public void ReleaseUnioDevice()
        {
            // releaseUnio is only called after a successful getImporter; the singleton is cleared
            // either way.
            if (cUnioImport.moInstance != null)
            {
                releaseUnio();
            }
            cUnioImport.moInstance = null;
        }

        public void getRealUnioId()
        {
            // Stores the meter ID without its prefix in the shared static field that
            // getCurrentDeviceNr reads.
            string RealID = this.RealQueryMeterID();
            this.setCurrentDeviceNr(RealID);
        }

        /*
         * This Method will return the complete record as string.
         */
        public String ReadUnio()
        {   
            // The return value is ignored; the call only makes sure the native side is prepared
            // and throws if preparation fails.
            getImporter();
            String pen = QueryModelName();//ModelName                 PreBlock		9 Byte
            pen = pen + QueryFirmwareVersion();//Firmware Version      PreBlock		8 Byte
            // "XXXX" is appended right after the meter ID, and the result becomes part of the
            // uploaded string.
            pen = pen + this.RealQueryMeterIDWithTag() + "XXXX"; ;//SerialNumber   PreBlock		8 Byte
            pen = pen + this.EnableReadMeterStatus();//Enable Read		    PostBlock		15 Byte
            pen = pen + this.ReadMeterStatusByteFirst();//MeterStatus		PostBlock		64 Byte
            pen = pen + this.ReadMeterStatusByteSecond();//MeterStatus		PostBlock		64 Byte
            pen = pen + this.ReadMeterDateTime();//MeterDate		            PostBlock		64 Byte
            // A cUnioException from any step up to here leaves the method without a partial
            // string.
            Int32 count = this.ReadRecordCount();
            // Starts at 1 because index 0 holds no record, and stops below count. For example,
            // count = 4 reads records 1, 2 and 3.
            for (Int32 i = 1; i < count; ++i)
            {
                pen = pen + this.ReadRecord(i);
                // This calls ReadRecord a second time for the console output, so each record is
                // read from the device twice.
                Console.WriteLine("ReadRecord ="+ i + " " + this.ReadRecord(i));	//Records
            }
            return pen;
        }

        public static String GetAsciiString(byte[] paString)
        {
            // Find first 0
            var lsString = paString;
            // Returns the bytes before the first zero, decoded as UTF-8; for example {0x41, 0x42,
            // 0, 0x43} gives "AB". With no zero byte it returns null.
            var liNullIndex = Array.IndexOf(lsString, (byte)0);

            // If binary data - dont return
            if (liNullIndex < 0) return null;

            // Get to 0 from 0
            return Encoding.UTF8.GetString(lsString, 0, liNullIndex);
        }

        public void setCurrentDeviceNr(String ptCurrentDeviceNr)
        {
            // Writes the static field, so the value is seen through every instance.
            cUnioImport.mtCurrentDeviceNr = ptCurrentDeviceNr;
        }

        public String getCurrentDeviceNr()
        {
            return cUnioImport.mtCurrentDeviceNr;
        }

#endregion

        /// <summary>
        /// There is no await here, so the device read and the blocking upload run on the caller's
        /// thread before the finished task is returned.
        /// </summary>
        public async Task<cPumpImportResult> ImportData()
        {
            // Starts out as success; only the catch blocks replace it.
            cPumpImportResult loPumpImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.SUCCESSFUL, null);

            //set the locale for the unio import
            MylifeTranslation.Culture = cSettings.Instance.CurrentCultureInfo;

            try
            {
                    String pen = this.ReadUnio();
                    // The event is handed to SendUnioDataAsync, and Wait blocks until that call
                    // sets it; if it is never set, the thread waits forever.
                    System.Threading.ManualResetEventSlim loUploadDone = new System.Threading.ManualResetEventSlim();
                    cSyncServices.Instance.SendUnioDataAsync(cUIPatientService.Instance.SelectedPatient.PatientId, pen, cSyncServices.Instance.AuthUser.AuthToken, loUploadDone);
                    loUploadDone.Wait();
                
                // Checked only after Wait returns, so the flag reflects this upload; the plain
                // Exception thrown here goes to the second catch.
                if(cSyncServices.Instance.ServerError){
                    throw new System.Exception(MylifeTranslation.SyncFailedMac);
                }

            }
            catch (cUnioException loUnioException)
            {
                // Device errors are caught first so their specific type is kept in the result;
                // anything else is caught by the general handler below.
                loPumpImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, loUnioException);
                Util.WriteToFile("UnioImport = " + loUnioException.StackTrace + "Message = " + loUnioException.Message);
            }
            catch (Exception e)
            {
                loPumpImportResult = new cPumpImportResult(cPumpImportResult.ePumpImportResult.NOT_SUCCESSFUL, e);
                Util.WriteToFile("UnioImport = " + e.StackTrace + "Message = " + e.Message);
            }
            finally
            {
                // Runs on success and on failure, so the native connection is released and the
                // singleton cleared in both cases.
                this.ReleaseUnioDevice();
            }

            return loPumpImportResult;
        }
    }
}
