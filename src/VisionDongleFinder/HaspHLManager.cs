/*
 * Finds Sentinel HASP dongles and builds one Dongle object per HASP id. GetDongles first lists the
 * HASP-HL key ids. It then logs into every feature, with separate local and remote passes,
 * creating a HaspHLV3 for listed ids and a HaspHLV2 for others, and adding each feature to its
 * dongle. A LICENCE_CHECK login and direct logins into listed ids not yet found come next. Finally
 * each dongle applies the Analyzer 2 shift. The V2/V3 counters are reset on every call and kept in
 * step with the dictionary.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Xml;

using Aladdin.HASP;  
using VisionDongleFinder.Properties;


namespace VisionDongleFinder
{
  /// <summary>
  /// This class provides the HASP functions, products and dongles support.
  /// </summary>
  public class HaspHLManager : DongleManager
  {
    #region Members
    public const string HASP_DLL = "hasp_windows_67635.dll";
    

    private const String VENDOR_CODE = "YOUR_HASP_VENDOR_CODE";

    /// <summary>
    /// Refilled at the start of every GetDongles call. CheckFeature uses membership in this list to
    /// choose the V3 class.
    /// </summary>
    private List<ulong> m_ulHaspHLV3Keys = new List<ulong>();

    private const int DEFAULT_FEATURE = (int)VisionManager.Feature.LICENCE_CHECK;

    /// <summary>
    /// Number of V2 and V3 objects in the current result. FindOtherDongle compares the V3 count
    /// with the number of listed ids to decide whether direct logins are needed.
    /// </summary>
    private int m_nCountHaspV2 = 0;
    private int m_nCountHaspV3 = 0;

    #endregion

    #region Public Functions

    /// <summary>Returns a list of all dongle devices sorted by local/network and vendor code, that exists.</summary>
    public override Dictionary<ulong, Dongle> GetDongles(bool bLocal, bool bRemote)
    {
      Dictionary<ulong, Dongle> oDongleList = new Dictionary<ulong, Dongle>();

      SetHaspHLV3Keys();
      m_nCountHaspV2 = 0;
      m_nCountHaspV3 = 0;

      // The local pass uses NotRemote and the remote pass uses NotLocal. A dongle found in both
      // passes keeps the object created in the first pass.
      if (bLocal)
        SetFeatureListFromDongle(oDongleList, true);
      if (bRemote)
        SetFeatureListFromDongle(oDongleList, false);
        

      FindOtherDongle(oDongleList, bLocal, bRemote);

      // The cast expects every entry to be a HaspAbstract. The shift runs last so that it sees the
      // complete feature list.
      foreach (HaspAbstract dongle in oDongleList.Values)
        dongle.UpdateAnalyzer2Products();

      return oDongleList;
    }
    #endregion

    #region Private Functions

    ///<summary>Checks if the dongle in the list is type of the passed dongle.</summary>
    private void FindOtherDongle(Dictionary<ulong, Dongle> oDongleList, bool bLocal, bool bRemote)
    {
      // This LICENCE_CHECK login uses Classic options instead of the NotLocal/NotRemote
      // restriction, so it can find a dongle the flags exclude. The check below removes such a
      // dongle.
      CheckFeature(oDongleList, FeatureOptions.Classic, (int)VisionManager.Feature.LICENCE_CHECK);

      // the dongle should also fit to the local/remote flags
      if (oDongleList.Count > 0)
      {
        // Takes the key reached last in enumeration. If that dongle's local/network state is
        // excluded by the flags, it is removed and the matching counter is decreased; a version
        // above 3 counts as V3.
        ulong ulKey = 0;
        foreach (ulong key in oDongleList.Keys)
        {
          ulKey = key;
        }
        Dongle oDongle = oDongleList[ulKey];
        bool bLoc = oDongle.LocalDongle;
        if ((bLoc && !bLocal) || (!bLoc && !bRemote))
        {
          if (oDongle.Version > 3)
            m_nCountHaspV3--;
          else
            m_nCountHaspV2--;
          oDongleList.Remove(oDongle.HaspId);
        }
      }

      // add the HL V3 dongles. These are necessary to find the remote dongles.
      if (m_ulHaspHLV3Keys.Count > m_nCountHaspV3)
      {
        foreach (ulong HaspKey in m_ulHaspHLV3Keys)
        {
          if (oDongleList.ContainsKey(HaspKey))
            continue;

          HaspHLV3 oDongle = new HaspHLV3(VENDOR_CODE, HaspKey);
          if ((oDongle.LocalDongle && bLocal == true) || (!oDongle.LocalDongle && bRemote == true))
          {
            oDongleList.Add(HaspKey, oDongle);
            m_nCountHaspV3++;
            oDongle = null;
          }
        }
      }
    }

    /// <summary>Checks the local port for hasp-keys and sets the calues to the dictionary keys and values</summary>
    private void SetFeatureListFromDongle(Dictionary<ulong, Dongle> oDongleList, bool bLocalDongle)
    {
        // Every value of VisionManager.Feature is tried, so a dongle holding several features is
        // logged into once per feature.
        FeatureOptions oFeatureOption = bLocalDongle ? FeatureOptions.NotRemote : FeatureOptions.NotLocal;
        foreach( int nFeatureId in Enum.GetValues(typeof(VisionManager.Feature)))
          CheckFeature(oDongleList, oFeatureOption, nFeatureId);
    }

    private void CheckFeature(Dictionary<ulong, Dongle> oDongleList, FeatureOptions oFeatureOption, int nFeatureId)
    {
      // force local/remote dongle or search for all keys
      HaspFeature oFeature = HaspFeature.FromProgNum(nFeatureId);
      oFeature.SetOptions(oFeatureOption, FeatureOptions.Default);

      Hasp oHasp = new Hasp(oFeature);
      // Only two statuses are handled. A missing API library is logged and thrown to the caller. A
      // successful login creates or extends a dongle. Every other status is ignored.
      HaspStatus oStatus = oHasp.Login(VENDOR_CODE);

      switch (oStatus)
      {
        case HaspStatus.NoApiDylib:
          string strMessage = "Don't found Libary " + HASP_DLL;
          HelpHandler.WriteToLogfile("Error: " + strMessage);
          throw new Exception(strMessage + "\n");

        case HaspStatus.StatusOk:
          // If the key info cannot be read, GetHaspId returns 0 and the dongle is stored under key
          // 0.
          ulong ulHaspId = GetHaspId(oHasp);

          if (!oDongleList.ContainsKey(ulHaspId))
          {
            // Ids from the HASP-HL list become HaspHLV3 and all others become HaspHLV2. Both
            // constructors read their data from this open session.
            if (m_ulHaspHLV3Keys.Contains(ulHaspId) && !oDongleList.ContainsKey(ulHaspId))
            {
              oDongleList.Add(ulHaspId, new HaspHLV3(oHasp, VENDOR_CODE, ulHaspId));
              m_nCountHaspV3++;
            }
            else if (!oDongleList.ContainsKey(ulHaspId))
            {
              oDongleList.Add(ulHaspId, new HaspHLV2(oHasp, VENDOR_CODE, ulHaspId));
              m_nCountHaspV2++;
            } 
          }

          // add feature if exists
          if (nFeatureId != (int)VisionManager.Feature.LICENCE_CHECK)
            ((HaspAbstract)oDongleList[ulHaspId]).FeatureList.Add(nFeatureId);

          // Get used network session
          ((HaspAbstract)oDongleList[ulHaspId]).LoadKeyInfo(oHasp, nFeatureId);

          // Logout comes only after the dongle has read its data and session counts, because those
          // loaders need the open session.
          oHasp.Logout();
          break;
      }
    }

    //Input: Format= "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspformat root=\"hasp_info\"><hasp><attribute name=\"id\" /></hasp></haspformat>";
    //       Scope= "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspscope><hasp type=\"HASP-HL\" /></haspscope>
    private void SetHaspHLV3Keys()
    {
      // Starts a fresh list so ids from an earlier call do not remain. If GetData returns null,
      // the list stays empty. Each hasp element's id attribute is parsed as UInt64.
      m_ulHaspHLV3Keys = new List<ulong>();
      String sScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"+
                      "<haspscope>"+
                      "    <hasp type=\"HASP-HL\" />"+
                      "</haspscope>";
      String sFormat = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"+
                       "<haspformat root=\"hasp_info\">"+
                       "    <hasp>"+
                       "        <attribute name=\"id\" />"+
                       "    </hasp>"+
                       "</haspformat>";
      XmlDocument oDoc = GetData(sFormat, sScope);
      if (oDoc != null)
      { 
        XmlNodeList xmlKeys = oDoc.GetElementsByTagName("hasp");
        foreach (XmlNode node in xmlKeys)
          m_ulHaspHLV3Keys.Add(System.Convert.ToUInt64(node.Attributes["id"].InnerText));
      }
    }
    
    /// <summary>
    /// Returns 0 when not logged in or when the key info call fails. Otherwise it returns the text
    /// of the first haspid element.
    /// </summary>
    protected ulong GetHaspId(Hasp oHasp)
    {
      ulong ulHaspId = 0;
      if (!oHasp.IsLoggedIn())
        return ulHaspId;
      XmlDocument oDoc = new XmlDocument();
      String sInformation = String.Empty;
      HaspStatus oStatus = oHasp.GetSessionInfo(Hasp.KeyInfo, ref sInformation);

      if (oStatus == HaspStatus.StatusOk)
      {
        oDoc.LoadXml(sInformation);
        ulHaspId = System.Convert.ToUInt64(oDoc.GetElementsByTagName("haspid")[0].InnerText);
      }
      
      return ulHaspId;
    }

    /// <summary>
    /// An empty haspscope places no restriction on which keys are reported.
    /// </summary>
    public static XmlDocument GetData(String sFormat)
    {
      string sScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspscope/>";
      return GetData(sFormat, sScope);
    }

    /// <summary>
    /// Returns null only when GetInfo fails. A successful but malformed result makes LoadXml throw
    /// to the caller.
    /// </summary>
    public static XmlDocument GetData(String sFormat, String sScope)
    {
      string strResult = null;

      HaspStatus oRes = Hasp.GetInfo(sScope, sFormat, VENDOR_CODE, ref strResult);
      if (oRes != HaspStatus.StatusOk)
        return null;

      XmlDocument doc = new XmlDocument();
      doc.LoadXml(strResult);
      return doc;
    }

    /// <summary>
    /// Asks for the license managers and checks only the first entry whose ip is 127.0.0.1. It
    /// returns true when that entry's version has a major number of 14 or more, e.g. "14.1" gives
    /// true and "13.9" gives false. A one-part version such as "14" makes Version throw, and any
    /// exception, failed call or missing local entry gives false.
    /// </summary>
    public static bool CheckDriver()
    {
      try
      {
        string sFormat = "<haspformat root=\"location\">" +
                         "    <license_manager>" +
                         "        <attribute name=\"id\" />" +
                         "        <attribute name=\"ip\" />" +
                         "        <attribute name=\"time\" />" +
                         "        <element name=\"hostname\" />" +
                         "        <attribute name=\"version\" />" +
                         "     </license_manager>" +
                         "</haspformat>";
        string sScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><haspscope/>";

        string strResult = "";
        HaspStatus oRes = Hasp.GetInfo(sScope, sFormat, VENDOR_CODE, ref strResult);
        if (oRes != HaspStatus.StatusOk)
          return false;

        if (string.IsNullOrEmpty(strResult))
          return false;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(strResult); 

        foreach (XmlElement oElement in doc.SelectNodes("location/license_manager"))
        {
          if (oElement.GetAttribute("ip") == "127.0.0.1")
          {
            string strVersion = oElement.GetAttribute("version");
            Version oDriverVersion = new Version(strVersion);
            return oDriverVersion.Major >= 14;
          }
        }
        return false;
      }
      catch
      {
        return false;
      }
    }

   #endregion
    
  }
}
