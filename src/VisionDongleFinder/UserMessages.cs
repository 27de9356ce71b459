/*
 * Shows modal message boxes with a single OK button, either informational with an asterisk icon or
 * an error with a hand icon; both block until dismissed.
 */
using System.Windows.Forms;

namespace VisionDongleFinder
{
    public static class UserMessages
    {
        public static void DisplayInfo(string strMessage)
        {
            MessageBox.Show(strMessage, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
        }

        public static void DisplayError(string strMessage)
        {
            MessageBox.Show(strMessage, "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
 
        }


    }
}
