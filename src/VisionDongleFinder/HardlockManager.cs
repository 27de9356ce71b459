/*
 * Searches for Hardlock-family dongles by trying a login with each licence code in the Licence
 * enum. Those that succeed are kept, keyed by that code.
 */
using System;
using System.Collections.Generic;

namespace VisionDongleFinder
{
	public class HardlockManager : DongleManager
	{
		public enum Licence : ushort
		{
			ANALYZER_LOCAL = 22475,
			ANALYZER_NETWORK_OLD = 22476,
			ANALYZER_NETWORK = 22477,
			ANALYZER_RECORDER = 22478,
            RECORDER = 22479
		};
		public const string HASP_DLL = "hlvdd.dll";

		public override Dictionary<ulong, Dongle> GetDongles(bool bLocal, bool bRemote)
		{
            // With neither mode asked for this returns null, not an empty dictionary.
            if (!bLocal && !bRemote)
                return null;
			
            Hardlock oHardlock = new Hardlock();
			Dictionary<ulong, Dongle> mDongles = new Dictionary<ulong, Dongle>();
			ushort currentDevice, usStatus;

			try 
			{
				currentDevice = (ushort)Device.DONT_CARE;
                // Both flags on gives DONT_CARE (3), only local gives LOCAL_DEVICE (1), only
                // network gives NET_DEVICE (2).
                if (!bLocal || !bRemote)
                {                   
                    currentDevice = bLocal ? (ushort)Device.LOCAL_DEVICE : (ushort)Device.NET_DEVICE;
                } 
				foreach( ushort guard in Enum.GetValues(typeof(Licence)) )
				{
					usStatus = oHardlock.Login( guard, currentDevice );
					switch( usStatus )
					{
						// Only a login result of 0 keeps a dongle; each code is tried once, so
						// keys never repeat, and Logout follows every attempt.
						case 0: mDongles.Add( guard, new Hardlock( oHardlock ) ); break;
					}
					oHardlock.Logout();
				}
			}
			catch( DllNotFoundException ex )
			{
				string errString = "Don't found Libary hlvdd.dll\r\n" + ex.ToString();
				HelpHandler.WriteToLogfile( "Error: " + errString );
				// A missing library surfaces as a plain Exception carrying the original details;
				// other exceptions pass through unchanged.
				throw new Exception( errString );
			}


			return mDongles;
		}
	}
}
