namespace ScannerImage
{
    /// <summary>
    /// The scanner's colour-mode codes, as ConvertImage and the ImageProcess constructor take them.
    /// </summary>
    internal static class DeviceConfigInformation
    {
        internal enum ScanColorMode
        {
            BnW = 0,
            CGrey = 1,
        }
    }
}
