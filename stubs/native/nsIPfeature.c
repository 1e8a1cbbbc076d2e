/*
 * Stand-in for nsIPfeature.dll and nsIPfeature_W.dll, the maker's image-processing libraries for
 * black- and white-background scans (punch holes, descreen, edge correction, despeckle), which
 * this repository cannot hold; build.sh builds it under both names. It lets
 * those steps of ScannerImage.ImageProcess run on Linux under Mono: the gate answers 42, as the
 * C# requires, and every filter succeeds and gives the page back unchanged. Only the functions the
 * C# calls, cdecl, under the names its DllImports give.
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

BOOL nsIPDenoiseByBilateralFilter(IP_MAT *pSrc, IP_MAT *pDst, double sigma)
{
    (void)sigma;
    return SamePage(pSrc, pDst);
}

BOOL nsIPEdgeCorrection(IP_MAT *pSrc, IP_MAT *pDst)
{
    return SamePage(pSrc, pDst);
}

BOOL nsIPDespeckleByMedianFilter(IP_MAT *pSrc, IP_MAT *pDst, int ksize)
{
    (void)ksize;
    return SamePage(pSrc, pDst);
}
