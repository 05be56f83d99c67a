/*
 * Common base for requests and replies. It holds the message code and shows the message's bytes as
 * hex or character text for logging.
 */
using System;

using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg {
	public abstract class CProMsgBase {
		public string p_sMessageCode { get { return m_sMessageCode; } }
		public abstract CProtocolBytesList p_lstBytes { get; }
		public String ToHexString() { return p_lstBytes.ToHexString(); }
		public String ToCharString() { return p_lstBytes.ToCharString(); }

		protected CProMsgBase(string i_sMessageCode) {
			m_sMessageCode = i_sMessageCode;
		}

		private readonly string m_sMessageCode;
	}
}
