/*
 * Wraps the bytes of a received reply and checks them when the reply is built, through a
 * validation step that subclasses provide. It also gives subclasses helpers that read ASCII text
 * from those bytes.
 */
using System;

using Telviro.Common.Base.CoreUtils;
using Telviro.Ej.EjPrinter.Protocol.Utils;
using System.Text;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg {
	public abstract class CProMsgBase_Resp : CProMsgBase {
		public override CProtocolBytesList p_lstBytes { get { return m_lstBytes; } }
		private bool m_bResponseOK;
		public bool p_bResponseOK { get { return m_bResponseOK; } }

		protected CProMsgBase_Resp(string i_sMessageCode, CProtocolBytesList i_lstBytes) :
			base(i_sMessageCode)
		{
			CUfxAssert.IsNotNull(i_lstBytes);

			m_lstBytes = i_lstBytes;
			// The abstract override runs inside this base constructor, before any derived
			// constructor body. It can use the bytes passed in, but not fields that a derived
			// constructor sets.
			m_bResponseOK = CTor_ValidateAndInit(i_lstBytes);
		}
		protected abstract bool CTor_ValidateAndInit(CProtocolBytesList i_lstBytes);

		protected String GetString(CProtocolBytesList i_lstBytes, int i_nStartPos, int i_nCount) {
			if (i_lstBytes == null)
				return null;
			return Encoding.ASCII.GetString(i_lstBytes.ToArray(), i_nStartPos, i_nCount);
		}
		/// <summary>
		/// Leaves out the last byte. For example, 10 bytes read from position 2 give the 7 bytes at
		/// indexes 2 to 8.
		/// </summary>
		protected String GetString(CProtocolBytesList i_lstBytes, int i_nStartPos) {
			if (i_lstBytes == null)
				return null;
			return Encoding.ASCII.GetString(i_lstBytes.ToArray(), i_nStartPos, i_lstBytes.Count - i_nStartPos - 1);
		}
		protected String GetString(CProtocolBytesList i_lstBytes) {
			if (i_lstBytes == null)
				return null;
			return Encoding.ASCII.GetString(i_lstBytes.ToArray());
		}

		private readonly CProtocolBytesList m_lstBytes = new CProtocolBytesList();
	}
}
