/*
 * Gives normal requests their frame markers: the inherited request composition is kept, and only
 * the start and end steps are overridden to append two-byte ESC-prefixed markers through
 * AddNextByte.
 */
namespace Telviro.Ej.EjPrinter.Protocol.ProtocolMsg
{
    public abstract class CProMsgBaseNormal_Req : CProMsgBase_Req
    {
        protected CProMsgBaseNormal_Req(string i_sMessageCode, bool i_bWaitForResponse) : base(i_sMessageCode, i_bWaitForResponse)
        {
        }

        protected override void ComposeFrame_StartFrame()
        {
            // Every normal request opens with ESC MFB and closes with ESC MFE.
            AddNextByte(CDefs_Protocol.def_btESC);
            AddNextByte(CDefs_Protocol.def_btMFB);
        }

        protected override void ComposeFrame_EndFrame()
        {
            // The end marker uses the same ESC prefix as the start marker and differs only in its
            // second byte.
            AddNextByte(CDefs_Protocol.def_btESC);
            AddNextByte(CDefs_Protocol.def_btMFE);
        }
    }
}
