/*
 * Builds the checksum request that carries a DES_SHA value besides the SHA. Its frame content is
 * the SHA type byte, a line feed, the DES_SHA text, a line feed and then the SHA, and its reply is
 * parsed as a CProMsgVerifyChecksum_Resp.
 */
using System;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgVerifyChecksum_Req : CProMsgBaseVerifyChecksum_Req
    {
        private readonly CDefs_EjCommon.ESHAType m_eShaType;
        private readonly String m_sDES_SHA;

        #region Properties
        
        public CDefs_EjCommon.ESHAType p_eShaType
        {
            get { return m_eShaType; }
        }

        public String p_sDES_SHA
        {
            get { return m_sDES_SHA; }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CProMsgVerifyChecksum_Req(CDefs_EjCommon.ESHAType i_eSHAType, 
                                        String i_sDES_SHA, 
                                        String i_sSHA) : base((Char)i_eSHAType, i_sSHA)
        {
            // The base receives the enum cast to Char, which becomes the first content byte; the
            // enum itself is kept here for p_eShaType.
            m_eShaType = i_eSHAType;
            m_sDES_SHA = i_sDES_SHA;
        }

        /// <summary>
        /// specialization
        /// </summary>
        protected override void ComposeFrame_Additional()
        {
            // The DES_SHA is framed by a line feed on each side, between the type byte and the
            // SHA.
            AddNextByte(CDefs_Protocol.def_btLF);
            AddNextBytes(m_sDES_SHA);
            AddNextByte(CDefs_Protocol.def_btLF);
        }

        /// <summary>
        /// creates response we are waiting for
        /// </summary>
        protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes)
        {
            // With no response bytes, no response object is built.
            if (i_lstResponseBytes == null) return null;
            return new CProMsgVerifyChecksum_Resp(i_lstResponseBytes);
        }
    }
}
