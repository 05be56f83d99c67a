/*
 * Tests that request messages compose the expected byte frames and that reply parsers accept only
 * well-formed replies. The helpers build expected bytes from protocol marker constants and ASCII
 * text, and a read reply is framed as ESC, MFB, code and data, ESC, MFE. Each request is composed
 * twice to show that composing again yields the same bytes. Reply tests feed truncated,
 * mismatched, short or odd input and check p_bResponseOK along with the parsed fields.
 */
using System;
using System.Text;
using Telviro.Ej.EjPrinter.Protocol;
using Telviro.Ej.EjPrinter.Protocol.ProtocolMsg;
using Telviro.Ej.EjPrinter.Protocol.Utils;
using Telviro.Ej.EjViewerCommon.Defs_EjCommon;
using Xunit;

namespace Telviro.Ej.EjPrinter.Tests
{
    /// <summary>
    /// The request frames and the reply parsing that the jobs rest on.
    /// </summary>
    public class CProtocolMsgTests
    {
        private const Byte ESC = CDefs_Protocol.def_btESC;
        private const Byte MFB = CDefs_Protocol.def_btMFB;
        private const Byte MFE = CDefs_Protocol.def_btMFE;

        /// <summary>
        /// Bytes as given and strings as ASCII, in order.
        /// </summary>
        private static CProtocolBytesList Bytes(params Object[] i_oParts)
        {
            CProtocolBytesList lstBytes = new CProtocolBytesList();
            foreach (Object oPart in i_oParts)
            {
                // Every non-string part is cast to Byte, so a boxed int would throw
                // InvalidCastException; callers pass only the Byte constants and strings.
                if (oPart is String)
                    lstBytes.AddRange(Encoding.ASCII.GetBytes((String)oPart));
                else
                    lstBytes.Add((Byte)oPart);
            }
            return lstBytes;
        }

        private static CProtocolBytesList ReadFrame(String i_sCode, String i_sData)
        {
            // For example, code "LP" with empty data gives ESC, MFB, 'L', 'P', ESC, MFE.
            return Bytes(ESC, MFB, i_sCode + i_sData, ESC, MFE);
        }

        private static CProtocolBytesList Composed(CProMsgBase_Req i_oMsg)
        {
            // Composed twice: a second compose must not append to the first.
            i_oMsg.ComposeFrame();
            i_oMsg.ComposeFrame();
            return i_oMsg.p_lstBytes;
        }

        [Fact]
        public void RequestFrames_FollowTheWireFormat()
        {
            Assert.Equal(Bytes(ESC, MFB, "LP", ESC, MFE), Composed(new CProMsgSerial_Req()));
            Assert.Equal(Bytes(ESC, MFB, "Lcsoftware.product", ESC, MFE), Composed(new CProMsgModel_Req()));
            // The detect request is ESC followed by "+v", with no MFB or MFE markers, unlike the
            // other requests here.
            Assert.Equal(Bytes(ESC, "+v"), Composed(new CProMsgPrinterDetect_Req()));
            // The hash type adds no bytes of its own; only the two names follow the "lr" code,
            // each after a newline.
            Assert.Equal(Bytes(ESC, MFB, "lr\nJOURNAL\nFLASH", ESC, MFE),
                         Composed(new CProMsgVerifyChecksum_Req(CDefs_EjCommon.ESHAType.eRIPE, "JOURNAL", "FLASH")));
            // The day number is written as ASCII decimal digits right after "ls".
            Assert.Equal(Bytes(ESC, MFB, "ls12\nDAY", ESC, MFE), Composed(new CProMsgVerifyDayChecksum_Req(12, "DAY")));
        }

        [Fact]
        public void ReadReply_IsAnAnswerOnlyWhenWholeWithTheRequestsCode()
        {
            CProMsgPrinterDetect_Req oRequest = new CProMsgPrinterDetect_Req();
            CProtocolBytesList lstWhole = ReadFrame("+v", "EJTP;SI;0142;1.4.2;ready");

            // Dropping the last byte removes MFE, so the unterminated frame yields no response.
            Assert.False(oRequest.CreateResponse(new CProtocolBytesList(lstWhole.GetRange(0, lstWhole.Count - 1))));
            // A whole frame is still rejected when its code "LP" differs from the request's "+v".
            Assert.False(oRequest.CreateResponse(ReadFrame("LP", "EJTP;SI;0142;1.4.2;ready")));
            Assert.True(oRequest.CreateResponse(lstWhole));
            // On success p_oResponseMsg holds the parsed reply, whose last ';'-separated field is
            // the internal state.
            Assert.Equal("ready", ((CProMsgPrinterDetect_Resp)oRequest.p_oResponseMsg).p_sInternalState);

            // Four fields instead of five make the reply invalid.
            Assert.False(new CProMsgPrinterDetect_Resp(ReadFrame("+v", "EJTP;SI;0142;1.4.2")).p_bResponseOK);
        }

        [Fact]
        public void SerialReply_NeedsTwoLinesAndKeepsABadDateAsNoTime()
        {
            // The time "99:99:99" cannot be parsed, yet the reply stays valid with the serial from
            // the first line and a null write time.
            CProMsgSerial_Resp oResp = new CProMsgSerial_Resp(ReadFrame("LP", "11AAA000000\n99:99:9905.11.2014"));
            Assert.True(oResp.p_bResponseOK);
            Assert.Equal("11AAA000000", oResp.p_sSerial);
            Assert.Null(oResp.p_tmWriteTime);

            // A serial with no second line is not a valid reply.
            Assert.False(new CProMsgSerial_Resp(ReadFrame("LP", "11AAA000000")).p_bResponseOK);
        }

        [Fact]
        public void ModelReply_NeedsASecondLine()
        {
            Assert.False(new CProMsgModel_Resp(ReadFrame("Lc", "software.product")).p_bResponseOK);
            // An empty second line fails just like a missing one.
            Assert.False(new CProMsgModel_Resp(ReadFrame("Lc", "software.product\n")).p_bResponseOK);
        }

        /// <summary>
        /// The status reply is a bare byte with no frame markers. Bytes 6, 21 and 163 are valid,
        /// and only 6 (ASCII ACK) counts as success, while 7 or two bytes are neither valid nor
        /// successful.
        /// </summary>
        [Theory]
        [InlineData(new Byte[] { 6 }, true, true)]
        [InlineData(new Byte[] { 21 }, true, false)]
        [InlineData(new Byte[] { 163 }, true, false)]
        [InlineData(new Byte[] { 7 }, false, false)]
        [InlineData(new Byte[] { 6, 6 }, false, false)]
        public void StatusReply_AcceptsOneKnownByteAndSucceedsOnlyOnACK(Byte[] i_btReply, bool i_bResponseOK, bool i_bSuccess)
        {
            CProMsgVerifyChecksum_Resp oResp = new CProMsgVerifyChecksum_Resp(new CProtocolBytesList(i_btReply));
            Assert.Equal(i_bResponseOK, oResp.p_bResponseOK);
            Assert.Equal(i_bSuccess, oResp.p_bSuccess);
        }
    }
}
