// Stand-in for the maker's library (Telviro.Common.Base): strings from a resource table.
using System;
using System.Reflection;
using System.Resources;
using Telviro.Interfaces.Common.Base.Utils;

namespace Telviro.Common.Base.Utils
{
    /// <summary>
    /// Reads strings from the .resources table embedded in the given assembly.
    /// </summary>
    public class CResourceManagerEx
    {
        private readonly ResourceManager m_oResourceManager;
        private readonly ENoMessageAction m_eNoMessageAction;

        public CResourceManagerEx(String i_sBaseName, Assembly i_oAssembly, ENoMessageAction i_eNoMessageAction)
        {
            m_oResourceManager = new ResourceManager(i_sBaseName, i_oAssembly);
            m_eNoMessageAction = i_eNoMessageAction;
        }

        public bool p_bCascadeResource { get; set; }

        /// <summary>
        /// A missing key gives "" under ENoMessageAction.RetVoid.
        /// </summary>
        public String GetResourceString(String i_sKey)
        {
            String sText = m_oResourceManager.GetString(i_sKey);
            if ((sText == null) && (m_eNoMessageAction == ENoMessageAction.RetVoid))
                return "";
            return sText;
        }
    }
}
