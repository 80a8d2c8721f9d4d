/*
 * Interop declarations for the native LAME encoder: callback delegates, encoder option enums and a
 * struct of decoded-frame information.
 */
using System;
using System.Runtime.InteropServices;

namespace LameDLLWrap
{
		public delegate void ReportFunction (string text);

		internal delegate void GenreCallback (int index, string genre);

		/// <summary>
		/// Called from native code with the C calling convention. The format arrives as an ANSI
		/// string and its arguments as a raw pointer.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
		internal delegate void delReportFunction ([MarshalAs (UnmanagedType.LPStr)] string fmt, IntPtr args);

		[UnmanagedFunctionPointer (CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
		internal delegate void delGenreCallback (int index, [MarshalAs (UnmanagedType.LPStr)] string genre, IntPtr cookie);

		public enum VBRMode : uint
		{
				Off = 0,
				MT = 1,
				RH = 2,
				ABR = 3,
				MTRH = 4,
				/// <summary>
				/// Default shares the value 4 with MTRH, so the two are equal and converting 4 back
				/// to text may give either name.
				/// </summary>
				Default = 4
		}

		public enum MPEGVersion : int
		{
				MPEG2 = 0,
				MPEG1 = 1,
				MPEG2_5 = 2
		}

		public enum MPEGMode : uint
		{
				Stereo = 0,
				JointStereo = 1,
				/// <summary>
				/// No member uses 2, so these values must stay as written rather than follow
				/// declaration order.
				/// </summary>
				Mono = 3,
				NotSet = 4,
		}

		public enum ASMOptimizations : uint
		{
				MMX = 1,
				AMD_3DNow = 2,
				SSE = 3
		}

		/// <summary>
		/// Sequential layout keeps the field order matching the native struct. header_parsed is
		/// marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[StructLayout (LayoutKind.Sequential)]
		public struct mp3data
		{
				[MarshalAs (UnmanagedType.Bool)]
				public bool header_parsed;
				public int stereo;
				public int samplerate;
				public int bitrate;
				public int mode;
				public int mode_ext;
				public int framesize;
				public ulong nsamp;
				public int totalframes;
				public int framenum;
		}
}
