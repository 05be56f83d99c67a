/*
 * Status response for the day-checksum query; it reuses the def_sVerifyChecksum code and adds
 * nothing to its base.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgVerifyDayChecksum_Resp : CProMsgBaseStatus_Resp
    {
        public CProMsgVerifyDayChecksum_Resp(CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CMessageType.def_sVerifyChecksum, i_lstBytes)
        {}
    }
}
