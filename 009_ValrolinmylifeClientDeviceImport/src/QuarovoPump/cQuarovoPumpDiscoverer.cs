/*
 * Finds a Quarovo pump over Bluetooth LE using one of two adapter back ends and remembers which
 * one worked. The adapter type starts from the application settings, and a stored DoNotUse is
 * treated as the Windows Bluetooth LE API. StartDiscovery tries that adapter first and, if its
 * query does not start, switches to the other one. When the default MvvmLight messenger delivers a
 * cQuarovoPumpDiscoveryMessage, the adapter then in use is written back to the settings, so the
 * next discovery tries it first.
 */
using Valrolin.mylife.Client.DeviceImport.QuarovoPump.BLED112;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using BlueToothAdapterType = Valrolin.mylife.Client.Services.eQuarovoPumpBlueToothAdapterType;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using System;
using GalaSoft.MvvmLight.Messaging;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump 
{
	/// <summary>
	/// QuarovoPumpDiscoverer tries to find Quarovo pumps and setting the connection method could be used.
	/// </summary>
	public class cQuarovoPumpDiscoverer
	{
		private readonly iApplicationSettings			moApplicationSettings;
		private iQuarovoPumpDeviceQuery					moDeviceQuery;
		/// <summary>
		/// The adapter for the next query; StartDiscovery can change it, and both
		/// LastUsedBlueToothAdapterType and the saved setting read it.
		/// </summary>
		private BlueToothAdapterType					meBlueToothAdapterTypeToUse;

		public cQuarovoPumpDiscoverer( iApplicationSettings poApplicationSettings )
		{
			this.moApplicationSettings = poApplicationSettings;
			this.meBlueToothAdapterTypeToUse = moApplicationSettings.QuarovoPumpBlueToothConnectionAdapterType;

			// as fallback option, use WindowsBlueToothLeApi
			if ( meBlueToothAdapterTypeToUse == BlueToothAdapterType.DoNotUse )
			{
				meBlueToothAdapterTypeToUse = BlueToothAdapterType.WindowsBlueToothLeApi;
			}

			aLogger.LogDebug( this , "cQuarovoPumpDiscoverer instantiated, registering cQuarovoPumpDiscoveryMessage" );
			// The handler is bound to this instance and stays registered until the finalizer below
			// removes it.
			Messenger.Default.Register<cQuarovoPumpDiscoveryMessage>( this , OnPumpDiscovered );
		}

		~cQuarovoPumpDiscoverer()
		{
			aLogger.LogDebug( this , "cQuarovoPumpDiscoverer desctructed, unregistering cQuarovoPumpDiscoveryMessage" );
			Messenger.Default.Unregister<cQuarovoPumpDiscoveryMessage>( this , OnPumpDiscovered );
		}

        private void OnPumpDiscovered( cQuarovoPumpDiscoveryMessage poMessage )
        {
            aLogger.LogDebug( this , string.Format( "cQuarovoPumpDiscoverer.OnPumpDiscovered: setting {0} / {1}" , meBlueToothAdapterTypeToUse , poMessage.DeviceSerialNumber ) );

            // Save the setting in the application-settings
            if ( moApplicationSettings.QuarovoPumpBlueToothConnectionAdapterType != meBlueToothAdapterTypeToUse )
            {
                moApplicationSettings.QuarovoPumpBlueToothConnectionAdapterType = meBlueToothAdapterTypeToUse;
            }
        }

		public BlueToothAdapterType LastUsedBlueToothAdapterType { get { return meBlueToothAdapterTypeToUse; } }

		public bool StartDiscovery()
		{
			aLogger.LogDebug( this , "StartDiscovery stared in cQuarovoPumpDiscoverer" );
			try
			{
				// Try the last used setting
				moDeviceQuery = GetDeviceQueryService( meBlueToothAdapterTypeToUse );
				// A false result, not an exception, is what sends control to the second adapter;
				// an exception here skips the second try and returns false.
				if ( moDeviceQuery.StartDeviceQuery() )
				{
					return true;
				}

				// if this does not work, try other way
				meBlueToothAdapterTypeToUse = meBlueToothAdapterTypeToUse == BlueToothAdapterType.WindowsBlueToothLeApi ? BlueToothAdapterType.BLED112 : BlueToothAdapterType.WindowsBlueToothLeApi;

				moDeviceQuery = GetDeviceQueryService( meBlueToothAdapterTypeToUse );
				aLogger.LogDebug( this , string.Format( "running StartDiscoveryQuery using {0} / {1}" , meBlueToothAdapterTypeToUse , moDeviceQuery?.GetType().Name ) );
				// once more, this should work now
				return moDeviceQuery.StartDeviceQuery();
			}
			catch ( Exception ex )
			{
				aLogger.LogException( this , ex );
				return false;
			}
		}

		public void StopDiscovery()
		{
			aLogger.LogDebug( this , "StartDiscovery started in cQuarovoPumpDiscoverer" );
			try
			{
				// If StartDiscovery has not run yet, a new query for the current adapter is
				// created just so the stop request has an object to go through.
				if ( moDeviceQuery == null )
				{
					aLogger.LogDebug( this , $"creating moDeviceQuery in cQuarovoPumpDiscoverer.StopDiscovery() using {meBlueToothAdapterTypeToUse}" );
					moDeviceQuery = GetDeviceQueryService( meBlueToothAdapterTypeToUse );
				}
				
				aLogger.LogDebug( this , "running StopDiscoveryQuery using " + moDeviceQuery?.GetType().Name );
				moDeviceQuery.StopDeviceQuery();
			}
			catch ( Exception ex )
			{
				aLogger.LogException( this , ex );
			}
		}

		private iQuarovoPumpDeviceQuery GetDeviceQueryService( BlueToothAdapterType poDeviceQueryTypeToUse )
		{
			switch ( poDeviceQueryTypeToUse )
			{
				// DoNotUse gets the same query as the Windows API, which matches the fallback in
				// the constructor.
				case BlueToothAdapterType.DoNotUse:
				case BlueToothAdapterType.WindowsBlueToothLeApi:
					return new cBleDllDeviceQuery();
				case BlueToothAdapterType.BLED112 :
					return new cBLED112QuarovoPumpDeviceQuery();
				default:
					// StartDiscovery and StopDiscovery both catch and log this exception instead
					// of letting it reach the caller.
					throw new ArgumentOutOfRangeException( nameof(poDeviceQueryTypeToUse) );
			}
		}

	}
}
