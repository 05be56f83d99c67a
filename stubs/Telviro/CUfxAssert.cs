// Stand-in for the maker's library (Telviro.Common.Base): debug-build asserts.
using System;
using System.Diagnostics;

namespace Telviro.Common.Base.CoreUtils
{
    /// <summary>
    /// Asserts that only act in a debug build.
    /// </summary>
    public static class CUfxAssert
    {
        public static void IsNotNull(Object i_oObject)
        {
            Debug.Assert(i_oObject != null, "Object is null.");
        }

        public static void StringNotEmpty(String i_sText)
        {
            Debug.Assert(!String.IsNullOrEmpty(i_sText), "String is empty.");
        }
    }
}
