/*
 * Asks the printer for its version and waits for a reply. Each time bytes arrive, it parses all
 * bytes received so far into a new detect response.
 */
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg {
	public class CProMsgPrinterDetect_Req : CProMsgBaseSimple_Req {
		public CProMsgPrinterDetect_Req() :
			base(CDefs_Protocol.CMessageType.def_sVersion, true)
		{
		}

		protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes) {
			return new CProMsgPrinterDetect_Resp(i_lstResponseBytes);
		}
	}
}
