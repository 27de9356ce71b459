/*
 * A HASP HL dongle on USB. Its constructor stores the vendor code and id, then fills the product,
 * licence, network, expiry and C2V data from the session the caller logged into. It always counts
 * as a time dongle.
 */
using System;


using Aladdin.HASP;
using VisionDongleFinder.Properties;

namespace VisionDongleFinder
{
  public class HaspHLV2 :HaspAbstract
  {
    public HaspHLV2(Hasp oHasp, String strVendorCode, ulong ulHaspId)
    {
      m_strVendorCode = strVendorCode;
      m_usPortType = (ushort)DongleManager.Port.USB;
      m_ulHaspId = ulHaspId;
      
      m_fVersion = 2.16f;
      
      LoadMemoryData(oHasp);
      LoadRemoteData(oHasp);
      LoadExpirationDate(oHasp);
      LoadC2VInfo(oHasp);
    }

    public override String DongleTypeAsString()
    {
      return "HaspHL";
    }

    public override String GetPort()
    {
      return "USB";
    }

    public override bool IsTimeDongle()
    {
      return true;
    }
  }
}
