/*
 * Base for checksum-verification requests under the def_sVerifyChecksum code. The frame content is
 * the SHA type byte, then whatever the subclass adds in ComposeFrame_Additional, then the SHA
 * string.
 */
using System;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseVerifyChecksum_Req : CProMsgBaseNormal_Req
    {
        private readonly Char m_cSHAType;
        private readonly String m_sSHA;

        protected abstract void ComposeFrame_Additional();

        protected CProMsgBaseVerifyChecksum_Req(Char i_cSHAType, String i_sSHA)
            : base(CDefs_Protocol.CMessageType.def_sVerifyChecksum, true)
        {
            m_cSHAType = i_cSHAType;
            m_sSHA = i_sSHA;
        }

        public Char p_cShaType
        {
            get { return (m_cSHAType); }
        }

        public String p_sSHA
        {
            get { return (m_sSHA); }
        }

        protected override void ComposeFrame_Content()
        {
            // The cast to Byte keeps only the low 8 bits of the character.
            AddNextByte( (Byte)m_cSHAType );
            ComposeFrame_Additional();
            AddNextBytes( m_sSHA );
        }
    }
}
