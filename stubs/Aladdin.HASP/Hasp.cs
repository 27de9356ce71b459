/*
 * STAND-IN for the HASP runtime's .NET API (assembly hasp_net_windows, namespace Aladdin.HASP).
 * The real library reaches HASP keys through the vendor's driver and devices, which can't be had
 * here. This one holds only the members that VisionDongleFinder calls and answers every call from
 * the XML key file named by the environment variable HASP_KEY_FILE; with no variable or no file,
 * no key is attached. The file's form is shown in stubs/Aladdin.HASP/keys.xml:
 *   <hasp id type version key_model nethasptype serveraddress expirationdate> one attached key;
 *     <memory at ushort|int/> a value in its memory, <prognum id maxlogins currentlogins/> a
 *     program-number feature, <feature id license/> a Sentinel feature;
 *   <license_manager id ip time version hostname/> a licence manager that answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Aladdin.HASP
{
  public enum HaspStatus
  {
    StatusOk = 0,
    NotLoggedIn = 1,
    FeatureNotFound = 2,
    KeyNotFound = 3,
    InvalidFormat = 4,
    InvalidAddress = 5,
    NoApiDylib = 6
  }

  [Flags]
  public enum FeatureOptions
  {
    Default = 0,
    Classic = 1,
    NotLocal = 2,
    NotRemote = 4
  }

  public class HaspFeature
  {
    /// <summary>Program number of the feature; -1 is the default feature that every key holds.</summary>
    internal int m_nProgNum;
    internal FeatureOptions m_eOptions = FeatureOptions.Default;

    private HaspFeature(int nProgNum)
    {
      m_nProgNum = nProgNum;
    }

    public static HaspFeature Default { get { return new HaspFeature(-1); } }

    public static HaspFeature FromProgNum(int nProgNum)
    {
      return new HaspFeature(nProgNum);
    }

    /// <summary>Adds the first options and takes away the second.</summary>
    public void SetOptions(FeatureOptions eAdd, FeatureOptions eRemove)
    {
      m_eOptions = (m_eOptions | eAdd) & ~eRemove;
    }
  }

  public class Hasp
  {
    public const string KeyInfo = "<haspformat format=\"keyinfo\"/>";
    public const string SessionInfo = "<haspformat format=\"sessioninfo\"/>";
    private const string KeyFileVariable = "HASP_KEY_FILE";

    private HaspFeature m_oFeature;
    private XmlElement m_oKey;
    private XmlElement m_oProgNum;

    public Hasp(HaspFeature oFeature)
    {
      m_oFeature = oFeature;
    }

    public HaspStatus Login(string strVendorCode)
    {
      return Login(strVendorCode, "<haspscope/>");
    }

    /// <summary>Logs into the first key of the scope that holds the feature and that its options reach.</summary>
    public HaspStatus Login(string strVendorCode, string strScope)
    {
      List<XmlElement> aKeys = KeysInScope(LoadKeyFile(), strScope);
      if (aKeys == null)
        return HaspStatus.InvalidFormat;
      if (aKeys.Count == 0)
        return HaspStatus.KeyNotFound;

      foreach (XmlElement oKey in aKeys)
      {
        bool bNetwork = IsNetworkKey(oKey);
        if ((bNetwork && (m_oFeature.m_eOptions & FeatureOptions.NotRemote) != 0) ||
            (!bNetwork && (m_oFeature.m_eOptions & FeatureOptions.NotLocal) != 0))
          continue;

        XmlElement oProgNum = null;
        if (m_oFeature.m_nProgNum >= 0)
        {
          oProgNum = (XmlElement)oKey.SelectSingleNode("prognum[@id='" + m_oFeature.m_nProgNum + "']");
          if (oProgNum == null)
            continue;
        }
        m_oKey = oKey;
        m_oProgNum = oProgNum;
        return HaspStatus.StatusOk;
      }
      return HaspStatus.FeatureNotFound;
    }

    public HaspStatus Logout()
    {
      if (m_oKey == null)
        return HaspStatus.NotLoggedIn;
      m_oKey = null;
      m_oProgNum = null;
      return HaspStatus.StatusOk;
    }

    public bool IsLoggedIn()
    {
      return m_oKey != null;
    }

    /// <summary>Answers keyinfo, sessioninfo and updateinfo for the key logged in.</summary>
    public HaspStatus GetSessionInfo(string strFormat, ref string strInfo)
    {
      if (m_oKey == null)
        return HaspStatus.NotLoggedIn;

      switch (FormatName(strFormat))
      {
        case "keyinfo":
          string strReach = IsNetworkKey(m_oKey)
            ? "<nethasptype>" + m_oKey.GetAttribute("nethasptype") + "</nethasptype>" +
              "<serveraddress><address>" + m_oKey.GetAttribute("serveraddress") + "</address></serveraddress>"
            : "<nethasptype>0</nethasptype>";
          strInfo = "<hasp_info><keyinfo><haspid>" + m_oKey.GetAttribute("id") + "</haspid>" + strReach + "</keyinfo></hasp_info>";
          return HaspStatus.StatusOk;
        case "sessioninfo":
          strInfo = "<hasp_info><session>" +
                    Element("expirationdate", m_oKey) + Element("maxlogins", m_oProgNum) + Element("currentlogins", m_oProgNum) +
                    "</session></hasp_info>";
          return HaspStatus.StatusOk;
        case "updateinfo":
          strInfo = C2V(m_oKey);
          return HaspStatus.StatusOk;
        default:
          return HaspStatus.InvalidFormat;
      }
    }

    /// <summary>
    /// Answers a scope and a format without a login: the keys, their features or the licence
    /// managers, with the attributes and elements that the format names, or a key's update info.
    /// </summary>
    public static HaspStatus GetInfo(string strScope, string strFormat, string strVendorCode, ref string strInfo)
    {
      XmlDocument oFile = LoadKeyFile();
      List<XmlElement> aKeys = KeysInScope(oFile, strScope);
      XmlDocument oFormat = new XmlDocument();
      try
      {
        oFormat.LoadXml(strFormat);
      }
      catch (XmlException)
      {
        return HaspStatus.InvalidFormat;
      }
      if (aKeys == null)
        return HaspStatus.InvalidFormat;

      if (oFormat.DocumentElement.GetAttribute("format") == "updateinfo")
      {
        if (aKeys.Count == 0)
          return HaspStatus.KeyNotFound;
        strInfo = C2V(aKeys[0]);
        return HaspStatus.StatusOk;
      }

      string strRoot = oFormat.DocumentElement.GetAttribute("root");
      XmlDocument oResult = new XmlDocument();
      oResult.AppendChild(oResult.CreateElement(strRoot == string.Empty ? "hasp_info" : strRoot));
      foreach (XmlElement oPart in oFormat.DocumentElement.SelectNodes("*"))
      {
        List<XmlElement> aItems = new List<XmlElement>();
        if (oPart.Name == "hasp")
          aItems.AddRange(aKeys);
        else
        {
          foreach (XmlElement oItem in oFile.DocumentElement.SelectNodes(oPart.Name))
            aItems.Add(oItem);
          foreach (XmlElement oKey in aKeys)
            foreach (XmlElement oItem in oKey.SelectNodes(oPart.Name))
              aItems.Add(oItem);
        }
        foreach (XmlElement oItem in aItems)
          Render(oPart, oItem, oResult.DocumentElement);
      }
      strInfo = oResult.OuterXml;
      return HaspStatus.StatusOk;
    }

    public HaspFile GetFile()
    {
      return new HaspFile(m_oKey);
    }

    #region Key file

    private static XmlDocument LoadKeyFile()
    {
      XmlDocument oFile = new XmlDocument();
      string strPath = Environment.GetEnvironmentVariable(KeyFileVariable);
      if (!string.IsNullOrEmpty(strPath) && File.Exists(strPath))
        oFile.Load(strPath);
      else
        oFile.LoadXml("<hasp_keys/>");
      return oFile;
    }

    /// <summary>The keys that fit one of the scope's hasp elements in all its attributes; all keys for an empty scope; null for a scope that can't be read.</summary>
    private static List<XmlElement> KeysInScope(XmlDocument oFile, string strScope)
    {
      XmlDocument oScope = new XmlDocument();
      try
      {
        oScope.LoadXml(strScope);
      }
      catch (XmlException)
      {
        return null;
      }
      XmlNodeList aFilters = oScope.DocumentElement.SelectNodes("hasp");
      List<XmlElement> aKeys = new List<XmlElement>();
      foreach (XmlElement oKey in oFile.DocumentElement.SelectNodes("hasp"))
      {
        bool bFits = aFilters.Count == 0;
        foreach (XmlElement oFilter in aFilters)
        {
          bool bAll = true;
          foreach (XmlAttribute oAttribute in oFilter.Attributes)
            bAll &= oKey.GetAttribute(oAttribute.Name) == oAttribute.Value;
          bFits |= bAll;
        }
        if (bFits)
          aKeys.Add(oKey);
      }
      return aKeys;
    }

    private static bool IsNetworkKey(XmlElement oKey)
    {
      int nType;
      return int.TryParse(oKey.GetAttribute("nethasptype"), out nType) && nType > 0;
    }

    private static string FormatName(string strFormat)
    {
      try
      {
        XmlDocument oFormat = new XmlDocument();
        oFormat.LoadXml(strFormat);
        return oFormat.DocumentElement.GetAttribute("format");
      }
      catch (XmlException)
      {
        return string.Empty;
      }
    }

    /// <summary>The element named after one of the item's attributes, or nothing if it has none.</summary>
    private static string Element(string strName, XmlElement oItem)
    {
      if (oItem == null || !oItem.HasAttribute(strName))
        return string.Empty;
      return "<" + strName + ">" + oItem.GetAttribute(strName) + "</" + strName + ">";
    }

    /// <summary>The update (C2V) text of a key: its whole record from the key file.</summary>
    private static string C2V(XmlElement oKey)
    {
      return "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><hasp_info>" + oKey.OuterXml + "</hasp_info>";
    }

    /// <summary>Writes one item as the format part asks: its attributes, elements and, for a feature, its key.</summary>
    private static void Render(XmlElement oPart, XmlElement oItem, XmlElement oParent)
    {
      XmlElement oOut = oParent.OwnerDocument.CreateElement(oPart.Name);
      oParent.AppendChild(oOut);
      foreach (XmlElement oAsk in oPart.SelectNodes("*"))
      {
        string strName = oAsk.GetAttribute("name");
        if (oAsk.Name == "attribute" && oItem.HasAttribute(strName))
          oOut.SetAttribute(strName, oItem.GetAttribute(strName));
        else if (oAsk.Name == "element" && oItem.HasAttribute(strName))
          oOut.AppendChild(oParent.OwnerDocument.CreateElement(strName)).InnerText = oItem.GetAttribute(strName);
        else if (oAsk.Name == "hasp" && oItem.ParentNode is XmlElement && oItem.ParentNode.Name == "hasp")
          Render(oAsk, (XmlElement)oItem.ParentNode, oOut);
      }
    }

    #endregion
  }

  /// <summary>The memory of the key logged in: 4096 bytes, zero but for the file's memory values.</summary>
  public class HaspFile
  {
    private byte[] m_aMemory = new byte[4096];

    public int FilePos { get; set; }

    internal HaspFile(XmlElement oKey)
    {
      if (oKey == null)
        return;
      foreach (XmlElement oValue in oKey.SelectNodes("memory"))
      {
        int nAt = int.Parse(oValue.GetAttribute("at"));
        byte[] aBytes = oValue.HasAttribute("int")
          ? BitConverter.GetBytes(int.Parse(oValue.GetAttribute("int")))
          : BitConverter.GetBytes(ushort.Parse(oValue.GetAttribute("ushort")));
        Array.Copy(aBytes, 0, m_aMemory, nAt, aBytes.Length);
      }
    }

    public HaspStatus Read(ref ushort usValue)
    {
      if (FilePos < 0 || FilePos + 2 > m_aMemory.Length)
        return HaspStatus.InvalidAddress;
      usValue = BitConverter.ToUInt16(m_aMemory, FilePos);
      return HaspStatus.StatusOk;
    }

    public HaspStatus Read(ref int nValue)
    {
      if (FilePos < 0 || FilePos + 4 > m_aMemory.Length)
        return HaspStatus.InvalidAddress;
      nValue = BitConverter.ToInt32(m_aMemory, FilePos);
      return HaspStatus.StatusOk;
    }

    public void Dispose()
    {
      m_aMemory = null;
    }
  }
}
