/*
 * Guard helpers that throw ArgumentNullException carrying the parameter name when a reference or
 * nullable value is null, and otherwise hand back the same argument so a call can sit inline.
 */
using System;

namespace Consumer.Common
{
    public class Check
    {
        public static T NotNull<T>(T value, string parameterName) where T : class
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
            return value;
        }

        public static Nullable<T> NotNull<T>(Nullable<T> value, string parameterName) where T : struct
        {
            if (!value.HasValue)
                throw new ArgumentNullException(parameterName);
            return value;
        }
    }
}
