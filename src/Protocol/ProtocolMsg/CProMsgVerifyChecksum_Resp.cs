/*
 * Checksum verification reply that adds nothing to the status response base except the
 * verify-checksum message type.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgVerifyChecksum_Resp : CProMsgBaseStatus_Resp
    {
        public CProMsgVerifyChecksum_Resp(CProtocolBytesList i_lstBytes)
            : base(CDefs_Protocol.CMessageType.def_sVerifyChecksum, i_lstBytes)
        {
        }
    }
}
