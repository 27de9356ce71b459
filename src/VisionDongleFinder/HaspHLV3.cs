/*
 * Represents a HASP HL or Sentinel HASP key whose id is in the HASP-HL list. Both constructors end
 * in InitHaspHLV3. It reads the version and model by id, then the memory, network, expiry and C2V
 * data from the logged-in session, and finally scans the key's features to decide whether it is an
 * SRM dongle. The model controls IsTimeDongle. The SRM result overrides the product ID read from
 * memory and changes the port, type and expiry texts.
 */
using System;

using System.Xml;

using Aladdin.HASP;
using VisionDongleFinder.Properties;

namespace VisionDongleFinder
{
  public class HaspHLV3 : HaspAbstract
  {
    #region Constructor

    /// <summary>
    /// Uses the session the caller has already logged into.
    /// </summary>
    public HaspHLV3(Hasp oHasp, String strVendorCode, ulong ulHaspId)
    {
      m_strVendorCode = strVendorCode;
      m_ulHaspId = ulHaspId;

      InitHaspHLV3(oHasp);
    }

    /// <summary>
    /// Logs in by itself with the default feature, scoped to this one id, and logs out after
    /// loading. If that login fails, nothing is loaded and only the vendor code and id are set.
    /// </summary>
    public HaspHLV3(String strVendorCode, ulong ulHaspId) 
    {
      m_strVendorCode = strVendorCode;
      m_ulHaspId = ulHaspId;

      String sScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                      "<haspscope>" +
                      "    <hasp id=\"" + m_ulHaspId + "\" />" +
                      "</haspscope>";
      Hasp oHasp = new Hasp(HaspFeature.Default);
      HaspStatus oStatus = oHasp.Login(strVendorCode, sScope);

      if (oStatus == HaspStatus.StatusOk)
      {
        InitHaspHLV3(oHasp);
        oHasp.Logout();
      }
    }
    #endregion

    #region Helper functions

    private void InitHaspHLV3(Hasp oHasp)
    {
      m_usPortType = (ushort)DongleManager.Port.USB;
      // Main data needs only the id. Memory data must come before the SRM scan so that the scan
      // can override the product ID read from memory.
      LoadMainData();
      LoadMemoryData(oHasp);
      LoadRemoteData(oHasp);
      LoadExpirationDate(oHasp);
      LoadC2VInfo(oHasp);
      LoadSRMInfo();
    }

    private void LoadSRMInfo()
    {
      string sScope =
        "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
        "<haspscope>" +
        "    <hasp id=\"" + m_ulHaspId + "\" />" +
        "</haspscope>";

      String sFormat = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
        "<haspformat root=\"hasp_info\">" +
        "    <feature>" +
        "        <attribute name=\"id\" />" +
        "        <element name=\"license\" />" +
        "        <hasp>" +
        "          <attribute name=\"id\" />" +
        "          <attribute name=\"type\" />" +
        "        </hasp>" +
        "    </feature>" +
        "</haspformat>";

      string strResult = null;
      HaspStatus oRes = Hasp.GetInfo(sScope, sFormat, m_strVendorCode, ref strResult);
      // On failure the product stays as read from memory and the dongle is not SRM.
      if (oRes != HaspStatus.StatusOk)
        return;

      bool bAnalyzer = false;
      bool bAnalyzer2 = false;
      bool bRecorder = false;

      try
      {
        // Input: "<?xml version="1.0" encoding="UTF-8" ?>"+
        //       " <hasp_info>"+
        //       "    <feature id="0">" + "<license>985780</license>"+
        //       "        <hasp id="2959006890" type="HASP-HL" />"+
        //       "    </feature>" +
        //       "    <feature id="100">" + "<license>3318096</license>" +
        //       "        <hasp id="2959006890" type="HASP-HL" />" +
        //       "    </feature>" +
        //       "    <feature id="200">" + "<license>6965076</license>" +
        //       "        <hasp id="2959006890" type="HASP-HL" />" +
        //       "    </feature>" +
        //       " </hasp_info>";

        XmlDocument oDoc = new XmlDocument();
        oDoc.LoadXml(strResult);

        int nId;
        foreach (XmlElement oElement in oDoc.DocumentElement.SelectNodes("feature"))
        {
          if (!int.TryParse(oElement.GetAttribute("id"), out nId))
            continue;

          // Any non-zero feature id marks the key as a recorder SRM; ids 100 and 200 also mark the
          // analyzer variants.
          if (nId != 0) 
            bRecorder = true;
          
          if (nId == 100)
            bAnalyzer = true;
          
          if (nId == 200) 
            bAnalyzer2 = true;
        }
      }
      catch
      {
        // unreadable feature information: no SRM dongle
      }

      // The branches run in order and the last true one wins. With the sample features 0, 100 and
      // 200, all three flags are set and the product ends as ANALYZER_SRM. Only this branch sets
      // m_bIsSRM, but it is true whenever either analyzer flag is.
      if (bRecorder)
      {
        m_usProductId = (ushort)VisionManager.Product.RECORDER_SRM;
        m_eDongleType = DongleManager.Type.HASPSRM;
        m_bIsSRM = true;
      }
      if (bAnalyzer2)
      {
        m_usProductId = (ushort)VisionManager.Product.ANALYZER_2_SRM; 
        m_eDongleType = DongleManager.Type.HASPSRM;
      }
      if (bAnalyzer)
      {
        m_usProductId = (ushort)VisionManager.Product.ANALYZER_SRM;
        m_eDongleType = DongleManager.Type.HASPSRM;
      }

      return;
    }

    private void LoadMainData()
    {
      String sFormat = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                       "<haspformat root=\"hasp_info\">" +
                       "    <hasp>" +
                       "        <attribute name=\"id\" />" +
                       "        <attribute name=\"type\" />" +
                       "        <attribute name=\"version\" />" +
                       "        <attribute name=\"key_model\" />" +
                       "    </hasp>" +
                       "</haspformat>";
      String scope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                      "<haspscope>" +
                      "    <hasp id=\"" + m_ulHaspId.ToString() + "\" />" +
                      "</haspscope>";
      

      XmlDocument oDoc = HaspHLManager.GetData(sFormat, scope);
      if (oDoc != null)
      {
        XmlNodeList xmlHaspList = oDoc.GetElementsByTagName("hasp");
        foreach (XmlNode node in xmlHaspList)
        { 
          // Parsing with the invariant culture treats a dot as the decimal separator on any system
          // locale. If several hasp elements are returned, the last one's version and model are
          // kept.
          m_fVersion = float.Parse(node.Attributes["version"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
          m_strModel = node.Attributes["key_model"].InnerText;
        }
      }
    }

    /// <summary>
    /// For SRM keys, a non-empty server IP, which LoadRemoteData sets for network keys, gives
    /// "Remote / USB".
    /// </summary>
    public override String GetPort()
    {
      if (m_bIsSRM)
      { 
        if (!String.IsNullOrEmpty(m_strServerIP))
          return "Remote / USB";
        return "Local / USB";
      }
      return "USB";
    }

    #endregion

    #region Overrides

    public override String DongleTypeAsString()
    {
      if (m_bIsSRM)
        return "Sentinel HASP";
      return "HaspHL";
    }

    /// <summary>
    /// Uses the model text read by LoadMainData. Only "NetTime" and "Time" count as time dongles;
    /// an unread or unknown model gives false.
    /// </summary>
    public override bool IsTimeDongle()
    {
      switch (m_strModel)
      {
        case "Basic":
        case "Drive":
        case "Max":
        case "Net10":
        case "Net50":
        case "Net250":
        case "Pro":
          return false;
        case "NetTime":
        case "Time":
          return true;
        default:
          return false;
      }
    }

    #endregion
  }

}
