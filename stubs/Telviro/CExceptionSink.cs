// Stand-in for the maker's library (Telviro.Common.Base): the place caught exceptions are logged.
using System;
using Telviro.Common.Base.Utils;

namespace Telviro.Common.Base.CoreUtils
{
    /// <summary>
    /// Writes each exception it is given to Log/Exceptions.log.
    /// </summary>
    public static class CExceptionSink
    {
        private static readonly CDevLog m_oExceptionLog = new CDevLog("Exceptions", true, 0, 0);

        public static void LogException(Exception i_oException)
        {
            m_oExceptionLog.Log(0, i_oException.ToString());
        }
    }
}
