/*
 * Scans for copy-protection dongles and turns the results into stacked licence panels plus a
 * plain-text export. StartScan checks the user's settings and asks the HaspHL manager, then the
 * Hardlock manager, for dongles. It gathers them in one dictionary keyed by ulong. DisplayDongles
 * walks that dictionary and maps each product id to a display name through the table built in the
 * constructor. It adds one panel per dongle to the given container and appends the panel's text to
 * the export buffer, which ExportText returns, so the expected order is StartScan, DisplayDongles,
 * ExportText.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using VisionDongleFinder.Properties; 


namespace VisionDongleFinder
{
    public class VisionManager
    {
        /// <summary>
        /// The underlying ushort matches the dongle's ProductId, so a member casts straight to a
        /// key of the product table. Ids 3, 12 and 13 have neither a member nor a table entry.
        /// </summary>
        public enum Product : ushort
        {
            UNKNOWN = 0,
            ANALYZER_PROFESSIONAL = 1,
            RECORDER_PROFESSIONAL = 2,
            RECORDER_ANALAYSER_COMBI = 4,
            V_AMP_EDITION = 5,
            BRAINPATH_EDITION = 6,
            V_AMP_ANALAYSER = 7,
            BRAINPATH_ANALYZER = 8,
            ANALYZER_NETWORK = 9,
            ANALYZER_EDUCATION = 10,
            /// <summary>2.0</summary>
            ANALYZER_2_PROFESSIONAL = 11,
            /// <summary>2.0</summary>
            RECORDER_ANALAYSER_2_COMBI = 14,
            V_AMP_EDITION_2 = 15,
            BRAINPATH_2_EDITION = 16,
            V_AMP_ANALAYSER_2 = 17,
            BRAINPATH_ANALYZER_2 = 18,
            ANALYZER_2_NETWORK = 19,

            ANALYZER_SRM = 20,
            RECORDER_SRM = 21,
            UNKNOWN_SRM = 22,
            ANALYZER_2_SRM = 23,
        }
        /// <summary>
        /// Keys of a dongle's NetMaxUser map; DisplayDongles reads only ANALYZER_2, to fill the
        /// network Analyzer 2 licence count.
        /// </summary>
        public enum Feature
        {
            ANALYZER_TIME_LIMIT = 1,
            RECORDER_TIME_LIMIT = 2,
            LICENCE_CHECK = 5,
            ANALYZER_FULL = 9,
            RECORDER_FULL = 10,
            ANALYZER_2 = 12
        }
        //********Constants**************
        const int MARGIN = 2; 

        //********Fields*****************
        //Member variables 
        private StringBuilder m_strExport; 
        /// <summary>
        /// Filled once in the constructor. Lookups go by key, not by the stored VisionProduct's own
        /// ProductId, which is 0 for keys 0 and 20 to 22.
        /// </summary>
        private Dictionary< int, VisionProduct > m_ProductList = new Dictionary<int, VisionProduct>();
        /// <summary>
        /// Holds the dongles from the latest scan. DisplayDongles uses each key, as text, for the
        /// Name of that dongle's panel.
        /// </summary>
        private Dictionary<ulong, Dongle> m_aDongleList = new Dictionary<ulong, Dongle>(); 
        private List<string> m_aMessage = new List<string>();
        private HardlockManager m_Hardlock = new HardlockManager();
        private HaspHLManager m_HaspHL = new HaspHLManager();

        //********Constructors***********
        public VisionManager()
		{			
            //Definition of dongles known by HL-VDD-windows
            m_ProductList.Add(1, new VisionProduct(1, "Analyzer Professional", "U", 1, false));
            m_ProductList.Add(2, new VisionProduct(2, "Recorder Professional", "UR", 2, false));
            m_ProductList.Add(4, new VisionProduct(4, "Recorder/Analyzer Combi", "URA", 1, false));
            m_ProductList.Add(5, new VisionProduct(5, "V-Amp Edition", "VURA", 1, false));
            m_ProductList.Add(6, new VisionProduct(6, "BrainPath Edition (Miveno) ", "BPRA", 1, false));
            m_ProductList.Add(7, new VisionProduct(7, "V-Amp Analyzer", "VA", 1, false));
            m_ProductList.Add(8, new VisionProduct(8, "BrainPath Analyzer (Miveno)", "BPA", 1, false));
            m_ProductList.Add(9, new VisionProduct(9, "Analyzer Network", "N", 1, false));
            m_ProductList.Add(10, new VisionProduct(10, "Analyzer Education", "E", 3, false));
            m_ProductList.Add(11, new VisionProduct(11, "Analyzer 2 Professional", "U", 1, false));
            m_ProductList.Add(14, new VisionProduct(14, "Recorder/Analyzer 2 Combi", "URA", 1, false));
            m_ProductList.Add(15, new VisionProduct(15, "V-Amp Edition 2", "VURA", 1, false));
            m_ProductList.Add(16, new VisionProduct(16, "BrainPath 2 Edition (Miveno)", "BPRA", 1, false));
            m_ProductList.Add(17, new VisionProduct(17, "V-Amp Analyzer 2", "VA", 1, false));
            m_ProductList.Add(18, new VisionProduct(18, "BrainPath Analyzer 2 (Miveno)", "BPA", 1, false));
            m_ProductList.Add(19, new VisionProduct(19, "Analyzer 2 Network", "N", 1, false));

            // Key 0 is the fallback DisplayDongles uses for any product id missing from this
            // table, so it must stay registered or the name lookup there throws
            // KeyNotFoundException.
            m_ProductList.Add(0, new VisionProduct(0, "Unknown. Multiple dongles or formatted dongle plugged in?", "", 0, false));
            m_ProductList.Add(20, new VisionProduct(0, "Analyzer Sentinel HASP Dongle", "", 0, false));
            m_ProductList.Add(21, new VisionProduct(0, "Recorder Sentinel HASP Dongle", "", 0, false));
            m_ProductList.Add(22, new VisionProduct(0, "Unknown Sentinel HASP Dongle", "", 0, false));
		}

        //********Properties*************
        public List<string> MessageList
        {
            get { return m_aMessage; }
        }
        public Dictionary< ulong, Dongle> DongleList
        {
            get { return m_aDongleList; }
        }        
        //********Methods****************
        public void StartScan()
        {
            HelpHandler.WriteToLogfile("Dongle Scan started ...");
            HelpHandler.WriteToLogfile("Local: " + Properties.Settings.Default.bLocal + 
                                        " Network: " + Properties.Settings.Default.bRemote);
            HelpHandler.WriteToLogfile("HaspHL: " + Properties.Settings.Default.bHaspHL +
                                        " Hardlock: " + Properties.Settings.Default.bHardlock);
            // Both settings default to True. With both off there is nothing to search, so the scan
            // stops before the dongle list is touched and the previous results stay in place.
            if (Properties.Settings.Default.bLocal == false && Properties.Settings.Default.bRemote == false)
            {
                string strMessage = "No licence type selected! Dongle scan not possible. " +
                                    "Go to settings menu an seleced one or more licence type.";
                UserMessages.DisplayInfo(strMessage);
                HelpHandler.WriteToLogfile("Error: " + strMessage );
                return; 
            }
            //Check dongle type selected
            if (Properties.Settings.Default.bHardlock == false && Properties.Settings.Default.bHaspHL == false)
            {
                string strMessage = "No guard type selected! Dongle scan not possible. " +
                                  "Go to settings menu an seleced one or more guard type.";
                UserMessages.DisplayInfo(strMessage);
                HelpHandler.WriteToLogfile("Error: " + strMessage); 
                return;
            }
            //Dongle scan                       
            m_aDongleList.Clear();
            if (Properties.Settings.Default.bHaspHL == true)
            {
                HelpHandler.WriteToLogfile("Scan HaspHL V2/3 started ...");
                // Assignment replaces the whole list with the HaspHL result, so this branch must
                // run before the Hardlock one or Hardlock entries would be dropped. When bHaspHL
                // is false the list, cleared above, takes only the Hardlock entries.
                m_aDongleList = m_HaspHL.GetDongles(Properties.Settings.Default.bLocal, Properties.Settings.Default.bRemote);
                HelpHandler.WriteToLogfile("Scan HaspHL V2/3 End");
            }
            if (Properties.Settings.Default.bHardlock == true)
            {
                HelpHandler.WriteToLogfile("Scan Hardlock started ...");
                Dictionary<ulong, Dongle> aHardlockDongles = m_Hardlock.GetDongles(Properties.Settings.Default.bLocal, Properties.Settings.Default.bRemote);                
                //copy to main list
                foreach (Hardlock oDongle in aHardlockDongles.Values)
                {
                    // Keyed by module address cast to ulong; Dictionary.Add throws
                    // ArgumentException if that key is already present. The loop casts every value
                    // to Hardlock, so the manager must return only Hardlock instances.
                    m_aDongleList.Add((ulong)oDongle.ModulAddress, oDongle);
                }
                HelpHandler.WriteToLogfile("Scan Hardlock End");
            }
            HelpHandler.WriteToLogfile("Dongle Scan End"); 

        }

        
        //Export all data of all dongles 
        public string ExportText
        {
            // The buffer is created in DisplayDongles, so that method has to run before this
            // property is read.
            get { return m_strExport.ToString(); }
        }

        public void DisplayDongles(Panel oMainPanel, EventHandler eventScan)
        {
            // A fresh buffer per call, so the export covers only the dongles shown this time and
            // stays empty when there are none. Panels are only ever added to oMainPanel here,
            // never removed.
            m_strExport = new StringBuilder(); 
            if (m_aDongleList.Count > 0)
            {
                //Visible panel
                pnLicencePanel oLicencePanel = null; 
                int nYPosition = MARGIN;
                int nCount = 1;

                foreach (KeyValuePair<ulong, Dongle> kvp in m_aDongleList)
                {
                    oLicencePanel = new pnLicencePanel();
                    oLicencePanel.Location = new Point(MARGIN, nYPosition);
                    oLicencePanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
                    
                    //Special case because HaspHL protection keys can't be distinguished form HASP SL - SL AdminControl keys
                    ushort usProductId = kvp.Value.ProductId;
                    // Example: a dongle reporting product id 3 has no key 3, so it is shown under
                    // key 0's name; without this swap the indexer below would throw.
                    if (m_ProductList.ContainsKey(usProductId) == false)
                    {
                        usProductId = (ushort)VisionManager.Product.UNKNOWN; 
                    }

                    // Recognised only by the type's display string; for these dongles the licence
                    // id is shown as not applicable.
                    bool bIsHaspSL = ( kvp.Value.DongleTypeAsString() == "Sentinel HASP");  

                    oLicencePanel.Port = kvp.Value.GetPort(); 
                    oLicencePanel.LicenceId = (bIsHaspSL == true)? "not applicable" : kvp.Value.LicenceId.ToString();
                    oLicencePanel.LicenceName = m_ProductList[usProductId].Name;
                    oLicencePanel.DongleType = kvp.Value.DongleTypeAsString(); 
                    oLicencePanel.Version = kvp.Value.Version.ToString();
                    oLicencePanel.ExpirationTime = kvp.Value.GetExpirationTimeString();
                    oLicencePanel.HaspId = kvp.Value.HaspId.ToString( );
                    oLicencePanel.Image = kvp.Value.GetDongleImage();
                    // Lets the panel be found in the container's Controls by its dongle key.
                    oLicencePanel.Name = kvp.Key.ToString(); 
                    oLicencePanel.RescanRequired +=eventScan; 
                    if (kvp.Value.LocalDongle == false)
                    {
                        // Network dongles only: the Analyzer 2 count is the NetMaxUser entry for
                        // ANALYZER_2, or 0 when that feature is absent. Local dongles keep the
                        // panel's own defaults for all three counts.
                        oLicencePanel.Analyzer2Licences = kvp.Value.NetMaxUser.ContainsKey(VisionManager.Feature.ANALYZER_2) ? kvp.Value.NetMaxUser[VisionManager.Feature.ANALYZER_2] : (short)0;
                        // licence not shown for network dongles where no user logged in
                        oLicencePanel.LoggedInLicences = -1;
                        oLicencePanel.SummaryLicences = -1;
                    }
                    oLicencePanel.SetButtonTag(kvp.Value); 


                    //different content and layouting for hardlock and HaspHL 

                    if (kvp.Value.DongleType() == DongleManager.Type.HARDLOCK)
                    {
                        oLicencePanel.SetLayout(false, false, false); 
                    }
                    else
                    {
                        oLicencePanel.SetLayout(true, false, true);
                    }


                    // Stacks panels top down: with MARGIN 2 and a panel 100 high, the first sits
                    // at y 2 and the next at y 104.
                    nYPosition += (MARGIN + oLicencePanel.Height);

                    oMainPanel.Controls.Add(oLicencePanel);

                    //Save data for export
                    m_strExport.AppendLine(nCount.ToString()); 
                    // Each export block is the running number, this panel's text and a blank line,
                    // e.g. 1, text, blank, 2, text, blank for two dongles.
                    m_strExport.AppendLine(oLicencePanel.GetPanelText(kvp.Value));
                    m_strExport.AppendLine();
                    nCount++; 
                }
            }
        }

        public string GetExportString()
        {
            return string.Empty;
        }
    
    }    

}
