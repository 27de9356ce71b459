/*
 * Abstract base for the search of each dongle family, together with the shared enums for a
 * device's reach, its port and its family. Each concrete manager returns its finds keyed by a
 * ulong id.
 */
using System;
using System.Collections.Generic;

namespace VisionDongleFinder
{
	public abstract class DongleManager
	{
        /// <summary>
		/// Type of device: local or network
		/// </summary>
		public enum Device : ushort
		{
			LOCAL_DEVICE = 1,
			NET_DEVICE   = 2,
            DONT_CARE = 3
		};

		/// <summary>
		/// Port type: USB or parallel or software
		/// </summary>
		public enum Port : ushort
		{
			USB      = 1,
			PARALLEL = 2,
			SOFTWARE = 3
		};

        /// <summary>
        /// Dongle type: HardLock, HaspHL or one of the HaspSRM types
        /// </summary>
        public enum Type : int
        {
            UNKNOWN = 0,
            HARDLOCK = 1,
            HASPHL = 2,
            HASPSRM = 3,
            HASPSL = 4
        };


		/// <summary>
		/// Null handling is left to each subclass; HardlockManager returns null when both search
		/// modes are off.
		/// </summary>
		public abstract Dictionary<ulong, Dongle> GetDongles( bool bLocal, bool bRemote );
	}
}
