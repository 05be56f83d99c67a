/*
 * Serial-number request whose replies are parsed by CProMsgSerial_Resp.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgSerial_Req: CProMsgBaseNormal_Req
    {
        public CProMsgSerial_Req() :
            base(CDefs_Protocol.CMessageType.def_sSerial, true)
        {
        }

        /// <summary>
        /// Adds no bytes, so the frame carries only what the base class writes for the serial
        /// message type.
        /// </summary>
        protected override void ComposeFrame_Content()
        {
        }

        protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes)
        {
            return new CProMsgSerial_Resp(i_lstResponseBytes);
        }
    }
}
