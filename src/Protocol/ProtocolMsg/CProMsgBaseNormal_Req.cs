namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseNormal_Req : CProMsgBase_Req
    {
        protected CProMsgBaseNormal_Req(string i_sMessageCode, bool i_bWaitForResponse) : base(i_sMessageCode, i_bWaitForResponse)
        {
        }

        protected override void ComposeFrame_StartFrame()
        {
            // Every normal request opens with the control bytes 27, 128 and closes with 27, 131.
            AddNextByte(27);
            AddNextByte(128);
        }

        protected override void ComposeFrame_EndFrame()
        {
            AddNextByte(27);
            AddNextByte(131);
        }
    }
}
