/*
 * Converts System.Drawing images to and from byte arrays through ImageConverter and a
 * MemoryStream.
 */
using System;
using System.Drawing;
using System.IO;

namespace CALVONO.Common.Extensions
{
    public static class ImageExtensions
    {
        public static byte[] ImageToByte(Image img)
        {
            try
            {
                ImageConverter converter = new ImageConverter();
                return (byte[])converter.ConvertTo(img, typeof(byte[]));
            }
            catch (Exception ex)
            {
                // Only the message is rethrown, as a plain Exception, so the original exception
                // type and stack trace are lost.
                throw new Exception(ex.Message);
            }
                
         }

        public static Image ByteToImage(byte[] b)
        {
            try
            {
                // The stream is not disposed because GDI+ needs it open for the image's lifetime.
                return Image.FromStream(new MemoryStream(b));
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
}
