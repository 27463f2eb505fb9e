/*
 * Declares the native layouts and entry points used to talk to the card terminal's native library
 * through P/Invoke. The structs use byte packing and fixed inline ANSI string buffers, so field
 * order and sizes must match the native layout exactly. AuthAnswer13 embeds AuthAnswer as its
 * first field, so the native side sees the base fields first. Every pinpad entry point uses the
 * cdecl convention.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using SyvoVel.Const;

namespace SyvoVel.Integrations.Terminal.Sber
{
    /// <summary>
    /// TransactionType is stored as a 4-byte int inside AuthAnswer, so the native side reads these
    /// exact numbers; renumbering them changes every request.
    /// </summary>
    public enum TransactionType
    {
        None = 0,
        Purchase = 1,
        Refund = 3,
        CancelAuthorization = 7
    }

    /// <summary>
    /// Pack = 1 removes padding between fields, and struct strings are marshaled as ANSI by
    /// default, one byte per character.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthAnswer
    {
        public TransactionType TransactionType;
        public int Amount;
        /// <summary>
        /// A ByValTStr buffer holds SizeConst bytes including the terminator, so ResultCode carries
        /// at most 2 characters, and longer values are cut when marshaled in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string ResultCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Message;
        public int CardType;
        /// <summary>
        /// Cheque is a raw native pointer that is not converted automatically; reading its text
        /// needs explicit marshaling such as Marshal.PtrToStringAnsi.
        /// </summary>
        public IntPtr Cheque;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuthAnswer13
    {
        /// <summary>
        /// Placing the base struct first means the extended layout begins with the same bytes as
        /// AuthAnswer.
        /// </summary>
        public AuthAnswer ans;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string AuthCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string CardID;
        public Int32 ErrorCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string TransDate;
        public Int32 TransNumber;
        public Int32 SberOwnCard;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string Hash;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 104)]
        public string Track3;
        public UInt32 RequestID;
        public UInt32 Department;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string RRN;
        public UInt32 CurrencyCode;
        /// <summary>
        /// This private field is still marshaled, and removing it would shift every later field out
        /// of line with the native layout.
        /// </summary>
        byte CardEntryMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string CardName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string AID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string FullErrorText;
        public UInt32 GoodsPrice;
        public UInt32 GoodsVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string GoodsCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string GoodsName;
    }

    public static class Pilot
    {
        /// <summary>
        /// The library loads on the first call to any of these methods, so a missing DLL or entry
        /// point shows up as an exception at that call, not at startup.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_TestPinpad", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TestPinpad();

        //
        // Summary:
        //     Получить TerminalID
        //
        // Parameters:
        //   terminalID:
        //
        // Returns:
        //     1 – в случае успеха
        //     0 – в случае ошибки
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_GetTerminalID", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTerminalID(StringBuilder terminalID);

        /// <summary>
        /// For a StringBuilder argument the marshaler passes a buffer sized to its capacity, so the
        /// caller must allocate enough capacity before the call.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_ReadTrack2", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ReadTrack2(StringBuilder track2);

        /// <summary>
        /// The amount is passed as a 32-bit int and track2 as an ANSI string; the commit and
        /// rollback calls below take the same pair.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_SuspendTrx", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int SuspendTransaction(int amount, string track2);

        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_CommitTrx", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int CommitTransaction(int amount, string track2);

        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_RollbackTrx", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RollBackTransaction(int amount, string track2);

        /// <summary>
        /// ref copies the struct in before the call and back after it, so fields set beforehand and
        /// results read afterward live in the same instance.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_card_authorize13", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Operation(string track2, ref AuthAnswer13 authAnswer);

        /// <summary>
        /// Closing the day fills the base AuthAnswer, not the extended AuthAnswer13.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_close_day", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int CloseShift(ref AuthAnswer authAnswer);

        /// <summary>
        /// No calling convention is given, so the platform default is used, which fits this Win32
        /// call; GlobalFree returns IntPtr.Zero on success and the handle on failure.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_KERNEL, EntryPoint = "GlobalFree")]
        internal static extern IntPtr GlobalFree(IntPtr hMem);

        /// <summary>
        /// The result is a native pointer that must be read by explicit marshaling.
        /// </summary>
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_get_statistics", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetStatistics(ref AuthAnswer authAnswer);

        //
        // Summary:
        //     Отображает QR-код на внешнем устройстве QR-display.
        //
        // Parameters:
        //   pQrCode:
        //     Данные для генерации QR-кода.
        //
        // Returns:
        //     1 – в случае успеха
        //     0 – в случае ошибки
        [DllImport(Res.Consts.PATH_SBER_PILOT_NT, EntryPoint = "_ShowQrCodeDisplay", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ShowQrCode(string pQrCode);
    }
}
