/*
 * Asks the Windows shell, through SHGetFileInfo, for the icon of a path and hands the returned
 * icon handle to an IconContainer, whose Dispose releases it. With useFileAttributes the shell
 * works from the path's name and a normal-file attribute instead of reading the file.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsatia.ShellIcons
{
	public static class ShellIcons
	{
		const uint SHGFI_ICON = 0x100;
		const uint SHGFI_LARGEICON = 0x0;
		const uint SHGFI_SMALLICON = 0x1;
		const uint SHGFI_USEFILEATTRIBUTES = 0x10;
		const uint FILE_ATTRIBUTE_NORMAL = 0x80;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		public static IconContainer GetIconForFile(string path, bool useFileAttributes, bool large)
		{
			SHFILEINFO info = new SHFILEINFO();
			// SHGFI_LARGEICON is zero, so large gives flags 0x100 and small gives 0x101.
			uint flags = SHGFI_ICON | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON);

			if (useFileAttributes)
			{
				flags |= SHGFI_USEFILEATTRIBUTES;
			}

			SHGetFileInfo(path, useFileAttributes ? FILE_ATTRIBUTE_NORMAL : 0, ref info, (uint)Marshal.SizeOf(info), flags);

			// A zero handle means the shell found no icon, so no container is made.
			if (info.hIcon == IntPtr.Zero)
			{
				throw new InvalidOperationException("The shell gave no icon for " + path);
			}

			return new IconContainer(info.hIcon);
		}
	}
}
