/*
 * Declares the two native entry points of the SMEE compiler library, each using the C calling
 * convention and returning an int status.
 */
namespace NationalInstruments.CompactRio.FunctionalSafety.Common
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Collection of native SMEECompiler methods.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The four paths are sent as ANSI pointers. Best-fit mapping is off and
        /// ThrowOnUnmappableChar is on, so a path containing a character with no ANSI form raises
        /// an exception instead of being substituted.
        /// </summary>
        [DllImport("SMEECompiler.dll", EntryPoint = "CompileFromFile", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int CompileFromFile(
            [MarshalAs(UnmanagedType.LPStr)] string jsonFileName,
            [MarshalAs(UnmanagedType.LPStr)] string binaryFileName,
            [MarshalAs(UnmanagedType.LPStr)] string reportFileName,
            [MarshalAs(UnmanagedType.LPStr)] string errorFileName
        );

        /// <summary>
        /// The name is sent as UTF-16, and validName is passed by reference so the native side can
        /// write its verdict back.
        /// </summary>
        [DllImport("SMEECompiler.dll", EntryPoint = "IsValidUserNameUTF16", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int IsValidUserNameUTF16(
            [MarshalAs(UnmanagedType.LPWStr)] string strToTest,
            [MarshalAs(UnmanagedType.I4)] ref int validName
        );
    }
}
