using System;
using System.IO;
using Xamarin.Forms;

namespace MeteorLibraryPL.Class
{
    /// <summary>
    /// Reads an image's width and height from the header bytes of a PNG, JPEG, GIF or BMP stream,
    /// so a picture box can be sized before the whole image is downloaded.
    /// </summary>
    public static class clsPictureDimension
    {
        /// <summary>
        /// Throws when the format is unknown or the bytes end before the size is found; the caller
        /// then retries with the whole file.
        /// </summary>
        public static Size GetDimensions(Stream stream)
        {
            var msData = new MemoryStream();
            stream.CopyTo(msData);
            byte[] arrByte = msData.ToArray();

            if (FntStartsWith(arrByte, 0x89, 0x50, 0x4E, 0x47))
            {
                return new Size(FntReadBigEndian(arrByte, 16, 4), FntReadBigEndian(arrByte, 20, 4));
            }
            if (FntStartsWith(arrByte, 0x47, 0x49, 0x46, 0x38))
            {
                return new Size(FntReadLittleEndian(arrByte, 6, 2), FntReadLittleEndian(arrByte, 8, 2));
            }
            if (FntStartsWith(arrByte, 0x42, 0x4D))
            {
                return new Size(FntReadLittleEndian(arrByte, 18, 4), Math.Abs(FntReadLittleEndian(arrByte, 22, 4)));
            }
            if (FntStartsWith(arrByte, 0xFF, 0xD8))
            {
                int intPos = 2;
                while (true)
                {
                    // Every segment starts with 0xFF and its marker, then a two-byte length.
                    if (arrByte[intPos] != 0xFF)
                    {
                        throw new InvalidDataException("JPEG segment marker expected.");
                    }
                    byte bytMarker = arrByte[intPos + 1];
                    // Start-of-frame markers C0-CF, except C4 (DHT), C8 (JPG) and CC (DAC), hold
                    // the height then the width.
                    if (bytMarker >= 0xC0 && bytMarker <= 0xCF && bytMarker != 0xC4 && bytMarker != 0xC8 && bytMarker != 0xCC)
                    {
                        return new Size(FntReadBigEndian(arrByte, intPos + 7, 2), FntReadBigEndian(arrByte, intPos + 5, 2));
                    }
                    intPos += 2 + FntReadBigEndian(arrByte, intPos + 2, 2);
                }
            }
            throw new InvalidDataException("Unknown image format.");
        }

        private static bool FntStartsWith(byte[] arrByte, params byte[] arrSignature)
        {
            if (arrByte.Length < arrSignature.Length)
            {
                return false;
            }
            for (int i = 0; i < arrSignature.Length; i++)
            {
                if (arrByte[i] != arrSignature[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static int FntReadBigEndian(byte[] arrByte, int intOffset, int intLength)
        {
            int intValue = 0;
            for (int i = 0; i < intLength; i++)
            {
                intValue = (intValue << 8) | arrByte[intOffset + i];
            }
            return intValue;
        }

        private static int FntReadLittleEndian(byte[] arrByte, int intOffset, int intLength)
        {
            int intValue = 0;
            for (int i = intLength - 1; i >= 0; i--)
            {
                intValue = (intValue << 8) | arrByte[intOffset + i];
            }
            // A four-byte value keeps its sign (a BMP stored top-down has a negative height).
            return intLength == 2 ? (ushort)intValue : intValue;
        }
    }
}
