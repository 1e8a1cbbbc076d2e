/*
 * Stand-in for nsIPfeature_W.dll, the maker's image-processing library for white-background scans
 * (punch holes, edge correction), which this repository cannot hold. It lets those steps of
 * ScannerImage.ImageProcess run on Linux under Mono: the gate answers 42, as the C# requires, and
 * every filter succeeds and gives the page back unchanged. Only the functions the C# calls, cdecl,
 * under the entry names its DllImports give (their EntryPoint).
 */
#include "ipmat.h"

int nsIPfeature(void)
{
    return 42;
}

BOOL nsIPRemovePunchHoles(IP_MAT *pSrc, IP_MAT *pDst)
{
    return SamePage(pSrc, pDst);
}

BOOL nsIPEdgeCorrection(IP_MAT *pSrc, IP_MAT *pDst)
{
    return SamePage(pSrc, pDst);
}
