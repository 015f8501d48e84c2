/* Stand-in for the Windows shell, which Linux lacks: SHGetFileInfo (shell32.dll) and DestroyIcon
   (user32.dll). Every path gets a blank icon of the size asked for; under libgdiplus an HICON is a
   GDI+ bitmap. Built into libshell32.so and libuser32.so, which Mono loads from LD_LIBRARY_PATH. */
#include <stddef.h>
#include <stdint.h>

typedef struct { uint32_t version; void *callback; int suppressThread, suppressCodecs; } StartupInput;
int GdiplusStartup(uintptr_t *token, const StartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipDisposeImage(void *image);

#define SHGFI_SMALLICON 0x1
#define PixelFormat32bppARGB 0x26200A

uintptr_t SHGetFileInfo(const void *path, uint32_t attributes, void **info, unsigned size, unsigned flags)
{
	static uintptr_t token;
	StartupInput input = { 1 };
	int side = (flags & SHGFI_SMALLICON) ? 16 : 32;

	if (!token)
	{
		GdiplusStartup(&token, &input, NULL);
	}
	*info = NULL;
	GdipCreateBitmapFromScan0(side, side, 0, PixelFormat32bppARGB, NULL, info);
	return *info != NULL;
}

int DestroyIcon(void *icon)
{
	return GdipDisposeImage(icon) == 0;
}
