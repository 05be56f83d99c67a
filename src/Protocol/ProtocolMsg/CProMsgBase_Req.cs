/*
 * Builds a request frame in a fixed order: start bytes, the message code as ASCII, the content,
 * then end bytes. It keeps the first reply that parses as valid from the bytes received.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg {
	public abstract class CProMsgBase_Req : CProMsgBase
	{
		public override CProtocolBytesList p_lstBytes { get { return m_lstBytes; } }
		public void ComposeFrame() {
			// Clearing first lets ComposeFrame be called again without adding a second copy of the
			// frame.
			m_lstBytes.Clear();
			ComposeFrame_StartFrame();
			AddNextBytes(p_sMessageCode);
			ComposeFrame_Content();
			ComposeFrame_EndFrame();
		}
		public bool p_bWaitForResponse { get { return m_bWaitForResponse; } }
		public CProMsgBase_Resp p_oResponseMsg { get { return m_oResponseMsg; } }

		protected abstract void ComposeFrame_Content();
		protected abstract void ComposeFrame_StartFrame();
		protected abstract void ComposeFrame_EndFrame();

		protected CProMsgBase_Req(string i_sMessageCode, bool i_bWaitForResponse) :
			base(i_sMessageCode)
		{
			m_bWaitForResponse = i_bWaitForResponse;
		}
		/// <summary>
		/// A reply is stored only if it parses and reports OK. Once one is stored, later calls
		/// return true even if a new parse fails.
		/// </summary>
		public bool CreateResponse(CProtocolBytesList i_lstResponseBytes) {
			CProMsgBase_Resp oResponseMsg = CreateResponseInternal(i_lstResponseBytes);
			if (oResponseMsg != null && oResponseMsg.p_bResponseOK)
				m_oResponseMsg = oResponseMsg;
			return m_oResponseMsg != null;
		}
		protected abstract CProMsgBase_Resp CreateResponseInternal(CProtocolBytesList i_lstResponseBytes);
		protected void AddNextByte(byte i_btNextByte) {
			m_lstBytes.Add(i_btNextByte);
		}
		protected void AddNextBytes(IEnumerable<byte> i_btCollection) {
			if (i_btCollection == null)
				return;
			m_lstBytes.AddRange(i_btCollection);
		}
		protected void AddNextBytes(String i_sInput) {
			AddNextBytes(Encoding.ASCII.GetBytes(i_sInput));
		}
		/// <summary>
		/// Writes the number as decimal ASCII text. For example, 42 becomes the two bytes of "42".
		/// </summary>
		protected void AddNextBytes(int i_nInput) {
			AddNextBytes(i_nInput.ToString());
		}
		
		private readonly CProtocolBytesList m_lstBytes = new CProtocolBytesList();
		private readonly bool m_bWaitForResponse;
		private CProMsgBase_Resp m_oResponseMsg;
	}
}
