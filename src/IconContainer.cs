using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Welsatia.ShellIcons
{
	public class IconContainer : IDisposable
	{
		[DllImport("user32.dll")]
		static extern bool DestroyIcon(IntPtr hIcon);

		IntPtr handle;

		internal IconContainer(IntPtr handle)
		{
			this.handle = handle;
			Icon = Icon.FromHandle(handle);
		}

		public Icon Icon { get; private set; }

		// Icon.FromHandle does not own the handle, so it is given back to the shell here.
		public void Dispose()
		{
			Icon.Dispose();
			DestroyIcon(handle);
		}
	}
}
