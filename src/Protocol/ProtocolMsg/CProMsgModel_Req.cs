/*
 * Requests the model property and, when bytes come back, wraps them in a CProMsgModel_Resp that
 * extracts the model string.
 */
using Telviro.Common.Base.CoreUtils;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public class CProMsgModel_Req : CProMsgBaseGetProperty_Req
    {
        public CProMsgModel_Req():
            base(CDefs_Protocol.CPrintoutProperty.def_sModel)
        {
        }

        protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes)
        {
            return new CProMsgModel_Resp(i_lstResponseBytes);
        }
    }
}
