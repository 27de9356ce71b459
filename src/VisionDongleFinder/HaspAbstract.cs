/*
 * Base class for the Sentinel HASP dongles. It holds the vendor code, feature list, C2V text and
 * SRM flag, and provides loaders that fill the shared Dongle fields from a logged-in Hasp session.
 * Subclass constructors call LoadMemoryData, LoadRemoteData, LoadExpirationDate and LoadC2VInfo in
 * that order. The manager then appends features, calls LoadKeyInfo once per feature, and finally
 * calls UpdateAnalyzer2Products. The product ID chooses the picture; the expiry date and feature
 * list decide the expiry text.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using Aladdin.HASP;
using VisionDongleFinder.Properties;

namespace VisionDongleFinder
{
  /// <summary>
  /// This class provides the HASP functions, products and dongles support.
  /// </summary>
  public abstract class HaspAbstract :Dongle
  {
    public abstract override String DongleTypeAsString ();
    public abstract override bool IsTimeDongle();

    /// <summary>
    /// Offsets in the dongle's memory file where LoadMemoryData reads the product ID and the
    /// licence ID.
    /// </summary>
    private const int    ADDRESS_PROGRAM_ID       = 256;// needed by recorder and analyzer
    private const int    ADDRESS_LICENCE_ID       = 260;
    private const int    DEFAULT_FEATURE          = (int)VisionManager.Feature.LICENCE_CHECK;

    /// <summary>
    /// Product IDs of 20 and above are never shifted. Below 20, the ANALYZER_2 feature adds 10.
    /// </summary>
    private const ushort FIRST_SRM_PRODUCT_ID     = 20;
    private const ushort ANALYZER2_PRODUCT_OFFSET = 10;

    #region Members

    protected String             m_strVendorCode;
    /// <summary>
    /// Holds LICENCE_CHECK from construction. The manager appends every other feature it could log
    /// into.
    /// </summary>
    protected List<int>          m_aFeatureList = new List<int>();
    /// <summary>
    /// Makes the Analyzer 2 shift happen only once, so repeated calls cannot add 10 twice.
    /// </summary>
    protected bool               m_bAnalyzer2UpdateDone = false;
    /// <summary>
    /// Set by HaspHLV3 when its feature scan finds an SRM key. It changes the expiry, port and type
    /// texts.
    /// </summary>
    protected bool               m_bIsSRM = false;
    protected String             m_DongleC2V = "";

    #endregion

    #region Protected Functions

    protected HaspAbstract ()
    { 
      m_eDongleType = DongleManager.Type.HASPHL;
      m_aFeatureList.Add ((int)VisionManager.Feature.LICENCE_CHECK);
    }

    #endregion

    #region Help functions

    public String VendorCode { get { return m_strVendorCode; } }
    /// <summary>the list of Hasp features. For example "ANALYZER_2"</summary>
    public List<int> FeatureList { get { return m_aFeatureList; } }
    /// <summary>C2V information of the dongle</summary>
    public String DongleC2V { get { return m_DongleC2V; } }
    
    /// <summary>This function updates analyzer products, if Analyzer 2 is available</summary>
    public void UpdateAnalyzer2Products()
    {
      if (m_bAnalyzer2UpdateDone)
        return;

      // Example: product ID 5 with ANALYZER_2 in the list becomes 15 and the flag is set. Product
      // 25, or a list without ANALYZER_2, is left unchanged and the flag stays false, so a later
      // call checks again.
      if( m_aFeatureList.Contains((int)VisionManager.Feature.ANALYZER_2) && m_usProductId < FIRST_SRM_PRODUCT_ID )
      { 
        m_usProductId += ANALYZER2_PRODUCT_OFFSET;
        m_bAnalyzer2UpdateDone = true;
      }
    }


    #endregion

    #region load data functions

    /// <summary>Loads the licensed and the used network sessions of a feature</summary>
    public void LoadKeyInfo(Hasp oHasp, int nFeatureId)
    {
      // Session counts are gathered only for network dongles, which LoadRemoteData marks when
      // nethasptype is non-zero.
      if (m_bLocalDongle)
        return;

      try
      {
        String sInformation = String.Empty;
        XmlDocument oDoc = new XmlDocument();
        HaspStatus oStatus = oHasp.GetSessionInfo(Hasp.SessionInfo, ref sInformation);
        oDoc.LoadXml(sInformation);

        if (oStatus != HaspStatus.StatusOk)
          return;

        XmlNodeList xmlMaxLogins = oDoc.GetElementsByTagName("maxlogins");
        XmlNodeList xmlCurrentLogins = oDoc.GetElementsByTagName("currentlogins");
        // Both tags must be present. Their text is parsed as Int16; a non-numeric or out-of-range
        // value throws and is logged by the catch below.
        if (xmlMaxLogins.Count > 0 && xmlCurrentLogins.Count > 0)
        {
          m_sNetMaxUser.Add((VisionManager.Feature)nFeatureId, System.Convert.ToInt16(xmlMaxLogins[0].InnerText));
          m_sNetCurrentUser.Add((VisionManager.Feature)nFeatureId, System.Convert.ToInt16(xmlCurrentLogins[0].InnerText));
        }
      }
      catch (Exception oEx)
      {
        HelpHandler.WriteToLogfile("Error: " + oEx.Message);
      }
    }

    /// <summary>Loads product id, licece ID</summary>
    protected void LoadMemoryData(Hasp oHasp)
    {
      // Without a login there is no memory file to read, so the product and licence IDs keep their
      // earlier values.
      if (!oHasp.IsLoggedIn())
        return;

      try
      {
        HaspFile oFile = oHasp.GetFile();

        oFile.FilePos = ADDRESS_PROGRAM_ID;    // adress for Analyzer-, Recorder, Brainpath-"ProgramId"
        // Read fills the field passed by reference. A failed read sets the product to
        // UNKNOWN or the licence ID to 0, while the other read still runs.
        HaspStatus oStatus = oFile.Read(ref m_usProductId);
        if (oStatus != HaspStatus.StatusOk)
          m_usProductId = (ushort)VisionManager.Product.UNKNOWN;

        oFile.FilePos = ADDRESS_LICENCE_ID;    // adress for Analyzer, Recorder, Brainpath-"License ID"
        oStatus = oFile.Read(ref m_nLicenceId);
        if (oStatus != HaspStatus.StatusOk)
          m_nLicenceId = 0;

        oFile.Dispose();
      }
      catch (FormatException oEx)
      {
        HelpHandler.WriteToLogfile("Error: " + oEx.Message);
      }
    }

    /// <summary>Loads the remote data from the dongle. Fix NM-3883</summary>
    protected void LoadRemoteData ( Hasp oHasp)
    {
      // Decides local or network from the key info. A nethasptype of 0 means local. Any higher
      // value marks a network dongle and takes the first "address" child of the first
      // serveraddress element as the server IP.
      if (!oHasp.IsLoggedIn())
        return;

      XmlDocument oDoc = new XmlDocument();
      String sInformation = String.Empty;
      HaspStatus oStatus = oHasp.GetSessionInfo(Hasp.KeyInfo, ref sInformation);
      
      if (oStatus != HaspStatus.StatusOk)
        return;
      oDoc.LoadXml(sInformation);

      ushort usType = System.Convert.ToUInt16(oDoc.GetElementsByTagName("nethasptype")[0].InnerText);
      if (usType > 0)
      {
        m_bLocalDongle = false;
        try
        {
          // If the serveraddress element is missing, this throws and the error is logged. The
          // dongle stays marked as network with its previous server IP.
          XmlNode oNode = oDoc.GetElementsByTagName("serveraddress")[0];
          foreach (XmlNode oChildNodes in oNode.ChildNodes)
          {
            if (oChildNodes.Name == "address")
            {
              m_strServerIP = oChildNodes.InnerText;
              break;
            }
          }
        }
        catch(Exception oEx) 
        {
          HelpHandler.WriteToLogfile("Error: " + oEx.Message);
        }

      }
      else
        m_bLocalDongle = true;
    }

    /// <summary>Load expiration Date</summary>
    protected void LoadExpirationDate(Hasp oHasp)
    {
      if (!oHasp.IsLoggedIn())
        return;

      try
      {
        XmlDocument oDoc = new XmlDocument();
        String sInformation = String.Empty;

        oHasp.GetSessionInfo(Hasp.SessionInfo, ref sInformation);
        oDoc.LoadXml(sInformation);


        XmlNodeList xmlList = oDoc.GetElementsByTagName("expirationdate");
        if (xmlList.Count > 0)
        {
          // The value counts seconds from 1 January 1970; e.g. 86400 gives 2 January 1970. An
          // unparsable value leaves exactly 1 January 1970, which is "unknown" for SRM dongles.
          // With no expirationdate tag, the field is not touched.
          m_dtExpirationDate = new DateTime(1970, 1, 1);

          Int32 nSeconds = 0;
          if (Int32.TryParse(xmlList[0].InnerText, out nSeconds))
            m_dtExpirationDate = m_dtExpirationDate.AddSeconds(nSeconds);
        }
      }
      catch(Exception oEx) 
      {
        HelpHandler.WriteToLogfile("Error: " + oEx.Message);
      }
    }

    /// <summary>Loading C2V file for the current dongle</summary>
    protected void LoadC2VInfo(Hasp oHasp)
    {
      // First asks the static GetInfo for update info scoped to this HASP id. Only if that fails
      // does it query the open session with the same format. If both fail, m_DongleC2V keeps its
      // previous value, which starts as "".
      string strResult = null;
      string strFormat = "<haspformat format=\"updateinfo\"/>";
      string strScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                 "<haspscope>" +
                 "    <hasp id=\"" + m_ulHaspId.ToString() + "\" />" +
                 "</haspscope>";

      HaspStatus oRes = Hasp.GetInfo(strScope, strFormat, m_strVendorCode, ref strResult);
      if (oRes == HaspStatus.StatusOk)
      {
        m_DongleC2V = strResult;
      }
      else
      {
        oRes = oHasp.GetSessionInfo(strFormat, ref strResult);
        if (oRes == HaspStatus.StatusOk)
        {
          m_DongleC2V = strResult;
        }
      }
    }


    #endregion

    /// <summary>Time left until the dongle expires for Demo-dongles; unlimited for full versions; unknown for SRM dongles without expiration date.</summary>
    public override String GetExpirationTimeString()
    {
      // The checks run in this order. A dongle that is neither a time dongle nor SRM is
      // "unlimited". An SRM dongle still at 1 January 1970 is "unknown". A past date is "expired",
      // unless the list holds a feature other than ANALYZER_2 numbered above LICENCE_CHECK, which
      // makes it "unlimited". A future date is shown as a short date.
      if (!IsTimeDongle() && !m_bIsSRM)
        return "unlimited";

      if (m_dtExpirationDate == new DateTime(1970, 1, 1) && m_bIsSRM)
        return "unknown";

      TimeSpan time_span = m_dtExpirationDate - DateTime.Now;
      // TimeSpan.Days truncates toward zero. So an expiry 10 hours ago gives Days 0 and still
      // shows the date; only a full day past counts as expired.
      if (time_span.Days < 0)
      {
        foreach (int feature in FeatureList)
          if (feature != (int)VisionManager.Feature.ANALYZER_2 && feature > (int)VisionManager.Feature.LICENCE_CHECK)
            return "unlimited";

        return "expired";
      }

      return ExpirationDate.ToShortDateString();
    }

    /// <summary>get the Dongle-Picture for the device. Overrides VisionDongleFinder.Dongle.GetDongleImage()</summary>
    public override Image GetDongleImage()
    {
      // Chooses the picture by product ID. UpdateAnalyzer2Products and the SRM scan must already
      // have run so their product IDs are used. ANALYZER_2_SRM is not listed and falls to UNKNOWN.
      switch ((VisionManager.Product)ProductId)
      {
        case VisionManager.Product.ANALYZER_PROFESSIONAL:
        case VisionManager.Product.ANALYZER_2_PROFESSIONAL:
          return Resources.HASP_HL_Analyzer;
        case VisionManager.Product.RECORDER_PROFESSIONAL:
        case VisionManager.Product.RECORDER_ANALAYSER_COMBI:
        case VisionManager.Product.RECORDER_ANALAYSER_2_COMBI:
          return Resources.HASP_HL_Recorder;
        case VisionManager.Product.V_AMP_EDITION:
        case VisionManager.Product.V_AMP_EDITION_2:
        case VisionManager.Product.V_AMP_ANALAYSER:
        case VisionManager.Product.V_AMP_ANALAYSER_2:
          return Resources.HASP_HL_V_AMP;
        case VisionManager.Product.BRAINPATH_EDITION:
        case VisionManager.Product.BRAINPATH_ANALYZER:
        case VisionManager.Product.BRAINPATH_2_EDITION:
        case VisionManager.Product.BRAINPATH_ANALYZER_2:
          return Resources.HASP_HL_Brainpath;
        case VisionManager.Product.ANALYZER_NETWORK:
        case VisionManager.Product.ANALYZER_EDUCATION:
        case VisionManager.Product.ANALYZER_2_NETWORK:
          return Resources.HASP_HL_Analyzer_net;
        case VisionManager.Product.ANALYZER_SRM:
        case VisionManager.Product.RECORDER_SRM:
          return Resources.HASP_SRM;
        default:
          return Resources.UNKNOWN;
      }
    }
  }
}
