// Stand-in for the Office Core interop types (Microsoft.Office.Core) that the converter names.
// Office is not on this machine; see Absent below for what its applications do here.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop
{
    using System.Runtime.InteropServices;

    // Where Office is not installed its COM classes are not registered: creating one of its
    // applications fails with REGDB_E_CLASSNOTREG, and nothing else of it can be reached.
    internal static class Absent
    {
        public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public static COMException ClassNotRegistered(string application)
        {
            return new COMException(string.Format(
                "Retrieving the COM class factory for {0} failed: 80040154 Class not registered " +
                "(Microsoft Office is not installed on this machine).", application), REGDB_E_CLASSNOTREG);
        }
    }
}
