/*
 * Appends indented, brace-marked trace text to one log file. Log creates the instance lazily; the
 * constructor registers itself as Log and opens a writer. Each Write formats text through
 * ProcessText, where a static nesting counter sets the tab indentation. A write with pbIsEnd false
 * opens a "Name : {" block and indents later lines, and one with pbIsEnd true closes it and steps
 * back. StWriter and the two-argument Write send errors to aLogger instead of throwing.
 */
using System;
using System.IO;

using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services
{
    public class cTracer
    {
        public static StreamWriter moLogWriter;
        String mtFreeSpace = "\t";
        public static Int16 msClassCounter;
        public static cTracer log;
        /// <summary>
        /// The constructor assigns itself to log, so new cTracer() fills it without storing the
        /// result. Any later construction replaces the shared instance.
        /// </summary>
        public static cTracer Log   // the static property
        {
            get
            {
                if (log == null)
                {
                    new cTracer();
                }

                return log;
            }
            set
            {
                log = value;
            }
        }

        public cTracer()
        {

            Log = this;
            try
            {

                // Appends to an existing file; otherwise the file is created.
                if (new FileInfo(cManufacturerConstants.SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION).Exists == true)
                {

                    moLogWriter = new StreamWriter(cManufacturerConstants.SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION, true);
                }
                else
                {
                    moLogWriter = new StreamWriter(cManufacturerConstants.SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION);
                }

            }
            catch (Exception e) { Valrolin.mylife.Core.Logging.aLogger.LogException(this, e); }
        }
        public void Write(String ptLogToWrite)
        {
            Write(ptLogToWrite, null);

        }

        /// <summary>
        /// A null type shows "_" as the name. At counter 1, Write("hi") gives "\n\t\thi    \n\t} _
        /// ;\n" and leaves the counter unchanged.
        /// </summary>
        public void Write(String ptLogToWrite, Type poType)
        {
            try
            {
                String ptToWrite = "";

                if (poType == null)
                {
                    ptToWrite = ProcessText("_", ptLogToWrite);
                }
                else
                {
                    ptToWrite = ProcessText(poType.FullName, ptLogToWrite);
                }


                StWriter(ptToWrite);

            }
            catch (Exception e) { Valrolin.mylife.Core.Logging.aLogger.LogException(GetType(),  e, "Write failed,"); }
        }



        public void Write(String ptLogToWrite, Boolean pbIsEnd)
        {
            Write(ptLogToWrite, null, pbIsEnd);
        }
        public void Write(String ptLogToWrite, Type poType, Boolean pbIsEnd)
        {

            String ptToWrite = "";
            if (poType != null)
            {
                ptToWrite = ProcessText(poType.FullName, ptLogToWrite, pbIsEnd) + "";
            }
            else
            {
                // Only the type-less variant gets a leading newline.
                ptToWrite = "\n" + ProcessText("_", ptLogToWrite, pbIsEnd);
            }
            StWriter(ptToWrite);
        }

        /// <summary>
        /// Opens a fresh append-mode writer on every call and closes it at once, so each entry
        /// reaches the file before returning. If opening fails, the catch retries on the previous
        /// writer, and a failure there is logged as well.
        /// </summary>
        public void StWriter(String ptlog)
        {
            try
            {

                moLogWriter = new StreamWriter(cManufacturerConstants.SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION, true);
                if (moLogWriter == null)
                {
                    moLogWriter = new StreamWriter(cManufacturerConstants.SOFTWARE_DATAUPLOADER_TRACER_LOG_FILE_LOCATION, true);
                }
                moLogWriter.WriteLine(ptlog);
                moLogWriter.Close();

            }
            catch (Exception e)
            {
                try
                {
                    moLogWriter.WriteLine(ptlog);
                    moLogWriter.Close();
                    Valrolin.mylife.Core.Logging.aLogger.LogException(GetType(), e, "Write failed,");
                }
                catch (Exception er) { Valrolin.mylife.Core.Logging.aLogger.LogException(GetType(), er, "Write failed,"); }
            }
        }



        /// <summary>
        /// Opening increments the counter before indenting, and closing decrements it after.
        /// Example: at counter 0, opening Foo with "a" gives "\tFoo : { \n\t\ta" and sets the
        /// counter to 1. Closing with "b" then gives "\t\tb    \n\t} Foo ;\n" and brings the
        /// counter back to 0.
        /// </summary>
        public String ProcessText(String ptClassname, String ptText, Boolean pbIsEnd)
        {
            String ptToReturn = "";

            if (pbIsEnd == true)
            {
                ptToReturn = getFreeSpace() + mtFreeSpace + ptText + "    \n" + getFreeSpace() + "} " + ptClassname + " ;\n";

                decreaseClass();
            }
            else
            {
                increaseClass();
                ptToReturn = getFreeSpace() + ptClassname + " : { \n" + getFreeSpace() + mtFreeSpace + ptText;
            }



            return ptToReturn;
        }

        /// <summary>
        /// Emits a closing brace line without opening a block or changing the counter.
        /// </summary>
        public String ProcessText(String ptClassname, String ptText)
        {



            return "\n" + getFreeSpace() + mtFreeSpace + ptText + "    \n" + getFreeSpace() + "} " + ptClassname + " ;\n";
        }


        public String getFreeSpace()
        {

            String puFreespace = "";
            for (int i = 0; i < msClassCounter; i++)
            {
                puFreespace += mtFreeSpace;
            }
            return puFreespace;
        }



        /// <summary>
        /// Clamped at zero, so extra end writes do not drive the indentation negative.
        /// </summary>
        public void decreaseClass()
        {
            msClassCounter--;
            if (msClassCounter<0)
            {
                msClassCounter = 0;
            }
        }


        public void increaseClass()
        {
            msClassCounter++;
        }


    }
}
