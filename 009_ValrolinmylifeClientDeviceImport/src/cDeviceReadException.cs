/*
 * Exception type holding only a message, handed unchanged to Exception.
 */
using System;

namespace Valrolin.mylife.Client.DeviceImport
{
	public class cDeviceReadException : Exception
	{
		public cDeviceReadException(string ptErrorMessage) 
            : base (ptErrorMessage)
		{
		}
	}
}
