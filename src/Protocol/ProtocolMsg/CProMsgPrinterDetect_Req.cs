using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg {
	/// <summary>
	/// Printer detection request with code "+v"; it expects a reply, so the port waits for one.
	/// </summary>
	public class CProMsgPrinterDetect_Req : CProMsgBaseSimple_Req {
		public CProMsgPrinterDetect_Req() :
			base("+v", true)
		{
		}

		protected override CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes) {
			return new CProMsgPrinterDetect_Resp(i_lstResponseBytes);
		}
	}
}
