// Stand-in for the maker's library (Telviro.Common.Base): a leveled log file.
using System;
using System.Globalization;
using System.IO;

namespace Telviro.Common.Base.Utils
{
    /// <summary>
    /// Appends lines to Log/&lt;name&gt;.log under the working directory, only for a level
    /// inside the range given at construction and only while that folder exists.
    /// </summary>
    public class CDevLog : IDisposable
    {
        private static readonly Object m_oFileLock = new Object();

        private readonly String m_sLogFile;
        private readonly bool m_bTimeStamp;
        private readonly Int32 m_nMinLevel;
        private readonly Int32 m_nMaxLevel;
        private readonly CResourceManagerEx m_oResourceManager;
        private bool m_bDisposed = false;

        public CDevLog(String i_sLogName, bool i_bTimeStamp, Int32 i_nMinLevel, Int32 i_nMaxLevel, CResourceManagerEx i_oResourceManager)
        {
            m_sLogFile = Path.Combine(Directory.GetCurrentDirectory(), "Log", i_sLogName + ".log");
            m_bTimeStamp = i_bTimeStamp;
            m_nMinLevel = i_nMinLevel;
            m_nMaxLevel = i_nMaxLevel;
            m_oResourceManager = i_oResourceManager;
        }

        public CDevLog(String i_sLogName, bool i_bTimeStamp, Int32 i_nMinLevel, Int32 i_nMaxLevel)
            : this(i_sLogName, i_bTimeStamp, i_nMinLevel, i_nMaxLevel, null)
        {
        }

        /// <summary>
        /// With i_bResource true the text is a resource key: the line is that resource string
        /// formatted with the arguments.
        /// </summary>
        public void Log(Int32 i_nLevel, bool i_bResource, String i_sText, params Object[] i_oArgs)
        {
            if (m_bDisposed || (i_nLevel < m_nMinLevel) || (i_nLevel > m_nMaxLevel))
                return;

            String sText = (i_bResource && (m_oResourceManager != null)) ? m_oResourceManager.GetResourceString(i_sText) : i_sText;
            if (i_oArgs.Length > 0)
                sText = String.Format(sText, i_oArgs);
            if (m_bTimeStamp)
                sText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "  " + sText;

            lock (m_oFileLock)
            {
                if (Directory.Exists(Path.GetDirectoryName(m_sLogFile)))
                    File.AppendAllText(m_sLogFile, sText + Environment.NewLine);
            }
        }

        public void Log(Int32 i_nLevel, String i_sText)
        {
            Log(i_nLevel, false, i_sText);
        }

        public void Dispose()
        {
            m_bDisposed = true;
        }
    }
}
