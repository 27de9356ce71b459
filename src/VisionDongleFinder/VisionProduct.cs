/*
 * Holds one product record: id, display name, label prefix, feature id and network flag, all set
 * once by the constructor and exposed read-only. VisionManager keeps a table of these keyed by
 * product id and reads Name for each dongle it displays.
 */
namespace VisionDongleFinder
{
    public class VisionProduct
    {
        //********Fields*****************
        //Member variables 
        private ushort m_nProductId; 
        /// <summary>
        /// Starts empty, but the constructor always overwrites it, so a null argument leaves it
        /// null.
        /// </summary>
        private string m_strName = string.Empty; 
        private string m_strLabelPrefix = string.Empty;
        private ushort m_usFeatureId;
        /// <summary>
        /// Every entry VisionManager builds passes false here.
        /// </summary>
        private bool m_bNetwork;

        //********Constructors***********
        public VisionProduct( ushort nProductId, string strName, string strPrefix, ushort usFeatureId, bool bNetwork)
        {
            m_nProductId = nProductId;            
            m_strName = strName;
            m_strLabelPrefix = strPrefix;
            m_usFeatureId = usFeatureId;
            m_bNetwork = bNetwork; 
        }

        //********Properties*************
        public ushort ProductId
        {
            get {return m_nProductId;}
        }
        public string Name
        {
            get { return m_strName; }
        }
        public string LabelPrefix
        {
            get { return m_strLabelPrefix; }
        }
        public ushort  FeatureId
        {
            get { return m_usFeatureId; }
        }
        public bool NetworkDongle
        {
            get { return m_bNetwork; }
        }
        //********Methods****************
    }
}
