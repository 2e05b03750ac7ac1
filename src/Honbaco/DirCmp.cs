/*
 * Exposes the Windows shell's natural string compare, so "2" sorts before "10".
 */
using System;
using System.Runtime.InteropServices;

namespace Honbaco {
    public class DirCmp {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public extern static int StrCmpLogicalW(String x, String y);
    }
}
