/*
 * Base request for reading one named device property: the frame uses the property message type,
 * and its content is just the property name bytes.
 */
using Telviro.Common.Base.CoreUtils;
using Telviro.Ej.EjPrinter.Protocol.Utils;

namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseGetProperty_Req : CProMsgBaseNormal_Req
    {
        private readonly string m_sProperty;

        protected CProMsgBaseGetProperty_Req(string i_sProperty) :
            base(CDefs_Protocol.CMessageType.def_sProperty, true)
        {
            // The name is the frame's only content, so the constructor asserts it is not empty.
            CUfxAssert.StringNotEmpty(i_sProperty);
            m_sProperty = i_sProperty;
        }

        public string p_sProperty
        {
            get { return m_sProperty; }
        }

        protected override void ComposeFrame_Content()
        {
            AddNextBytes(m_sProperty);
        }
    }
}
