namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    /// <summary>
    /// A simple request is ESC then the message code: no content and no end marker.
    /// </summary>
    public abstract class CProMsgBaseSimple_Req : CProMsgBase_Req
    {
        protected CProMsgBaseSimple_Req(string i_sMessageCode, bool i_bWaitForResponse) : base(i_sMessageCode, i_bWaitForResponse)
        {
        }

        protected override void ComposeFrame_StartFrame()
        {
            AddNextByte(CDefs_Protocol.def_btESC);
        }

        protected override void ComposeFrame_Content()
        {
        }

        protected override void ComposeFrame_EndFrame()
        {
        }
    }
}
