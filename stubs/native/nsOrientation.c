/*
 * Stand-in for nsOrientation.dll, the maker's document-orientation engine, which this repository
 * cannot hold. It lets the auto-rotation step of ScannerImage.ImageProcess run on Linux under Mono:
 * every call succeeds and every page is reported upright and not rejected. Only the functions the
 * C# calls, cdecl, under the names its DllImports give.
 */
#include <stdint.h>

typedef int BOOL;   /* a C# bool crosses as a 4-byte Win32 BOOL */

#define NS_TO_TOP 0

BOOL nsInitDocumentOrientation(const char *DBPath)
{
    (void)DBPath;
    return 1;
}

BOOL nsSetDocumentLanguage(int64_t language)
{
    (void)language;
    return 1;
}

BOOL nsGetDocumentOrientation(const unsigned char *pBinaryImage, int Width, int Height, int WidthByte,
                              short Resolution, int *Orientation, BOOL *bRejected)
{
    (void)pBinaryImage; (void)Width; (void)Height; (void)WidthByte; (void)Resolution;
    *Orientation = NS_TO_TOP;
    *bRejected = 0;
    return 1;
}

BOOL nsTermDocumentOrientation(void)
{
    return 1;
}
