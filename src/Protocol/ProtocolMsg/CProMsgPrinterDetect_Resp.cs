/*
 * Parses the reply to a printer detection request. The data string must split on ';' into exactly
 * five fields, read in order as code name, country, version id, version name and internal state.
 */
using System;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgPrinterDetect_Resp : CProMsgBaseRead_Resp
    {
        private String m_sCodeName;
        private String m_sCountry;
        private String m_sVersionId;
        private String m_sVersionName;
        private String m_sInternalState;
        
        #region Properties
        
        public String p_sCodeName { get { return (m_sCodeName); } }

        public String p_sCountry { get { return (m_sCountry); } }

        public String p_sVersionId { get { return (m_sVersionId); } }

        public String p_sVersionName { get { return (m_sVersionName); } }

        public String p_sInternalState { get { return (m_sInternalState); } }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CProMsgPrinterDetect_Resp(CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CMessageType.def_sVersion, i_lstBytes)
        {
            
        }

        /// <summary>
        /// Specialization
        /// </summary>
        protected override Boolean CTor_ValidateAndInit_ReadResponse(CProtocolBytesList i_lstBytes)
        {
            String sResponseContent = GetData_String();
            // Empty fields still count, so "a;;c;d;e" yields five items, one of them empty.
            String[] sItems = sResponseContent.Split(';');

            // Four or six items, for example, return false before any field is assigned, so every
            // property stays null.
            if (sItems.Length != 5)
            {
                return false;
            }

            m_sCodeName = sItems[0];
            m_sCountry = sItems[1];
            m_sVersionId = sItems[2];
            m_sVersionName = sItems[3];
            m_sInternalState = sItems[4];

            return true;
        }
    }
}
