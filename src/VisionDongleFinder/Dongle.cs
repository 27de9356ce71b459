/*
 * Abstract base that carries the data every found dongle exposes. Subclasses fill the protected
 * fields during detection and implement the port, image, timing and expiry text. The shared
 * properties then hand those values to the display and export code. Network user counts are held
 * in two dictionaries keyed by licence feature. The type enum lives on DongleManager, so managers
 * and dongles use one set of values.
 */
using System;
using System.Collections.Generic;

namespace VisionDongleFinder
{
	public abstract class Dongle
	{
		protected string m_strModel = string.Empty;
		protected ushort m_usPortType = 0;
		protected ushort m_usProductId = 0;
        protected float m_fVersion = 0F;
		protected int m_nLicenceId = 0; // not set on most dongles
        protected ulong m_ulHaspId = 0;
		/// <summary>
		/// Defaults to local, so a subclass that never assigns this field is reported as a local
		/// dongle.
		/// </summary>
		protected bool m_bLocalDongle = true;
        /// <summary>
        /// DongleType() returns this field unchanged, while DongleTypeAsString() is overridden
        /// separately, so the two can disagree if a subclass sets only one of them.
        /// </summary>
        protected DongleManager.Type m_eDongleType = DongleManager.Type.UNKNOWN;
        /// <summary>
        /// A feature with no entry has no limit recorded, and reading such a feature with the
        /// indexer throws KeyNotFoundException, so readers need ContainsKey or TryGetValue.
        /// </summary>
        protected Dictionary<VisionManager.Feature, short> m_sNetMaxUser = new Dictionary<VisionManager.Feature,short>();
        protected Dictionary<VisionManager.Feature, short> m_sNetCurrentUser = new Dictionary<VisionManager.Feature,short>();
        protected string m_strServerIP = string.Empty; // only used by dongles in network mode
        /// <summary>
        /// Only a subclass can change this, since the ExpirationDate property has no setter; until
        /// then it returns the initializer value.
        /// </summary>
        protected DateTime m_dtExpirationDate = new DateTime( 1970, 1, 1 );

        /// <summary>
        /// Gets the connected ports for this dongle.
        /// </summary>
        /// <returns>A string representation of the ports or empty string is no ports connected.</returns>
		public abstract string GetPort();

        /// <summary>
        /// Checks if this dongle supports time limitations by checking the product ID.
        /// This info is needed to add the "Trial time" line in the details text.
        /// </summary>
        /// <returns>True is this dongle supports timing.</returns>
        public abstract bool IsTimeDongle();

        /// <summary>
        /// Gets an image of the dongle.
        /// </summary>
        /// <returns>Image of the dongle.</returns>
        public abstract System.Drawing.Image GetDongleImage();
        
        /// <summary>
        /// Gets the current remaining time of the dongle as a string.
        /// </summary>
        /// <returns>A string representation of the remaining time.</returns>
		public abstract string GetExpirationTimeString();


        /// <summary>
        /// Gets the dongle's port type.
        /// </summary>
		public ushort PortType
		{
            get { return this.m_usPortType; }
		}

        /// <summary>
        /// Gets or sets the dongle's model.
        /// </summary>
        public string Model
		{
            get { return this.m_strModel; }
            set { m_strModel = value; }
		}

        /// <summary>
        /// Gets or sets the dongle's product ID.
        /// </summary>
		public ushort ProductId
		{
            get { return this.m_usProductId; }
			set { m_usProductId = value; }
		}

        /// <summary>
        /// Gets the dongle's version number. Not supported by all dongles.
        /// </summary>
        public float Version
        {
            get { return this.m_fVersion; }
        }

        /// <summary>
        /// Gets or sets the internal licence ID. Not set on most dongles.
        /// </summary>
		public int LicenceId
		{
            get { return this.m_nLicenceId; }
            set { m_nLicenceId = value; }
		}

        /// <summary>
        /// Gets the dongles ID. Internal Hasp id on HaspHL dongles.
        /// </summary>
        public ulong HaspId
        {
            get { return this.m_ulHaspId; }
        }

        /// <summary>
        /// Gets a value indicating whether this dongle is local or remote. 
        /// </summary>
        public bool LocalDongle
		{
            get { return this.m_bLocalDongle; }
		}

        /// <summary>
        /// Information about the maximum users a network dongle is able to handle. 
        /// Only used by network dongles.
        /// </summary>
        public Dictionary<VisionManager.Feature, short> NetMaxUser
        {
            // Returns the live dictionary rather than a copy, so entries a caller adds or removes
            // change the dongle's own data.
            get { return this.m_sNetMaxUser; }
        }

        /// <summary>
        /// Information about the current users on a network dongle. 
        /// Only used by network dongles.
        /// </summary>
        public Dictionary<VisionManager.Feature, short> NetCurrentUser
        {
            // Also the live dictionary; pair it with NetMaxUser by feature key to show used
            // against allowed seats, for example 3 of 5.
            get { return this.m_sNetCurrentUser; }
        }

        /// <summary>
        /// Gets the server IP adress of the server machine. Only used by netowok dongles.
        /// </summary>
        public string ServerIP
        {
            get { return this.m_strServerIP; }
        }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return this.m_dtExpirationDate; }
        }

        /// <summary>
        /// Gets the dongle type as a enum value.
        /// </summary>
        public DongleManager.Type DongleType()
        {
            // A method rather than a property, so callers must write DongleType().
            return this.m_eDongleType;
        }

        /// <summary>
        /// Gets the dongle type as a string.
        /// </summary>
        public virtual string DongleTypeAsString()
        {
            // Any subclass that does not override this shows "UNKNOWN", whatever m_eDongleType
            // holds.
            return "UNKNOWN";
        }
	}
}
