/*
 * Parses a one-byte status response in CTor_ValidateAndInit, which stores the byte, and exposes it
 * raw or as an ACK check. Validation fails on a null list, on any length but one, or on an
 * unrecognised byte.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseStatus_Resp : CProMsgBase_Resp
    {
        private byte m_btStatus;

        protected CProMsgBaseStatus_Resp(string i_sMessageCode, CProtocolBytesList i_lstBytes)
            : base(i_sMessageCode, i_lstBytes)
        {
        }

        public byte p_btStatus
        {
            get
            {
                return m_btStatus;
            }
        }

        public bool p_bSuccess
        {
            get
            {
                return (m_btStatus == CDefs_Protocol.def_btACK);
            }
        }

        protected override bool CTor_ValidateAndInit(CProtocolBytesList i_lstBytes)
        {
            bool bInitOK = (i_lstBytes != null);

            if (!bInitOK)
                return false;

            // A status response must have exactly one byte, so empty or longer lists are rejected
            // before the byte at index 0 is read.
            bInitOK = (i_lstBytes.Count == 1);
            if (!bInitOK)
                return false;

            // The byte is stored before its value is checked, so p_btStatus still holds it when
            // validation returns false.
            m_btStatus = i_lstBytes[0];

            // Only these three status bytes are accepted. Of them, only ACK makes p_bSuccess true.
            return ((m_btStatus == CDefs_Protocol.def_btACK) || 
                    (m_btStatus == CDefs_Protocol.def_btNAK) ||
                    (m_btStatus == 163));
        }
    }
}
