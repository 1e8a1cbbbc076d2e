/*
 * Holds a mutable pair of public integer X and Y values, both starting at zero.
 */
using System.Windows;
using System.Windows.Forms;
using System.Resources;





namespace ScannerImage
{
    class CoordinateXY
    {
    
       public int nX = 0;
       public int nY = 0;
 

    }

}
