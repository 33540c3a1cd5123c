/*
 * Loads a meter configuration INI into a GUID-keyed sorted set of device descriptions, keeping
 * only allowed GUIDs, and reads one device by running its external driver executable. DownloadData
 * writes the command and environment into a temporary properties file and starts the driver with
 * that path. It then polls an alive file the driver keeps recreating and the Success key in the
 * transfer file's [Return] section: 1 means error, 2 cancel and 3 done. A file import without a
 * source first runs a selection step, then imports the chosen file. LoadConfig must run before
 * Device, DeviceArr or DownloadData, since it creates the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.DeviceImport.Exceptions;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.DeviceImport
{
	/*
	===============================================================
	Summary: Manage the mydata Meters Already configured with Info Dorbetia	
	===============================================================
	*/
	public class cDeviceImportDorbetia
	{
		public const int DEVICE_GUID_OMNIPOD = 255;
		public const int DEVICE_GUID_OMNIPOD_MYLIFE = 256;

		/// <summary>
		/// Used as a retry count in mParseImportResults, and each try sleeps one second, so a
		/// transfer file that stays empty or unreadable is waited for about 60 seconds.
		/// </summary>
		const int WAIT_SECONDS_FOR_TRANSFERFILE = 60;


		#region Fields
		/// <summary>
		/// All INI parsing and every file written for the driver use this as the line separator, so
		/// lines split by any other separator don't match the key and section markers.
		/// </summary>
		static readonly string sCrLf = Environment.NewLine;

		int miNumberOfDevices;
		/// <summary>
		/// Keyed by meter GUID, so DeviceArr positions follow ascending GUID order, and a second
		/// meter with an already loaded GUID makes Add throw.
		/// </summary>
		SortedDictionary<int, cDeviceImportDorbetiaDevice> muDevices;


		iApplicationService moAppService = null;
		IExecutionContext moContextUserSettings = null;

		/// <summary>
		/// Set from the Remote key in LoadConfig; when true, mAddNewMeter applies special name and
		/// connection handling to one driver executable, compared by name.
		/// </summary>
		bool mbRemoteSmartPix = false;
		/// <summary>
		/// Comma-separated meter positions that mAddNewMeter compares with the meter index minus
		/// one.
		/// </summary>
		string mtRemoteSmartPixIDs;
		/// <summary>
		/// Passed to every driver run as ExeAliveFile.
		/// </summary>
		string mtApplicationAliveFile;
		string mtDeviceFolder;

        /// <summary>
        /// Static, so StopDeviceImport reaches a download running in any instance; DownloadData
        /// clears it at the start of each call, and its result polling treats a set flag as a
        /// cancel (2).
        /// </summary>
        static bool mbContainerWindowForcefullyClosed = false;

		/// <summary>
		/// DownloadData sets 2 for the selection run and 0 for the import run; mbyCheckForResult
		/// turns Success=2 into an abort exception only when this is 0.
		/// </summary>
		byte mbyDriverCallingMode = 0;   //bei Dateidownload zunächt auf 2 setzen wenn Dateiname nicht gefunden wird


		#endregion
		#region Properties


		#endregion
		#region Private Helpers

		/// <summary>
		/// Returns the whole file, read with the system default encoding, or "" when the file is
		/// missing or any read error occurs, so callers can't tell an absent file from an empty one
		/// and polling loops simply retry.
		/// </summary>
		string mtGetFileContent(string ptFile)
		{
		// The debug log call is wrapped so that a logging failure never stops the read.
		try { aLogger.LogDebug(this.GetType(), " private string mtGetFileContent( String ptFile (" + ptFile + ") ) "); }
                catch (Exception ex) { aLogger.LogException(this, ex); }

		string ltContent = "";
		try
		{
			if (System.IO.File.Exists(ptFile))
			{
                Stream input = new FileStream(ptFile, FileMode.Open, FileAccess.Read);
                TextReader tr = new StreamReader(input, Encoding.Default);
				ltContent = tr.ReadToEnd();
				tr.Close();
                input.Close();
                 
				return ltContent;
			}
			else
			{
				return "";
			}
			
		}
		catch
		{
			return "";
		}

	    }

		/// <summary>
		/// Writes with the system's default encoding, the one mtGetFileContent reads the driver's
		/// own files in, so paths it returns (Result) go back to it unchanged.
		/// </summary>
		void mWriteAsciiFileContent(string ptFile, string ptContent)
		{
		try { aLogger.LogDebug(this.GetType(), " void mWriteAsciiFileContent( String ptFile'" + ptFile + "', String ptContent '" + ptContent + "' ) "); }
                catch (Exception ex) { aLogger.LogException(this, ex); }

            // FileMode.Create truncates an existing file; unlike the reader, this method doesn't
            // catch errors, so they reach the caller.
            Stream stream = new FileStream(ptFile, FileMode.Create, FileAccess.Write);
            TextWriter tw = new StreamWriter(stream, Encoding.Default);
			tw.Write(ptContent);
			tw.Close();
            stream.Close();
	    }

		/// <summary>
		/// Returns the text after the first case-insensitive match of ptStart up to the next
		/// ptEnde, the rest of the string when no end follows, or "" when ptStart is absent.
		/// Example: "x[A]\r\nk=1\r\n[B]" with start "[A]\r\n" and end "\r\n[" yields "k=1".
		/// </summary>
		string mtExtractToken( string ptTemp, string ptStart, string ptEnde )
		{
		  int iStart, iEnd;

            iStart = ptTemp.IndexOf(ptStart, StringComparison.OrdinalIgnoreCase);
			if (iStart >= 0)
			{
                iEnd = ptTemp.IndexOf(ptEnde, iStart + 1, ptTemp.Length - iStart - 1, StringComparison.OrdinalIgnoreCase);
				if (iEnd >= 0)
					return ptTemp.Substring(iStart + ptStart.Length , iEnd - iStart - ptStart.Length);
				else
					return ptTemp.Substring(iStart + ptStart.Length );
			}
			else
				return "";
		}

		/// <summary>
		/// A line break is put before the section text so that the first key also matches the "line
		/// break + key=" pattern, and an empty value counts as missing. Example:
		/// "[Driver]\r\nNumDrivers=2" gives section "\r\nNumDrivers=2" and value "2", while key
		/// "NumMeters" there gives the default. Section and key names match case-insensitively.
		/// </summary>
		string mtLoadIniValue( string ptIniBuffer, string ptSection, string ptKey, string ptDefaultValue = "")
		{
		string ltSection, ltValue;

			ltSection = sCrLf + mtExtractToken( ptIniBuffer, "[" + ptSection + "]" + sCrLf, sCrLf + "[");
			ltValue = mtExtractToken( ltSection , sCrLf + ptKey + "=", sCrLf);
			if (ltValue.Length == 0)
				ltValue = ptDefaultValue;
			return ltValue;
		}


		/// <summary>
		/// Rereads the whole file on each call, so the polling loops in DownloadData and
		/// mbyCheckForResult see the driver's latest write.
		/// </summary>
		protected string mtGetIniString(string ptIniFile, string ptSection, string ptKey, string ptDefaultValue = "")
		{
		string ltFileContent;

			ltFileContent = mtGetFileContent( ptIniFile );
			
			return 	mtLoadIniValue( ltFileContent, ptSection, ptKey,ptDefaultValue);

		}
		string mtGetAllowedDriverGUIDS()
		{

			return "100;101;103;104;107;109;138;140;141;151;156;167;173;174;178;179;180;191;192;207;212;232;256;264;282;285;286;290;294;308;309;310;311;314;318;340;342;358;388;395;396;442" ;

		}

		/// <summary>
		/// Builds one device from a meter line that LoadConfig split on ';' and padded to 19
		/// fields. Field 0 is the GUID, 1 the manufacturer, 2 the name and 16 the connection type;
		/// the other fields hold device properties. Missing fields arrive as null and convert to 0
		/// or false.
		/// </summary>
		void mAddNewMeter(string ptDriverExeName, string ptExeVersion, string ptComPreselection, string [ ] ptTokenDetails, int piMeterIndex)
		{
			cDeviceImportDorbetiaDevice mcDevice;
			
		string ltListOfAllowedGUIDS;

			mcDevice = new cDeviceImportDorbetiaDevice();

			// Semicolons are added around the list and around the GUID so that only whole entries
			// match: GUID 10 looks for ";10;" and isn't found inside ";100;".
			ltListOfAllowedGUIDS = ";" + mtGetAllowedDriverGUIDS() + ";";


			mcDevice.DriverExeName = ptDriverExeName;
			mcDevice.DriverExeVersion = ptExeVersion;
			mcDevice.ComPortPreselectionName = ptComPreselection;

			mcDevice.GUID = Val(ptTokenDetails[0]);
			mcDevice.Manufacturer = ptTokenDetails[1];

			// A GUID outside the list, or 144, returns without adding or counting the meter; an
			// unparsable GUID becomes 0 through Val and is dropped the same way.
			if (ltListOfAllowedGUIDS.IndexOf(";" + mcDevice.GUID + ";") < 0 || ";144;".IndexOf(";" + mcDevice.GUID + ";") >=0)
				return;

			if (mbRemoteSmartPix == true)
			{
				if (ptDriverExeName.ToLower() == "accucheksmartpix")
				{
					// RemoteIDs positions are zero-based against the one-based meter index, and
					// the added commas mark whole entries: with RemoteIDs "1,2,3", meter 3 looks
					// for ",2," and matches.
					if(("," + mtRemoteSmartPixIDs + ",").IndexOf("," + (piMeterIndex-1) + ",") >= 0)
					{
						if (ptTokenDetails[2].IndexOf("(->") >= 0)
						{
							// A name like "Meter A (->X)" keeps the text before the space in front
							// of the marker, "Meter A". The connection is set to Infrared without
							// passing through miTransformConnectionType.
							mcDevice.MeterName = ptTokenDetails[2].Substring(0, ptTokenDetails[2].IndexOf("(->") - 1).Trim();
							mcDevice.ConnectionType = cDeviceImportDorbetiaDevice.eSDConnectionType.Infrared;
						}
						else
						{
							mcDevice.MeterName = ptTokenDetails[2];
							// In this branch the driver's connection type is used as given,
							// without the USB remapping that the other branches apply.
							mcDevice.ConnectionType = (cDeviceImportDorbetiaDevice.eSDConnectionType)Val(ptTokenDetails[16]);
						}
					}
					else
					{
						mcDevice.MeterName = ptTokenDetails[2];
						mcDevice.ConnectionType = (cDeviceImportDorbetiaDevice.eSDConnectionType)Val(ptTokenDetails[16]);
						mcDevice.ConnectionType = miTransformConnectionType(mcDevice.ConnectionType, mcDevice.GUID);
					}
						
							
				}
				else
				{
					mcDevice.MeterName = ptTokenDetails[2];
					mcDevice.ConnectionType = (cDeviceImportDorbetiaDevice.eSDConnectionType)Val(ptTokenDetails[16]);
					mcDevice.ConnectionType = miTransformConnectionType(mcDevice.ConnectionType, mcDevice.GUID);
				}

					
			}
			else
			{
				mcDevice.MeterName = ptTokenDetails[2];
				mcDevice.ConnectionType = (cDeviceImportDorbetiaDevice.eSDConnectionType)Val(ptTokenDetails[16]);
				mcDevice.ConnectionType = miTransformConnectionType(mcDevice.ConnectionType, mcDevice.GUID);
			}


			// The comparison is case-insensitive, so "PURA" is renamed as well.
			if( mcDevice.MeterName.ToLower().Equals("pura"))
			{
				mcDevice.MeterName = "mylife Pura";
			}

			// Val, mbcBool and mscSingleSafe return 0 or false for null or unparsable fields, so a
			// short meter line still yields a device.
			mcDevice.BloodSampleSize = mscSingleSafe(ptTokenDetails[3]);
			mcDevice.HasDiary = mbcBool(ptTokenDetails[4]);
			mcDevice.HighValue = Val(ptTokenDetails[5]);
			mcDevice.LowValue = Val(ptTokenDetails[6]);
			mcDevice.MeterDisplayCom = ptTokenDetails[7];
			mcDevice.MeterType = (cDeviceImportDorbetiaDevice.eSDMeterType)Val(ptTokenDetails[8]);
			mcDevice.PlasmaCalibration = mbcBool(ptTokenDetails[9]);
			mcDevice.SizeOfMemory = Val(ptTokenDetails[10]);
			mcDevice.TimeForMeasuring = Val(ptTokenDetails[11]);
			mcDevice.WithoutStripCoding = mbcBool(ptTokenDetails[14]);
			mcDevice.Talking = mbcBool(ptTokenDetails[15]);
			mcDevice.USB2SerialAdapterAllowed = mbcBool(ptTokenDetails[17]);
			mcDevice.HasMoreSettings = mbcBool(ptTokenDetails[18]);
			mcDevice.MeterIndex = piMeterIndex;
			// The count rises only after Add succeeds, so it stays equal to the number of stored
			// devices; a duplicate GUID throws out of LoadConfig.
			this.muDevices.Add(mcDevice.GUID, mcDevice);
			this.miNumberOfDevices = this.miNumberOfDevices + 1;

		}

		/// <summary>
		/// Parses a signed decimal that may use '.' or ',' and carry trailing text. The sign is
		/// removed first, and the separator position is taken before trailing non-digits are cut.
		/// Integer and fraction parts are then joined by hand, so the separator doesn't depend on
		/// culture. Example: "-1,5 mg" gives sign -1, separator at 1 and text cut to "1,5", so the
		/// result is -(1 + 5/10) = -1.5. Null or empty gives 0.
		/// </summary>
		public static float	mscSingleSafe( string ptWert)			
		{
		int i;
		double ldWert;
		short liZahl;

			 if( ptWert == null || ptWert.Length == 0 )
				return 0;

			ptWert = ptWert.Trim();
			if( ptWert.StartsWith( "-" ) )
			{
				ldWert = -1;
				ptWert = ptWert.Substring( 1, ptWert.Length-1 ).Trim();
			}
			else
				ldWert = 1;


			i = ptWert.IndexOf( "." );
			if( i <= 0 )
				i = ptWert.IndexOf( "," );


			// Each pass drops the last character while it isn't a digit; a string with no digits
			// ends empty.
			while( ptWert.Length > 0 && Int16.TryParse( ptWert.Substring( ptWert.Length-1, 1 ), out liZahl ) == false )
			{
				ptWert = ptWert.Substring( 0, ptWert.Length-1 );
				if (ptWert.Length == 0)
					break;
			}

				
		

			if( i > 0 )
				return (float )(ldWert * ( System.Convert.ToDouble( ptWert.Substring( 0, i ) ) + System.Convert.ToDouble( ptWert.Substring( i+1 ) ) / Math.Pow( 10, ptWert.Substring( i+1 ).Length ) ) );
			else
				return (float)(ldWert * System.Convert.ToDouble( ptWert ) );
		}

		
		/// <summary>
		/// True for "1", "-1", "true", "wahr", "ja" and "yes" in any case, and for any other
		/// nonzero integer such as "2"; false for null, "0" and any other text.
		/// </summary>
		public static bool mbcBool( string ptBool)			
		{
		int li=0;

			if( ptBool == null )
				return false;

			ptBool = ptBool.ToLower();
			if( ptBool == "1" || ptBool == "-1" || ptBool == "true" || ptBool == "wahr" || ptBool == "ja" || ptBool == "yes" || ( Int32.TryParse(ptBool, out li ) && li != 0))
				return true;
			else
				return false;

		}


		/// <summary>
		/// Maps USB to USB2Serial for GUIDs above 300 and for the GUIDs listed below. Every other
		/// type, and USB for any other GUID, is returned unchanged. Example: USB with 290 becomes
		/// USB2Serial, while USB with 300 stays USB.
		/// </summary>
		cDeviceImportDorbetiaDevice.eSDConnectionType miTransformConnectionType(cDeviceImportDorbetiaDevice.eSDConnectionType piConnectionType, int piGUID )
		{
			// sind 'die Guids in DriverManager_lib.dpr

			if ( piConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.USB ) //bei USB-Treiberdemos wird aktuell immer insgemein "USB" zurückgegeben, welcher aber dann vom Treiber nicht unterstützt.
				//Daher für als Übergangslösung für bestimmte GUIDs als SerialUSB Adapter behandeln.
			{
				if (piGUID > 300)
				{
					return cDeviceImportDorbetiaDevice.eSDConnectionType.USB2Serial;
				}
				else
				{
					switch (piGUID)
					{
						case 128://AccuChek Advantage
						case 129://AccuChek Compact
						case 130://AccuChek Pocket Compact
						case 131://AccuChek Pocket Compact Plus
						case 132://AccuChek Pocket Go
						case 133://AccuChek Pocket Go II
						case 163://Happyuser ????
						case 164://Happyuser ????
						case 173://AccessAdvantage
						case 174://AccessCompact
						case 196://Accutrend ?????
						case 197://Accutrend ?????
						case 198://Accutrend ?????
						case 209://Freestyle InsuLinx
						case 213://Precision Xpress
						case 215://GlucoMenLingo
						case 238://Freestyle Mini
						case 282://Care Sens Air
						case 289://FreeStyle Lite
						case 290://FreeStyle Libre
						case 291://FreeStyle Libre 1.5
						case 292://FreeStyle Libre 2
						case 293://FreeStyle Libre US
						case 298://BD Logic
						case 299://BD Logic HCP Duo2 Mode
							return cDeviceImportDorbetiaDevice.eSDConnectionType.USB2Serial;
						default:
							return piConnectionType;
					}
				}
            }
			else
				return piConnectionType;
		}


		// Get the language of the context user
		protected virtual string GetLanguage()
		{
			// Virtual, so a derived class can supply the language; this base version needs the
			// execution context passed to the constructor.
			return moContextUserSettings.LanguageService.CurrentLanguage.Name;
		}

		/// <summary>
		/// Writes a [Properties] section with the application and user data directories, time
		/// format, language and glucose unit. It appends the caller's lines to the same section and
		/// returns the temp file path that DownloadData hands to the driver as its only argument.
		/// </summary>
		string mtGetPropertyBagFile(string ptProperties)
		{
		string ltFileName = "";
		string ltContent = "";
		string ltLanguage = GetLanguage();

		 
			// Every line ends in sCrLf, so the appended command lines continue the section instead
			// of joining the last value.
			ltContent = "[Properties]" + sCrLf + 
				"AppDir=" + mtPfad(moAppService.GetApplicationExecutionPath()) + sCrLf + 					
				"LanguageDir=" + cCommonContants.LOCAL_APPLICATION_DATA_PATH + @"\Driver\" + sCrLf + 
				"ConfigDir=" + this.mtDeviceFolder + @"\cfg\" + sCrLf + 
				"AppDataDir=" + this.mtPfad(moAppService.GetCurrentUserApplicationDataPath()) + sCrLf + 
				"PatientDataDir=" + this.mtPfad(moAppService.GetCurrentUserApplicationDataPath()) + sCrLf + 
                "AmPm=" + moContextUserSettings.GetUserPreferences().PreferredTimeFormat.ToString() + sCrLf + 
                "Language=" + ltLanguage + sCrLf + 
				"Dongle=0" + sCrLf +
				"Blind=0" + sCrLf + 
				"Einheit=" + moContextUserSettings.GetUserPreferences().PreferredBloodGlucoseUnit.GetTranslation() + sCrLf + 
				"ColFromR=237" + sCrLf +
				"ColFromG=233" + sCrLf + 
				"ColFromB=224" + sCrLf + 		
				"ColTilR=237" + sCrLf + 		//Farben der bis-Eingabefelder
				"ColTilG=233" + sCrLf + 
				"ColTilB=224" + sCrLf + 		
				"UseSystemButton=1" + sCrLf +
				"UseSystemButtonGS=1" + sCrLf +
				"Echo=" + false.ToString() + sCrLf;

			if (ptProperties.Length > 0)
				ltContent = ltContent + ptProperties;

			ltFileName = moAppService.GetTempFileNameWithAutoDeletion(false);

			mWriteAsciiFileContent(ltFileName, ltContent);

            return ltFileName;

		}




		/// <summary>
		/// Swallows any error, so a file that is locked or already gone leaves the caller's flow
		/// unchanged.
		/// </summary>
		static void mDeleteIfExists( string ptFile )
		{
			try 
			{
				System.IO.File.Delete( ptFile );
			}
			catch { }
		}
 



		/// <summary>
		/// Puts quotes around a path that contains a space, so that Process.Start treats it as a
		/// single executable path or argument.
		/// </summary>
		string mtPfadMitLeerzeichen( string ptPfad )
		{
			if( ptPfad.IndexOf( ' ' ) >= 0 )
				return "\"" + ptPfad + "\"";
			else
				return ptPfad;

		}


		/// <summary>
		/// Appends a backslash unless the path already ends in one, so "C:\Dev" becomes "C:\Dev\"
		/// and file names can be joined directly.
		/// </summary>
		string mtPfad( string ptPfad )
		{

			if( ptPfad.Substring( ptPfad.Length-1,1 ) == @"\" )
				return ptPfad;
			else
				return ptPfad + @"\";

		}

		/// <summary>
		/// Any parse failure, including null, empty, non-numeric or out-of-range text, gives 0, so
		/// callers treat 0 as both a real zero and "no value".
		/// </summary>
		int Val(string ptNumericValue)
		{
			try
			{
				return Int32.Parse( ptNumericValue);
			}
			catch 
			{
				return 0;
			}
		}


		/// <summary>
		/// With pbSleep the thread blocks; otherwise it loops calling DoEvents so that the UI keeps
		/// responding. Elapsed time is compared in whole seconds, so a non-sleeping wait of 0.5
		/// lasts until a full second has passed.
		/// </summary>
		void mWaitSeconds(float psSeconds, bool pbSleep )
		{
           	long lastticks = Environment.TickCount;

			if( pbSleep == true )
			{
				Thread.Sleep((int)(psSeconds * 1000f));
			}
			else
			{
				while( ( Environment.TickCount - lastticks ) / 1000L < psSeconds )
				{

					moAppService.DoEvents();

				}

			}

		}


		/// <summary>
		/// Deletes the alive file and waits a second to see whether the driver recreates it. If the
		/// driver doesn't, it counts as finished, and when no Success exists yet, this waits one
		/// more second for the transfer file. Once the driver is finished, or when Success is
		/// positive, 1 throws the driver's error text, 2 throws an abort only in mode 0 and 3
		/// returns. Any other value, including a still-missing 0, throws a crash message. A running
		/// driver with no result returns 0, so the caller polls again.
		/// </summary>
		byte mbyCheckForResult( string ptDriverAliveFile, string ptDriverTransferFile )
		{		
		int liReturnVal; 
		bool lbTreiberDemo;

			try
			{

				lbTreiberDemo = false;

				mDeleteIfExists( ptDriverAliveFile );
			

				// Checked right after deletion; the one-second pumped wait that follows gives a
				// running driver time to recreate the file.
				if (System.IO.File.Exists(ptDriverAliveFile) == false )
				{
					mWaitSeconds( 1, false );
					if (System.IO.File.Exists(ptDriverAliveFile) == false )
					{
						lbTreiberDemo = true;
						liReturnVal = Val( mtGetIniString(ptDriverTransferFile, "Return", "Success", ""));
						if (liReturnVal == 0)
						{
							mWaitSeconds( 1, false );
						}
					}
				}

				liReturnVal = Val( mtGetIniString( ptDriverTransferFile, "Return", "Success", "" ));

				if( lbTreiberDemo || ( liReturnVal > 0 ) )
				{
					switch (liReturnVal)
					{
						case 1:
							// The message is the text between "Error=" and the Success=1 line, so
							// it relies on the Error key standing before Success=1.
							throw new Exception(mtExtractToken(mtGetFileContent(ptDriverTransferFile), "Error=", sCrLf + "Success=1"));
						case 2:
							if (mbyDriverCallingMode == 0)
									throw new Exception(MylifeTranslation.DorbetiaDeviceAbort);
							break;
						case 3:
							{
								break;
							}
						default:
							throw new Exception(MylifeTranslation.DorbetiaDeviceCrash);
					}

					mDeleteIfExists( ptDriverAliveFile );
				}


			}
			catch (Exception ex)
			{
				// Every exception here, including the status exceptions thrown above, reaches the
				// caller with this prefix and with the original as inner exception.
				throw new Exception("Internal Error while checking import results: " + ex.Message, ex);
			}

			// When this line is reached, the value is 0, 3, or 2 in selection mode, so the byte
			// cast keeps it intact.
			return (byte)liReturnVal;		
		}

		/// <summary>
		/// Returns the text from piPos to the next line break and moves piPos past the break; a
		/// last line without a break returns the rest and sets piPos to the length. Example:
		/// "ab\r\ncd" from 0 gives "ab" and position 4.
		/// </summary>
		string mtGetZeile(string ptString, ref int piPos)
		{
		int liPosEOL;
		string ltZeile;


			liPosEOL = ptString.IndexOf(sCrLf, piPos);

			if( liPosEOL < 0 )
			{
				ltZeile = ptString.Substring( piPos );
				piPos = ptString.Length;
			}
			else
			{
				ltZeile = ptString.Substring( piPos, liPosEOL - piPos);
				piPos = liPosEOL + sCrLf.Length;
			}

			return ltZeile;
		}

		/// <summary>
		/// Waits for the transfer file and copies the pump settings and mylifeData sections out as
		/// raw text. Each [Data] line with at least three non-empty ';' fields becomes a record
		/// with a timestamp, a type and the remaining text as value. Lines with a type of 0 or less
		/// are dropped, and when no records are left, the method throws.
		/// </summary>
		protected void mParseImportResults(string ptDriverTransferFile, out cDeviceImportMeterData[] puData, out int piNumRecords, out string ptPumpSettings, out string ptMylifeData)
		{
        aLogger.LogDebug(this.GetType(), "  mParseImportResults( String ptDriverTransferFile .... ");

		string ltImportResults = "";
		string[] ltResultLines;
		string[] ltTokenDetails;
		DateTime ldtTimestamp;
		int liDataType;

		int liWaitCounter = 0;

			// All Data
			List<cDeviceImportMeterData> ltData = new List<cDeviceImportMeterData>();

			piNumRecords = 0;

			// mtGetFileContent gives "" while the driver hasn't written or still locks the file,
			// so this retries once a second up to WAIT_SECONDS_FOR_TRANSFERFILE times; the
			// one-second sleep also follows a successful read.
			while (ltImportResults.Length == 0 && liWaitCounter < WAIT_SECONDS_FOR_TRANSFERFILE)
			{
				ltImportResults = mtGetFileContent(ptDriverTransferFile);
				liWaitCounter++;
				mWaitSeconds(1, true);
			}
			if (ltImportResults.IndexOf("[OmnipodPumpSettings]") >= 0)
			{
				ptPumpSettings = this.mtExtractToken(ltImportResults, "[OmnipodPumpSettings]" + sCrLf, sCrLf + "[");
			}
			else
			{
				ptPumpSettings = "";
			}
			if (ltImportResults.IndexOf("[mylifeData]") >= 0)
			{
				ptMylifeData = this.mtExtractToken(ltImportResults, "[mylifeData]" + sCrLf, sCrLf + "[");
			}
			else
			{
				ptMylifeData = "";
			}
			
			// Without a [Data] section this yields "", which splits into a single empty line, so
			// no records result and the exception at the end is thrown.
			ltImportResults = this.mtExtractToken(ltImportResults, "[Data]" + sCrLf, sCrLf + "[");

			ltResultLines = ltImportResults.Split(new string[] {sCrLf}, StringSplitOptions.None);


			foreach (string ltResultLine in ltResultLines)
			{
				ltTokenDetails = ltResultLine.Split(new Char[] {';'});
                
				if (ltTokenDetails.GetUpperBound(0) >= 2)
				{

				    // The first field is read at fixed positions: day 0–1, month 3–4, year 6–9,
				    // hour 11–12 and minute 14–15. Seconds are always 0, and a shorter field makes
				    // Substring throw.
				    if (ltTokenDetails[0].Length > 0 && ltTokenDetails[1].Length > 0 && ltTokenDetails[2].Length > 0)
					{ 
                        //	ltTokenDetails(0)   = Datum und Uhrzeit als TT.MM.YYYY hh:mm
						//	ltTokenDetails(1)   = Typ

						//**************************************************
						// day.month.year hour:min
						ldtTimestamp = new DateTime( Val(ltTokenDetails[0].Substring(6, 4)), Val(ltTokenDetails[0].Substring(3, 2)) ,Val(ltTokenDetails[0].Substring(0, 2)), Val(ltTokenDetails[0].Substring(11, 2)), Val(ltTokenDetails[0].Substring(14, 2)), 0);
						// A non-numeric type such as a text code gives 0 here and is kept only if
						// the next check raises it.
						liDataType = Val(ltTokenDetails[1]);

						// For a non-numeric type starting with "IPBR" and not with "UDT", entries
						// from any day other than today become type 10 and are kept, while entries
						// dated today stay 0 and are dropped.
						bool isGPT = liDataType == 0 && !ltTokenDetails[1].Substring(0,3).Equals("UDT") && ltTokenDetails[1].Substring(0,4).Equals("IPBR");
						if (isGPT )
						{
							if (ldtTimestamp.Date != DateTime.Now.Date)
								liDataType = 10;

						}



						bool blT = false;
						// A type 5 entry at exactly 00:00 is moved to 23:59:59 of the same day,
						// and every type 5 value also gets its decimal commas turned into dots
						// below.
						if (liDataType == 5 )
                        {
							if (ldtTimestamp.TimeOfDay.Hours == 0 && ldtTimestamp.TimeOfDay.Minutes == 0)
							{
								ldtTimestamp = new DateTime(ldtTimestamp.Date.Year, ldtTimestamp.Date.Month, ldtTimestamp.Day, 23, 59, 59); // die anderen Messwerte sollen aber vorher kommen!
							}
							blT = true;

                        }




						if(liDataType > 0)
						{
							piNumRecords = piNumRecords + 1;
							// The value is the rest of the line after the first two fields and
							// both separators, so any further ';' fields stay in it: "…;3;120;x"
							// gives "120;x".
							string lstrValue = ltResultLine.Substring(ltTokenDetails[0].Length+ltTokenDetails[1].Length+2);
							if (blT)
							{
								lstrValue = lstrValue.Replace(',', '.');
							}

							cDeviceImportMeterData lMeterData = new cDeviceImportMeterData { Timestamp = ldtTimestamp, DataType = liDataType,
							              Value = lstrValue };
							ltData.Add(lMeterData);
						}
					}
				}
			}

			puData = ltData.ToArray();
			// The records are stored in puData before this check, which counts only the lines that
			// were kept.
			if (piNumRecords == 0)
				throw new Exception(MylifeTranslation.DorbetiaDeviceNoNewerData);

		}



		#endregion

		#region Interface Implementation: iDorbetiaDeviceImport
		
		/// <summary>
		/// Windows API call used after starting a driver to give its main window the keyboard
		/// focus.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SetFocus")]
		private static extern IntPtr SetFocus(IntPtr hWnd);
		

		/// <summary>
		/// Doesn't load a configuration, so LoadConfig must be called before the device accessors
		/// or DownloadData use the dictionary.
		/// </summary>
		public cDeviceImportDorbetia(iApplicationService poAppService,IExecutionContext poContextUserSettings, string ptApplicationAliveFile, string ptDeviceFolder)
		{
			this.mtApplicationAliveFile = ptApplicationAliveFile;
			this.mtDeviceFolder = ptDeviceFolder;
			this.moAppService = poAppService;
			this.moContextUserSettings = poContextUserSettings;
		}

		public cDeviceImportDorbetia(iApplicationService poAppService,IExecutionContext poContextUserSettings,string ptApplicationAliveFile, string ptExistingMeterConfigIniFile, string ptDeviceFolder)
		{
			this.mtApplicationAliveFile = ptApplicationAliveFile;
			this.mtDeviceFolder = ptDeviceFolder;
			this.moAppService = poAppService;
			this.moContextUserSettings = poContextUserSettings;
			this.LoadConfig(ptExistingMeterConfigIniFile);
		}


		public void LoadConfig(string ptExistingMeterConfigIniFile)
		{
		int i, liNumDrivers, liNumMeters;
		string ltDriverExeName;
        string ltContent;
		string[] ltTokenDetails;
		string ltCurrentDriverExeVersion;
		string ltCurrentDriverComPortPreselection = "";

			ltContent = mtGetFileContent( ptExistingMeterConfigIniFile );
            liNumDrivers = Val( mtLoadIniValue( ltContent, "Driver", "NumDrivers", "0" ));
			miNumberOfDevices = 0;
			muDevices = new SortedDictionary<int, cDeviceImportDorbetiaDevice>();

			// Remote defaults to on when the key is missing.
			mbRemoteSmartPix = mbcBool(mtLoadIniValue(ltContent, "AccuChekSmartPix", "Remote", "1"));
			mtRemoteSmartPixIDs = mtLoadIniValue(ltContent, "AccuChekSmartPix", "RemoteIDs", "1,2,3,4,6,7,8,9,12,13,14,15,17,19");
				

			for (i= 1; i <= liNumDrivers; i++ )
			{
				ltDriverExeName = mtLoadIniValue( ltContent, "Driver", i.ToString(), "");

				liNumMeters = Val( mtLoadIniValue( ltContent, ltDriverExeName, "NumMeters", "0"));

				ltTokenDetails = mtLoadIniValue( ltContent, ltDriverExeName, "Details", "" ).Split(new Char[] {';'});
				ltCurrentDriverExeVersion = ltTokenDetails[0];
				// The preselection variable is declared once outside the loop, so a driver whose
				// Details has fewer than three fields keeps the value read for the previous
				// driver.
				if( ltTokenDetails.Count() >= 3)
					ltCurrentDriverComPortPreselection = ltTokenDetails[2];
				for(int j = 1; j <= liNumMeters; j++ )
				{
					ltTokenDetails = mtLoadIniValue( ltContent, ltDriverExeName, j.ToString(), "" ).Split(new Char[] {';'});

					// Pads with nulls, or cuts, to exactly the 19 fields (indices 0–18) that
					// mAddNewMeter reads.
					System.Array.Resize(ref ltTokenDetails, 19);
					mAddNewMeter(ltDriverExeName, ltCurrentDriverExeVersion, ltCurrentDriverComPortPreselection, ltTokenDetails, j);
					
				}
			}
		}
		public int NumberOfDevices
		{
			get
			{
				return miNumberOfDevices;
			}
		}
        
		
        public cDeviceImportDorbetiaDevice DeviceArr(int piIndex)
		{
			// The position follows ascending GUID order; ElementAt walks the dictionary, and an
			// index outside 0..NumberOfDevices-1 throws.
			return this.muDevices.ElementAt(piIndex).Value;
		}


        public cDeviceImportDorbetiaDevice Device( int piGUID )
		{
			// An unknown GUID throws KeyNotFoundException.
			return this.muDevices[piGUID];
		}

		/// <summary>
		/// Runs the driver for the loaded device with this GUID and returns true with the parsed
		/// records when the driver reports success (3). It returns false when the driver or
		/// StopDeviceImport cancels, with the out values left at their empty defaults. Errors the
		/// driver reports, and a driver that creates no alive file after three launches, end in
		/// exceptions.
		/// </summary>
		virtual public bool DownloadData(long plhWndParent, int piGUID, bool pbDownloadRecordsSinceLastImportOnly, byte pbyComPortNo, string ptSourceFile, out string ptSerialNumber, out int piNumRecords, out cDeviceImportMeterData[] puData, out string ptPumpSettings, out string ptMylifeData ) 
		{
		 	string ltDriverExe;
		string ltTransferFile, ltAliveFile, ltPropertiesFile;
		string ltSource;
		string ltCommand;
		string ltAction;
		int liCommand;
		int liAttempts;
		int liReturnValue;
		DateTime ldNow;

		cDeviceImportDorbetiaDevice loDevice;

        try { aLogger.LogDebug(this.GetType(), " bool DownloadData( long plhWndParent '" + plhWndParent.ToString() +
		"', int piGUID '" + piGUID.ToString() + "' ,  pbDownloadRecords Since Last Import : " + pbDownloadRecordsSinceLastImportOnly.ToString() +  ", pbyComPortNo: " + pbyComPortNo.ToString() + ", ptSourceFile: " + ptSourceFile +  ", "); }
                catch (Exception ex) { aLogger.LogException(this, ex); }

			

			ptSerialNumber = "";
			ptPumpSettings = "";
			ptMylifeData = "";
			piNumRecords = 0;
			puData = new cDeviceImportMeterData[0];

			ltCommand = "";

			loDevice = this.muDevices[piGUID];
			ltDriverExe = mtPfad( this.mtDeviceFolder) + loDevice.DriverExeName + ".exe";

			liReturnValue = 0;
			ltSource = ptSourceFile;
			ltAction = "Import";
			liCommand = 1;
			mbyDriverCallingMode = 0;

			// Both temp names are deleted so that only the driver creates these files: the alive
			// file's existence shows a running driver, and the transfer file carries its result.
			ltTransferFile = moAppService.GetTempFileNameWithAutoDeletion(false);
			ltAliveFile = moAppService.GetTempFileNameWithAutoDeletion(false);

			mDeleteIfExists( ltTransferFile );
			mDeleteIfExists( ltAliveFile );

			mbContainerWindowForcefullyClosed = false;

			// A file import without a source file starts in selection mode, so the driver asks for
			// the file first.
			if (loDevice.ConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.FileImport && string.IsNullOrEmpty(ltSource))
			{
				ltAction = "ShowSelection";
				liCommand = 2;
				mbyDriverCallingMode = 2;
			}

			// Shared by all launches in this call, and each pass uses one. A pass whose alive file
			// doesn't appear within 10 seconds is repeated until the third launch, which throws
			// cErrorExecutingDeviceImportDriver on timeout.
			liAttempts = 3;
			while (liCommand > 0)
			{
                    liAttempts--;
                    liReturnValue = 0;
                    ltCommand = "Action=" + ltAction + sCrLf +                                     
									"ComPort=" + pbyComPortNo + sCrLf +
									"MeterIndex=" + loDevice.MeterIndex + sCrLf +
									"TransferFile=" + ltTransferFile + sCrLf +
									"hwnd=" + plhWndParent + sCrLf +
									"AliveFile=" + ltAliveFile + sCrLf + 
									"GUID=" + piGUID + sCrLf +
									"DataSource=" + ltSource + sCrLf;
					ltCommand = ltCommand + "ExeAliveFile=" + mtApplicationAliveFile + sCrLf ;

					// A zero window handle adds WebImport=1 to the driver's properties.
					if (plhWndParent == 0)
					{
							ltCommand = ltCommand +  "WebImport=1"  + sCrLf ;
					}

					ltPropertiesFile = mtGetPropertyBagFile(ltCommand);

					
					// Both paths are quoted when they contain spaces; the properties file is the
					// driver's only argument.
					Process ltProcess = Process.Start( mtPfadMitLeerzeichen(ltDriverExe), mtPfadMitLeerzeichen(ltPropertiesFile));

					SetFocus(ltProcess.MainWindowHandle);

					ldNow = DateTime.Now;
					// Waits up to 10 seconds for the driver's first alive file. A positive Success
					// already written to the transfer file also ends the wait, and a timeout sets
					// -1 so that the outer loop relaunches the driver.
					while( System.IO.File.Exists(ltAliveFile) == false )
					{
						moAppService.DoEvents();

						if (DateTime.Now > ldNow.AddSeconds(10))
						{
							if (liAttempts <= 0)
							{
								throw new cErrorExecutingDeviceImportDriver();
							}
							liReturnValue = -1;
							break;
						}

						liReturnValue = Val(mtGetIniString(ltTransferFile, "Return", "Success", ""));
						if (liReturnValue > 0)
							break;

					}
					
                aLogger.LogDebug(this.GetType(), " while ( liReturnVal == 0 )  ");


					// Each mbyCheckForResult call takes at least a second; the stop flag is read
					// after the call returns and turns the pass into a cancel.
					while( liReturnValue == 0 )
					{
						moAppService.DoEvents();

						liReturnValue = mbyCheckForResult( ltAliveFile, ltTransferFile );
						if (mbContainerWindowForcefullyClosed)
						{
							liReturnValue = 2;
							break;
						}
	
				}
					
	
				// After a selection step, Success 3 returns the path of the chosen file and starts
				// a second run that imports it; the selection's transfer file is deleted, so that
				// run waits for its own result.
				if (mbyDriverCallingMode == 2)
				{
					// Any other value, such as -1 after a launch timeout, leaves liCommand set, so
					// the driver starts again.
					switch (liReturnValue)
					{
						case 3:
							ltSource = mtGetIniString(ltTransferFile, "Return", "Result", "");
							mDeleteIfExists( ltTransferFile );
							ltAction = "Import";
							liCommand = 1;
							this.mbyDriverCallingMode = 0;
							liReturnValue = 0;
							break;
						case 2:
							liCommand = 0;
							break;
					}
				}
				else
				{
					switch (liReturnValue)
					{
						case 3:
							// A half-second pause before the transfer file is read.
							mWaitSeconds( (float)0.5, true );
							mParseImportResults(ltTransferFile, out puData, out piNumRecords, out ptPumpSettings, out ptMylifeData);
							ptSerialNumber = mtGetIniString(ltTransferFile, "Return", "Serialnr", "");
							return true;
						case 1:
							// Reached when Success=1 was seen while waiting for the alive file,
							// because mbyCheckForResult throws on 1 itself.
							throw new Exception(mtGetIniString(ltTransferFile, "Return", "Error", ""));
						case 2:
							liCommand = 0;
							break;
					}
				}
			}


try { aLogger.LogDebug(this.GetType(), " bool DownloadData(  ptSerialNumber '" + ptSerialNumber  + "',  piNumRecords '" +   piNumRecords.ToString()      +  "' ,  puData size :  " + puData.Length.ToString() + ", ptPumpSettings: " + ptPumpSettings + ", ptMylifeData: " + ptMylifeData + ", "); }
                catch (Exception ex) { aLogger.LogException(this, ex); }
			// Only cancel paths get here, so the out values keep the defaults set at the start.
			return false;	
		}

		/// <summary>
		/// Sets the static flag, so it affects a DownloadData running in any instance, but only in
		/// its result polling loop.
		/// </summary>
		public static void StopDeviceImport()
        {
            mbContainerWindowForcefullyClosed = true;
        }

		public bool ShowMoreSettingsScreen(long hWndParent, int piGUID)
		{
			return true;
		}
		
		#endregion
	}
}
