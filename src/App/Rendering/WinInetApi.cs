using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Rendering
{
    /// <summary>
    /// WinInet and message-formatting declarations with their flag, port and error constants.
    /// Handles are declared as 32-bit int, so these signatures assume a 32-bit process. Several
    /// flags are defined more than once under different names with equal values, so either name
    /// gives the same bits.
    /// </summary>
    [StandardModule]
    internal sealed class WinInetApi
    {
        public const int WinInetFlagEight = 8;
        public const int WinInetFlagFour = 4;
        public const short MaxPath = 260;
        public const short ShortZero = 0;
        public const int FlagOne = 1;
        public const int FlagTwo = 2;
        public const int FlagFour = 4;
        public const int FlagSixteen = 16;
        public const int FlagThirtyTwo = 32;
        public const int FlagOneTwentyEight = 128;
        public const int FlagTwoFiftySix = 256;
        public const int FlagTwoThousandFortyEight = 2048;
        public const int FlagFourThousandNinetySix = 4096;
        /// <summary>
        /// Has the same value as HTTP_QUERY_VERSION in the HTTPQUERY enumeration.
        /// </summary>
        public const short QueryVersionCode = 18;
        public const string TorreZoKey = "torrezo";
        public const short ShortZeroA = 0;
        public const short ShortOne = 1;
        public const short ShortThree = 3;
        public const short ShortZeroB = 0;
        public const int IntZeroA = 0;
        public const int IntOne = 1;
        public const int IntTwo = 2;
        public const short ShortTwo = 2;
        public const short ShortSix = 6;
        public const short ShortFive = 5;
        public const short ShortTwentyEight = 28;
        public const short ShortTwentyNine = 29;
        public const short ShortFortyThree = 43;
        public const short ShortFortyFour = 44;
        /// <summary>
        /// The unchecked cast keeps the bit pattern of the top bit while the value still fits in a
        /// signed int constant.
        /// </summary>
        public const int SignBitFlag = unchecked((int)0x80000000);
        public const int FlagBit30 = 0x40000000;
        public const int FlagValueOne = 1;
        public const int FlagValueTwo = 2;
        public const int FlagValueFour = 4;
        public const int FlagValueEight = 8;
        public const int FlagValueSixteen = 16;
        public const short ShortFortyZero = 40;
        public const int FlagBit28 = 0x10000000;
        public const int FlagBit29 = 0x20000000;
        public const int SignBitFlagAlt = unchecked((int)0x80000000);
        /// <summary>
        /// Base of the WinInet error range. The codes below are offsets from it, and some values in
        /// the range are not declared.
        /// </summary>
        public const short InternetErrorBase = 12000;
        public const int InternetError12001 = 12001;
        public const int InternetError12002 = 12002;
        public const int InternetError12003 = 12003;
        public const int InternetError12004 = 12004;
        public const int InternetError12005 = 12005;
        public const int InternetError12006 = 12006;
        public const int InternetError12007 = 12007;
        public const int InternetError12008 = 12008;
        public const int InternetError12009 = 12009;
        public const int InternetError12010 = 12010;
        public const int InternetError12011 = 12011;
        public const int InternetError12012 = 12012;
        public const int InternetError12013 = 12013;
        public const int InternetError12014 = 12014;
        public const int InternetError12015 = 12015;
        public const int InternetError12016 = 12016;
        public const int InternetError12017 = 12017;
        public const int InternetError12018 = 12018;
        public const int InternetError12019 = 12019;
        public const int InternetError12020 = 12020;
        public const int InternetError12021 = 12021;
        public const int InternetError12022 = 12022;
        public const int InternetError12023 = 12023;
        public const int InternetError12024 = 12024;
        public const int InternetError12025 = 12025;
        public const int InternetError12026 = 12026;
        public const int InternetError12027 = 12027;
        public const int InternetError12028 = 12028;
        public const int InternetError12029 = 12029;
        public const int InternetError12030 = 12030;
        public const int InternetError12031 = 12031;
        public const int InternetError12032 = 12032;
        public const int InternetError12033 = 12033;
        public const int InternetError12034 = 12034;
        public const int InternetError12036 = 12036;
        public const int InternetError12037 = 12037;
        public const int InternetError12038 = 12038;
        public const int InternetError12039 = 12039;
        public const int InternetError12040 = 12040;
        public const int InternetError12041 = 12041;
        public const int InternetError12042 = 12042;
        public const int InternetError12043 = 12043;
        public const int InternetError12044 = 12044;
        public const int InternetError12045 = 12045;
        public const int InternetError12046 = 12046;
        public const int InternetError12047 = 12047;
        public const int InternetError12048 = 12048;
        public const int InternetError12049 = 12049;
        public const int InternetError12050 = 12050;
        public const int InternetError12052 = 12052;
        public const int InternetError12053 = 12053;
        public const int InternetError12110 = 12110;
        public const int InternetError12111 = 12111;
        public const int InternetError12112 = 12112;
        public const int InternetError12130 = 12130;
        public const int InternetError12131 = 12131;
        public const int InternetError12132 = 12132;
        public const int InternetError12133 = 12133;
        public const int InternetError12134 = 12134;
        public const int InternetError12135 = 12135;
        public const int InternetError12136 = 12136;
        public const int InternetError12137 = 12137;
        public const int InternetError12138 = 12138;
        public const int InternetError12150 = 12150;
        public const int InternetError12151 = 12151;
        public const int InternetError12152 = 12152;
        public const int InternetError12153 = 12153;
        public const int InternetError12154 = 12154;
        public const int InternetError12155 = 12155;
        public const int InternetError12156 = 12156;
        public const int InternetError12160 = 12160;
        public const int InternetError12161 = 12161;
        public const int InternetError12162 = 12162;
        public const int InternetError12168 = 12168;
        public const int InternetError12157 = 12157;
        public const int InternetError12158 = 12158;
        public const int InternetError12159 = 12159;
        public const int InternetError12163 = 12163;
        public const int InternetError12164 = 12164;
        public const int InternetError12165 = 12165;
        public const int InternetError12166 = 12166;
        public const int InternetError12167 = 12167;
        public const int InternetError12169 = 12169;
        public const int InternetError12170 = 12170;
        public const int InternetError12171 = 12171;
        /// <summary>
        /// Has the same value as the int constant just above it. 12171 still fits in a short, so
        /// this form can be passed where a short is wanted.
        /// </summary>
        public const short InternetErrorShort12171 = 12171;
        public const int SignBitFlagTwo = unchecked((int)0x80000000);
        public const int FlagBit30Alt = 0x40000000;
        public const int FlagBit29Alt = 0x20000000;
        public const int FlagBit28Alt = 0x10000000;
        public const int FlagBit27 = 0x8000000;
        public const int FlagBit26 = 0x4000000;
        public const int FlagBit26Alt = 0x4000000;
        public const int FlagBit25 = 0x2000000;
        public const int FlagBit24 = 0x1000000;
        public const int FlagBit24Alt = 0x1000000;
        public const int FlagBit23 = 0x800000;
        public const int FlagBit22 = 0x400000;
        public const int FlagBit21 = 0x200000;
        public const int FlagBit20 = 0x100000;
        public const int FlagBit19 = 0x80000;
        public const int FlagBit18 = 0x40000;
        public const int FlagBit16 = 0x10000;
        public const int FlagBit15 = 0x8000;
        public const int FlagBit14 = 0x4000;
        public const int FlagBit13 = 0x2000;
        public const int FlagBit12 = 0x1000;
        public const int FlagBit11 = 0x800;
        public const int FlagBit10 = 0x400;
        public const int FlagBit9 = 0x200;
        public const int FlagBit8 = 0x100;
        public const int FlagBit7 = 0x80;
        public const int FlagBit6 = 0x40;
        public const int FlagSixteenAlt = 0x10;
        public const int FlagSixteenAltTwo = 0x10;
        public const int FlagValueOneAlt = 0x1;
        public const int FlagValueTwoAlt = 0x2;
        public const bool EnabledTrue = true;
        public const bool VisibleTrue = true;
        public const int CountOne = 1;
        public const bool DisabledFalse = false;
        public const int ModeOne = 1;
        public const int ModeFour = 4;
        public const int ModeEight = 8;
        public const short ShortModeZero = 0;

        /// <summary>
        /// The message text comes back in the preallocated VBByRefStr buffer, and the count passed
        /// must not exceed its length.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "FormatMessageA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FormatMessageA(int flags, int source, int messageId, int languageId, [MarshalAs(UnmanagedType.VBByRefStr)] ref string buffer, int size, ref int arguments);
        /// <summary>
        /// Returns nonzero while entries remain. The find structure is overwritten on each call, so
        /// copy anything needed before calling again.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetFindNextFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetFindNextFileA(int hFind, ref WIN32_FIND_DATA findData);
        /// <summary>
        /// The returned search handle must later be closed with InternetCloseHandle, and further
        /// entries come from InternetFindNextFileA.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "FtpFindFirstFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FtpFindFirstFileA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string searchFile, ref WIN32_FIND_DATA findData, int flags, int context);
        [DllImport("wininet.dll", EntryPoint = "FtpCommandA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FtpCommandA(int hConnect, int expectResponse, int flags, [MarshalAs(UnmanagedType.VBByRefStr)] ref string command, int context, ref int hFtpCommand);
        [DllImport("wininet.dll", EntryPoint = "FtpGetFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FtpGetFileA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string remoteFile, [MarshalAs(UnmanagedType.VBByRefStr)] ref string newFile, bool failIfExists, int flagsAndAttributes, int flags, int context);
        [DllImport("wininet.dll", EntryPoint = "FtpPutFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FtpPutFileA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string localFile, [MarshalAs(UnmanagedType.VBByRefStr)] ref string newRemoteFile, int flags, int context);
        [DllImport("wininet.dll", EntryPoint = "FtpSetCurrentDirectoryA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FtpSetCurrentDirectoryA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string directory);
        /// <summary>
        /// The string must be preallocated. The length argument is passed by reference because the
        /// callee uses it both as input and as output.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "FtpGetCurrentDirectoryA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FtpGetCurrentDirectoryA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string currentDirectory, ref int length);
        [DllImport("wininet.dll", EntryPoint = "InternetOpenA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetOpenA([MarshalAs(UnmanagedType.VBByRefStr)] ref string agent, int accessType, [MarshalAs(UnmanagedType.VBByRefStr)] ref string proxy, [MarshalAs(UnmanagedType.VBByRefStr)] ref string proxyBypass, int flags);
        /// <summary>
        /// The port is declared as short. Ports above 32767 must be passed in their wrapped
        /// negative form to keep the same 16 bits. The INETPORT values all fit without wrapping.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetConnectA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetConnectA(int hInternet, [MarshalAs(UnmanagedType.VBByRefStr)] ref string serverName, short serverPort, [MarshalAs(UnmanagedType.VBByRefStr)] ref string userName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string password, int service, int flags, int context);
        /// <summary>
        /// The error code and the buffer length are passed by reference. Size the text buffer first
        /// and pass its length, and the call updates that length.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetLastResponseInfoA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool InternetGetLastResponseInfoA(ref int error, [MarshalAs(UnmanagedType.VBByRefStr)] ref string buffer, ref int bufferLength);
        [DllImport("wininet.dll", EntryPoint = "HttpOpenRequestA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int HttpOpenRequestA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string verb, [MarshalAs(UnmanagedType.VBByRefStr)] ref string objectName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string version, [MarshalAs(UnmanagedType.VBByRefStr)] ref string referrer, ref int acceptTypes, int flags, int context);
        /// <summary>
        /// The BOOL result is read as a short, so test it against zero rather than against one.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "HttpSendRequestA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short HttpSendRequestA(int hRequest, [MarshalAs(UnmanagedType.VBByRefStr)] ref string headers, int headersLength, [MarshalAs(UnmanagedType.VBByRefStr)] ref string optional, int optionalLength);
        /// <summary>The same call with a binary body (an uploaded file).</summary>
        [DllImport("wininet.dll", EntryPoint = "HttpSendRequestA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short HttpSendRequestA(int hRequest, [MarshalAs(UnmanagedType.VBByRefStr)] ref string headers, int headersLength, byte[] optional, int optionalLength);
        /// <summary>
        /// When a query index is combined with HTTP_QUERY_FLAG_NUMBER, the answer is written as an
        /// integer into the by-reference buffer argument, and the length argument must hold its
        /// size.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "HttpQueryInfoA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short HttpQueryInfoA(int hRequest, int infoLevel, ref int buffer, ref int bufferLength, ref int index);
        [DllImport("wininet.dll", EntryPoint = "InternetErrorDlg", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetErrorDlg(IntPtr hwnd, int hRequest, int error, int flags, int data);
        /// <summary>
        /// Reads into unmanaged memory at the pointer given. The by-reference count returns the
        /// bytes actually read, and zero bytes read with a success result means the end of the
        /// data.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetReadFile", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetReadFile(int hFile, IntPtr buffer, int numberOfBytesToRead, ref int numberOfBytesRead);
        /// <summary>
        /// The dwStructSize field of INTERNET_BUFFERS must hold the structure's size before this
        /// call.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "HttpSendRequestExA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int HttpSendRequestExA(int hRequest, ref INTERNET_BUFFERS buffersIn, int buffersOut, int flags, int context);
        [DllImport("wininet.dll", EntryPoint = "HttpEndRequestA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int HttpEndRequestA(int hRequest, int buffersOut, int flags, int context);
        /// <summary>
        /// The data crosses as an ANSI byte buffer, so only byte-sized characters go through
        /// unchanged. The last argument returns the bytes actually written.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetWriteFile", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetWriteFile(int hFile, [MarshalAs(UnmanagedType.VBByRefStr)] ref string buffer, int numberOfBytesToWrite, ref int numberOfBytesWritten);
        [DllImport("wininet.dll", EntryPoint = "FtpOpenFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FtpOpenFileA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName, int access, int flags, int context);
        [DllImport("wininet.dll", EntryPoint = "FtpDeleteFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool FtpDeleteFileA(int hConnect, [MarshalAs(UnmanagedType.VBByRefStr)] ref string fileName);
        /// <summary>
        /// Two overloads share one export: one passes a raw pointer and the other passes a string
        /// buffer for text options. The length argument must match what is behind the pointer.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetSetOptionA(int hInternet, int option, IntPtr buffer, int bufferLength);
        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetSetOptionA(int hInternet, int option, [MarshalAs(UnmanagedType.VBByRefStr)] ref string buffer, int bufferLength);
        /// <summary>
        /// Every handle obtained from the open, connect, request and find calls in this module must
        /// be closed here.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetCloseHandle", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetCloseHandle(int hInternet);
        /// <summary>
        /// The length is in/out. Pass the buffer size in, and the call reports the size used or the
        /// size required.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short InternetQueryOptionA(int hInternet, int option, IntPtr buffer, ref int bufferLength);
        [DllImport("wininet.dll", EntryPoint = "HttpAddRequestHeadersA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern short HttpAddRequestHeadersA(int hRequest, [MarshalAs(UnmanagedType.VBByRefStr)] ref string headers, int headersLength, int modifiers);
        [DllImport("wininet.dll", EntryPoint = "InternetDial", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetDial(IntPtr hwndParent, [MarshalAs(UnmanagedType.VBByRefStr)] ref string connectoid, int flags, ref int connection, int reserved);
        [DllImport("wininet.dll", EntryPoint = "InternetHangUp", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetHangUp(int connection, int reserved);
        /// <summary>
        /// The headers string may be empty, and the call returns a handle to read with
        /// InternetReadFile.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetOpenUrlA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int InternetOpenUrlA(int hInternet, [MarshalAs(UnmanagedType.VBByRefStr)] ref string url, [MarshalAs(UnmanagedType.VBByRefStr)] ref string headers, int headersLength, int flags, int context);

        /// <summary>
        /// Two 32-bit halves of one 64-bit value counting 100-nanosecond intervals since 1601.
        /// Combine them unsigned, with the high half shifted up by 32.
        /// </summary>
        public struct FILETIME
        {
            public int dwLowDateTime;
            public int dwHighDateTime;
        }

        /// <summary>
        /// Query indexes occupy the low bits and the flag members occupy the top bits, so one index
        /// is combined with flags using OR. The two status members are HTTP status codes, not query
        /// indexes.
        /// </summary>
        public enum HTTPQUERY
        {
            HTTP_QUERY_CONTENT_TYPE = 1,
            HTTP_QUERY_CONTENT_LENGTH = 5,
            HTTP_QUERY_EXPIRES = 10,
            HTTP_QUERY_LAST_MODIFIED = 11,
            HTTP_QUERY_PRAGMA = 17,
            HTTP_QUERY_VERSION = 18,
            HTTP_QUERY_STATUS_CODE = 19,
            HTTP_QUERY_STATUS_TEXT = 20,
            HTTP_QUERY_RAW_HEADERS = 21,
            HTTP_QUERY_RAW_HEADERS_CRLF = 22,
            HTTP_QUERY_FORWARDED = 30,
            HTTP_QUERY_SERVER = 37,
            HTTP_QUERY_USER_AGENT = 39,
            HTTP_QUERY_SET_COOKIE = 43,
            HTTP_QUERY_REQUEST_METHOD = 45,
            HTTP_STATUS_DENIED = 401,
            HTTP_STATUS_PROXY_AUTH_REQ = 407,
            HTTP_QUERY_FLAG_REQUEST_HEADERS = unchecked((int)0x80000000),
            HTTP_QUERY_FLAG_SYSTEMTIME = 0x40000000,
            HTTP_QUERY_FLAG_NUMBER = 0x20000000,
            HTTP_QUERY_FLAG_COALESCE = 0x10000000
        }

        /// <summary>
        /// These values are passed to InternetConnectA as a short port.
        /// </summary>
        public enum INETPORT
        {
            INTERNET_DEFAULT_FTP_PORT = 21,
            INTERNET_DEFAULT_GOPHER_PORT = 70,
            INTERNET_DEFAULT_HTTP_PORT = 80,
            INTERNET_DEFAULT_HTTPS_PORT = 443,
            INTERNET_DEFAULT_SOCKS_PORT = 1080
        }

        public enum INETSERVICE
        {
            INTERNET_SERVICE_FTP = 1,
            INTERNET_SERVICE_GOPHER = 2,
            INTERNET_SERVICE_HTTP = 3
        }

        /// <summary>
        /// The field order must match the native layout. The pointer fields are declared int, which
        /// again assumes a 32-bit process, and dwStructSize must be set before use.
        /// </summary>
        public struct INTERNET_BUFFERS
        {
            public int dwStructSize;
            public int NextBuffer;
            public int lpcszHeader;
            public int dwHeadersLength;
            public int dwHeadersTotal;
            public int lpvBuffer;
            public int dwBufferLength;
            public int dwBufferTotal;
            public int dwOffsetLow;
            public int dwOffsetHigh;
        }

        /// <summary>
        /// Native layout is one attributes value, three FILETIME values, two size halves, two
        /// reserved values, then fixed character arrays. With ANSI marshalling each character is
        /// one byte, so the name field holds 260 bytes, matching MaxPath, and the short name holds
        /// 14.
        /// </summary>
        public struct WIN32_FIND_DATA
        {
            public int dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            /// <summary>
            /// The file size is the high half times 2^32 plus the low half read as unsigned.
            /// </summary>
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)] [VBFixedString(260)] public char[] cFileName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] [VBFixedString(14)] public char[] cAlternate;
        }

        public struct tWinInetDLLVersion
        {
            public int lMajorVersion;
            public int lMinorVersion;
        }
    }
}
