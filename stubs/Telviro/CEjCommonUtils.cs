// Stand-in for the maker's library (Telviro.Ej.EjViewerCommon): byte lists as text for the comm trace.
using System;
using System.Collections.Generic;
using System.Text;

namespace Telviro.Ej.EjViewerCommon
{
    public static class CEjCommonUtils
    {
        /// <summary>
        /// Each byte in the given format, separated by spaces when i_bSeparate is true.
        /// </summary>
        public static String BytesToString(IEnumerable<Byte> i_btBytes, String i_sFormat, bool i_bSeparate)
        {
            List<String> lstItems = new List<String>();
            foreach (Byte btByte in i_btBytes)
                lstItems.Add(btByte.ToString(i_sFormat));
            return String.Join(i_bSeparate ? " " : "", lstItems);
        }

        public static String BytesToHexString(IEnumerable<Byte> i_btBytes, bool i_bSeparate)
        {
            return BytesToString(i_btBytes, "X2", i_bSeparate);
        }

        /// <summary>
        /// Printable ASCII as is, any other byte as &lt;XX&gt; in hex.
        /// </summary>
        public static String BytesToCharString(IEnumerable<Byte> i_btBytes)
        {
            StringBuilder oText = new StringBuilder();
            foreach (Byte btByte in i_btBytes)
            {
                if ((btByte >= 0x20) && (btByte < 0x7F))
                    oText.Append((Char)btByte);
                else
                    oText.Append("<" + btByte.ToString("X2") + ">");
            }
            return oText.ToString();
        }
    }
}
