// Stand-in for the EJ thermal printer, a device that isn't here: it answers the library's
// requests on a serial line from a data file of key=value lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace Telviro.Ej.EjPrinterDevice
{
    public class CEjPrinterDevice : IDisposable
    {
        private const byte def_btESC = 0x1B;
        private const byte def_btMFB = 0x80;
        private const byte def_btMFE = 0x83;
        private const byte def_btACK = 0x06;
        private const byte def_btNAK = 0x15;
        private const byte def_btNoRecord = 163;

        private readonly Dictionary<String, String> m_dicData = new Dictionary<String, String>();
        private readonly List<byte> m_lstInput = new List<byte>();
        private readonly SerialPort m_oSerialPort;
        private volatile bool m_bClosed = false;

        /// <summary>
        /// Arguments: the serial port and the data file.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: EjPrinterDevice <serial port> <data file>");
                return 2;
            }

            using (CEjPrinterDevice oDevice = new CEjPrinterDevice(args[0], args[1]))
            {
                Console.WriteLine("EJ printer stand-in answering on " + args[0]);
                oDevice.Run();
            }
            return 0;
        }

        public CEjPrinterDevice(String i_sPortName, String i_sDataFile)
        {
            foreach (String sLine in File.ReadAllLines(i_sDataFile))
            {
                int nPos = sLine.IndexOf('=');
                if (nPos > 0)
                    m_dicData[sLine.Substring(0, nPos).Trim()] = sLine.Substring(nPos + 1).Trim();
            }

            m_oSerialPort = new SerialPort(i_sPortName, 9600, Parity.None, 8, StopBits.One);
            m_oSerialPort.Open();
        }

        /// <summary>
        /// Answers requests until the port is closed.
        /// </summary>
        public void Run()
        {
            byte[] btBuffer = new byte[256];
            while (m_oSerialPort.IsOpen)
            {
                int nCount;
                try
                {
                    nCount = m_oSerialPort.Read(btBuffer, 0, btBuffer.Length);
                }
                catch (Exception) when (m_bClosed)
                {
                    return;
                }

                for (int nIndex = 0; nIndex < nCount; nIndex++)
                    m_lstInput.Add(btBuffer[nIndex]);
                while (TakeRequest())
                {
                }
            }
        }

        public void Dispose()
        {
            m_bClosed = true;
            m_oSerialPort.Close();
        }

        /// <summary>
        /// Takes one whole request from the input and answers it; false when none is whole yet.
        /// Normal: ESC MFB code content ESC MFE. Simple: ESC and a two-byte code.
        /// </summary>
        private bool TakeRequest()
        {
            int nStart = m_lstInput.IndexOf(def_btESC);
            if (nStart < 0)
            {
                m_lstInput.Clear();
                return false;
            }

            m_lstInput.RemoveRange(0, nStart);
            if (m_lstInput.Count < 3)
                return false;

            if (m_lstInput[1] != def_btMFB)
            {
                String sCode = Encoding.ASCII.GetString(m_lstInput.GetRange(1, 2).ToArray());
                m_lstInput.RemoveRange(0, 3);
                if (sCode == "+v")
                    AnswerDetection();
                return true;
            }

            for (int nEnd = 2; nEnd + 1 < m_lstInput.Count; nEnd++)
            {
                if ((m_lstInput[nEnd] == def_btESC) && (m_lstInput[nEnd + 1] == def_btMFE))
                {
                    String sBody = Encoding.ASCII.GetString(m_lstInput.GetRange(2, nEnd - 2).ToArray());
                    m_lstInput.RemoveRange(0, nEnd + 2);
                    AnswerNormal(sBody);
                    return true;
                }
            }
            return false;
        }

        private void AnswerDetection()
        {
            String[] sKeys = { "codename", "country", "versionid", "version", "state" };
            List<String> lstValues = new List<String>();
            foreach (String sKey in sKeys)
            {
                if (!m_dicData.ContainsKey(sKey))
                    return;
                lstValues.Add(m_dicData[sKey]);
            }
            ReplyRead("+v", String.Join(";", lstValues));
        }

        private void AnswerNormal(String i_sBody)
        {
            if (i_sBody.StartsWith("LP"))
            {
                if (m_dicData.ContainsKey("serial") && m_dicData.ContainsKey("writetime"))
                    ReplyRead("LP", m_dicData["serial"] + "\n" + m_dicData["writetime"]);
            }
            else if (i_sBody.StartsWith("Lc"))
            {
                String sProperty = i_sBody.Substring(2);
                if ((sProperty == "software.product") && m_dicData.ContainsKey("model"))
                    ReplyRead("Lc", sProperty + "\n" + m_dicData["model"]);
            }
            else if (i_sBody.StartsWith("l") && (i_sBody.Length > 2))
            {
                AnswerChecksum(i_sBody[1], i_sBody.Substring(2));
            }
        }

        /// <summary>
        /// Whole journal: type, LF, journal checksum, LF, flash checksum; both must equal
        /// checksum.&lt;type&gt;. One day: 's', the day number, LF, the checksum of day.&lt;N&gt;.
        /// </summary>
        private void AnswerChecksum(Char i_cType, String i_sRest)
        {
            String[] sParts = i_sRest.Split('\n');
            String sKey;
            if (sParts.Length == 3 && sParts[0] == "")
                sKey = "checksum." + i_cType;
            else if (sParts.Length == 2)
                sKey = "day." + sParts[0];
            else
                return;

            // Every checksum sent (the parts after the first) must equal the one in the file.
            String sExpected;
            byte btStatus = !m_dicData.TryGetValue(sKey, out sExpected) ? def_btNoRecord :
                            (Array.TrueForAll(sParts[1..], sSent => sSent == sExpected) ? def_btACK : def_btNAK);
            m_oSerialPort.Write(new byte[] { btStatus }, 0, 1);
        }

        private void ReplyRead(String i_sCode, String i_sData)
        {
            List<byte> lstReply = new List<byte> { def_btESC, def_btMFB };
            lstReply.AddRange(Encoding.ASCII.GetBytes(i_sCode + i_sData));
            lstReply.Add(def_btESC);
            lstReply.Add(def_btMFE);
            m_oSerialPort.Write(lstReply.ToArray(), 0, lstReply.Count);
        }
    }
}
