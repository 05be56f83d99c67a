using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Telviro.Ej.EjPrinterDevice;

namespace Telviro.Ej.EjPrinter.Tests
{
    /// <summary>
    /// Two socat line pairs: the printer stand-in answers on the far end of the first, nothing on
    /// the far end of the second.
    /// </summary>
    public sealed class CPrinterLineFixture : IDisposable
    {
        public const String def_sRipe = "9c1185a5c5e9fc54612808977ee8f548b2258d31";
        public const String def_sSha256 = "2cf24dba5fb0a30e26e83b2ac5b9e29e1b161e5c1fa7425e73043362938b9824";
        public const String def_sDay3 = "486ea46224d1bb4fb680f34f7c9ad96a8f24ec88be73ea8e5a6c65260e9cb8a7";

        public readonly String m_sPrinterPort;
        public readonly String m_sSilentPort;
        public readonly String m_sSilentFarEnd;
        public readonly String m_sDataFile;

        /// <summary>
        /// A fresh temp folder for each fixture, so the fixed link names ttyEJ0/1 and ttyIdle0/1
        /// cannot clash with another run's.
        /// </summary>
        private readonly String m_sDirectory = Directory.CreateTempSubdirectory("ejprinter").FullName;
        private readonly List<Process> m_lstSocat = new List<Process>();
        private readonly CEjPrinterDevice m_oDevice;

        public CPrinterLineFixture()
        {
            m_sDataFile = Path.Combine(m_sDirectory, "printer.dat");
            File.WriteAllLines(m_sDataFile, new String[] { "codename=EJTP", "country=SI", "versionid=0142", "version=1.4.2", "state=ready",
                "serial=11AAA000000", "writetime=12:54:1505.11.2014", "model=EJTP-80",
                "checksum.r=" + def_sRipe, "checksum.s=" + def_sSha256, "day.3=" + def_sDay3 });

            m_sPrinterPort = MakeLinePair("ttyEJ");
            m_sSilentPort = MakeLinePair("ttyIdle");
            m_sSilentFarEnd = Path.Combine(m_sDirectory, "ttyIdle0");
            m_oDevice = new CEjPrinterDevice(Path.Combine(m_sDirectory, "ttyEJ0"), m_sDataFile);
            new Thread(m_oDevice.Run) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Returns the near end, &lt;name&gt;1; the far end is &lt;name&gt;0.
        /// </summary>
        private String MakeLinePair(String i_sName)
        {
            String sFarEnd = Path.Combine(m_sDirectory, i_sName + "0");
            String sNearEnd = Path.Combine(m_sDirectory, i_sName + "1");
            // raw,echo=0 passes bytes through unchanged and stops the pty from echoing requests
            // back; link gives each end a fixed path.
            m_lstSocat.Add(Process.Start("socat", "pty,raw,echo=0,link=" + sFarEnd + " pty,raw,echo=0,link=" + sNearEnd));
            // socat creates the links in the background, so this waits up to 50 × 100 ms = 5 s for
            // both; after that the near-end path is returned anyway.
            for (int nTry = 0; (nTry < 50) && !(File.Exists(sFarEnd) && File.Exists(sNearEnd)); nTry++)
                Thread.Sleep(100);
            return sNearEnd;
        }

        public void Dispose()
        {
            // The device goes first, so it sets its closed flag and Run returns on the read error
            // instead of throwing.
            m_oDevice.Dispose();
            foreach (Process oSocat in m_lstSocat)
            {
                oSocat.Kill();
                oSocat.WaitForExit();
            }
            Directory.Delete(m_sDirectory, true);
        }
    }
}
