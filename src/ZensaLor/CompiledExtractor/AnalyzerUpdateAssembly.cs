/*
 * Exposes one fixed identity string through a static read-only property.
 */
using System.Security.Cryptography;
using System.Windows.Forms;


namespace ZensaLor.CompiledExtractor
{
    public class AnalyzerUpdateAssembly
    {
        static public string Identity { get { return "SelfExtractingVDF"; } }
    }


}
