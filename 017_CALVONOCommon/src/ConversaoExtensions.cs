using System;

namespace CALVONO.Common
{
    public static class ConversaoExtensions
    {
        /// <summary>The value as a byte; null, DBNull or a value that does not convert give null.</summary>
        public static byte? ToByteOrNull(this object self)
        {
            if (Helper.IsNull(self))
                return null;
            try
            {
                return Convert.ToByte(self);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
