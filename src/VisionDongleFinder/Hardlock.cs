/*
 * Talks to a Hardlock dongle through native calls into HLVDD.DLL and turns one successful login
 * into the port, licence number, product, network flag and picture that the finder shows. Login
 * must succeed before the fields mean anything: it stores the module address, the port information
 * and the licence ID. The copy constructor carries those values into a new instance and works out
 * the product and the local/network flag from the module address. GetDongleImage and GetPort also
 * branch on the module address.
 */
using System;
using System.Runtime.InteropServices; //[DllImport]
using System.Windows.Forms;
using System.Drawing;

using VisionDongleFinder.Properties;

namespace VisionDongleFinder
{
  public class Hardlock : Dongle
  {
    #region Members

    /// <summary>
    /// These five module addresses decide the product, the picture and the local/network state. Any
    /// other address that logs in ends up as the unknown product with the UNKNOWN picture.
    /// </summary>
    private const ushort MODUL_ADDRESS_ANALYZER          = 22475;
    private const ushort MODUL_ADDRESS_NET               = 22476;
    private const ushort MODUL_ADDRESS_SERVER            = 22477;
    private const ushort MODUL_ADDRESS_RECORDER_ANALYZER = 22478;
    private const ushort MODUL_ADDRESS_RECORDER          = 22479;

    /// <summary>
    /// Set only by a successful Login or by the copy constructor. Otherwise it stays 0, which
    /// matches none of the constants.
    /// </summary>
    private ushort m_usModulAddress;
    /// <summary>
    /// Hex text of the port number, e.g. 4660 becomes "0x1234". It stays empty until Login
    /// succeeds.
    /// </summary>
    private string m_strPortAddress = string.Empty;

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    private static extern ushort HL_LOGIN(
      ushort modad,       // module address
      ushort access,      // access mode
      byte[] refkey,      // reference key
      byte[] verkey       // verify key
    );

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    private static extern ushort HL_LOGOUT(); // close HASP

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern ushort HL_READID(
      out ushort IDLow,        // LowWord of Systemcode
      out ushort IDHigh        // HighWord of Systemcode
    );

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    private static extern ushort HL_PORTINF(); // Dongle port address

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern ushort HL_USERINF(); // Number of concurrent client connections

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    public static extern ushort HL_MAXUSER(); // Licensed number of concurrent connections 

    [DllImport("HLVDD.DLL", CallingConvention = CallingConvention.StdCall)]
    private static extern ushort HLM_ISRUSHL(out int rusid); // Client's remote user ID

    #endregion

    #region Constructor

    public Hardlock() {
      m_eDongleType = DongleManager.Type.HARDLOCK;
    }

    /// <summary>
    /// Resets the HASP id to 0 and copies only the port type, port address, licence ID and module
    /// address. The product ID and local/network flag are recomputed from the module address
    /// instead of copied. Within this class, this constructor is the only caller of SetNetworkData
    /// and SetProgramId.
    /// </summary>
    public Hardlock(Hardlock oDongle) {
      m_ulHaspId = 0;
      m_usPortType = oDongle.m_usPortType;        // USB or parallel port
      m_strPortAddress = oDongle.m_strPortAddress; // Dongle port address
      m_nLicenceId = oDongle.m_nLicenceId;         // LicenceID RUS
      m_usModulAddress = oDongle.m_usModulAddress; // module address
      m_eDongleType = DongleManager.Type.HARDLOCK;

      SetNetworkData();
      SetProgramId();
    }

    #endregion

    #region Help functions

    public ushort ModulAddress { get { return m_usModulAddress; } }
    public string PortAddress  { get { return m_strPortAddress; } }
    #endregion

    /*******************************************************
     * Is necesary because HaspHallSolution don't have
     * the functionallity. Have to be false!  
     * *****************************************************/
    public override bool IsTimeDongle()
    {
      return false;
    }

    /*******************************************************
     * Is necesary because HaspHallSolution don't have
     * the functionallity. Have to be unlimited!  
     * *****************************************************/
    public override string GetExpirationTimeString()
    {
      return "unlimited";
    }

    /// <summary>
    /// Maps the module address to a product. For example, 22476 and 22477 both give
    /// ANALYZER_NETWORK, while 0 or any unlisted address gives UNKNOWN.
    /// </summary>
    private void SetProgramId ()
    {
      switch (m_usModulAddress)
      {
        case MODUL_ADDRESS_ANALYZER:
          m_usProductId = (ushort)VisionManager.Product.ANALYZER_PROFESSIONAL;
          break;

        case  MODUL_ADDRESS_NET:
        case  MODUL_ADDRESS_SERVER:
          m_usProductId = (ushort)VisionManager.Product.ANALYZER_NETWORK;
          break;

        case  MODUL_ADDRESS_RECORDER_ANALYZER:
          m_usProductId = (ushort)VisionManager.Product.RECORDER_ANALAYSER_COMBI;
          break;

        case  MODUL_ADDRESS_RECORDER:
          m_usProductId = (ushort)VisionManager.Product.RECORDER_PROFESSIONAL;
          break;

        default:
          m_usProductId = (ushort)VisionManager.Product.UNKNOWN;
          break;
      }
    }

    public override Image GetDongleImage()
    {
      // Port type USB is set by Login when the port number is 0. It shows the USB picture whatever
      // the module address is; only other port types choose a picture by module address.
      if (m_usPortType == (ushort)DongleManager.Port.USB)
        return Resources.hardlock_usb;

      switch (m_usModulAddress)
      {
        case MODUL_ADDRESS_RECORDER_ANALYZER:
        case MODUL_ADDRESS_RECORDER:
          return Resources.HARDLOCK_recorder;
        case MODUL_ADDRESS_ANALYZER:
          return Resources.HARDLOCK_analyzer;
        case MODUL_ADDRESS_NET:
        case MODUL_ADDRESS_SERVER:
          return Resources.hardlock_server;
        default:
          return Resources.UNKNOWN;
      }
    }

    /// <summary>
    /// The server and the net module addresses make a network dongle, and only then is the server
    /// text set to "n.a.".
    /// </summary>
    private void SetNetworkData()
    {
      // set local/network dongle
      m_bLocalDongle = m_usModulAddress != MODUL_ADDRESS_SERVER && m_usModulAddress != MODUL_ADDRESS_NET;

      if (!m_bLocalDongle)
        m_strServerIP = "n.a.";
    }
    /// <summary>
    /// Returns the login of the dongle.
    /// </summary>
    /// <param name="usModulAddress">module address of sub-program</param>
    /// <param name="usAccessMode">access mode</param>
    /// <returns>status of process. 0: no error. >0 error code. <0 warning</returns>
    public ushort Login(ushort usModulAddress, ushort usAccessMode) {

      byte[] bDummyEncryption = new byte[8];
      // A non-zero status returns at once and leaves the module address, port and licence ID from
      // earlier untouched.
      ushort usStatus = HL_LOGIN(usModulAddress, usAccessMode, bDummyEncryption, bDummyEncryption);

      if (usStatus != 0)
        return usStatus;

      m_usModulAddress = usModulAddress;

      // A port number of 0 means USB. Any other number is stored as PARALLEL, and GetPort then
      // shows it as hex.
      ushort usPort = HL_PORTINF();
      m_strPortAddress = String.Format("0x{0:x4}", usPort); //add for HL_PortDevice

      if (usPort == 0x0000)
        m_usPortType = (ushort)DongleManager.Port.USB;
      else
        m_usPortType = (ushort)DongleManager.Port.PARALLEL;


      // At this point the login has already succeeded, so the module address and port stay set
      // even if this call fails. Login then returns this call's non-zero status.
      usStatus = HLM_ISRUSHL(out m_nLicenceId);

      return usStatus;
    }

    /// <summary>
    /// Close HASP.
    /// </summary>
    /// <returns>Status of process. 0: no error. >0 error code. <0 warning</returns>
    public ushort Logout() {
      return HL_LOGOUT();
    }

    public override string DongleTypeAsString()
    {
      return "Hardlock";
    }

    /// <summary>
    /// Shows "USB" for the USB port type. Otherwise it shows the hex string from Login, which is
    /// empty if Login never succeeded.
    /// </summary>
    public override string GetPort()
    {
      if (m_usPortType == (ushort)DongleManager.Port.USB)
        return "USB";
      
      return m_strPortAddress;
    }
  }
}
