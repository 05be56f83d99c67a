/*
 * Day checksum request: passes the SHA and the day-checksum code to the base class, supplies the
 * day number followed by a line feed as the additional part of the frame, and wraps replies as
 * CProMsgVerifyDayChecksum_Resp.
 */
using System;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgVerifyDayChecksum_Req: CProMsgBaseVerifyChecksum_Req
    {
        private readonly Int32 m_nDayNumber;

        public CProMsgVerifyDayChecksum_Req(Int32 i_nDayNumber, string i_sSHA) :
            base(CDefs_Protocol.def_cVerifyDayChecksum, i_sSHA)
        {
            m_nDayNumber = i_nDayNumber;
        }

        protected override void ComposeFrame_Additional()
        {
            AddNextBytes(m_nDayNumber);
            AddNextByte(CDefs_Protocol.def_btLF);
        }

        protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes)
        {
            return new CProMsgVerifyDayChecksum_Resp(i_lstResponseBytes);
        }
    }
}
