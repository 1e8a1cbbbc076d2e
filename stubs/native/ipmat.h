/*
 * Stand-in support for nsIPfeature.dll and nsIPfeature_W.dll, the maker's image-analysis libraries,
 * which this repository cannot hold: the IP_MAT page matrix, field for field as the C# struct
 * ImageProcess.IP_MAT (ScannerImage/src/ImageProcess.FiltersAndOrientation.cs) passes it, and the one
 * answer every stand-in filter gives.
 */
#ifndef IPMAT_H
#define IPMAT_H

#include <stddef.h>
#include <string.h>

typedef int BOOL;   /* a C# bool crosses as a 4-byte Win32 BOOL */

typedef struct
{
    int bBitDepth;
    int nChannel;
    int nBytesOfRow;
    int nRows;
    int nCols;
    void *pData;
    int nDPI;
} IP_MAT;

/* Succeeds and gives the page back unchanged: the destination holds the source's page. */
static BOOL SamePage(const IP_MAT *pSrc, IP_MAT *pDst)
{
    if (pDst != pSrc)
    {
        void *pData = pDst->pData;
        *pDst = *pSrc;
        if (pData != NULL && pData != pSrc->pData)
        {
            memcpy(pData, pSrc->pData, (size_t)pSrc->nBytesOfRow * (size_t)pSrc->nRows);
            pDst->pData = pData;
        }
    }
    return 1;
}

#endif
