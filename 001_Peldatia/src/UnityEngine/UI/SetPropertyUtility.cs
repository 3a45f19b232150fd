namespace UnityEngine.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Each setter returns true only when it actually wrote the new value.
    /// </summary>
    static class SetPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;
            currentValue = newValue;
            return true;
        }
        /// <summary>
        /// Returns false and leaves the field untouched when the values are equal under the default
        /// comparer, so callers can skip dirty marking.
        /// </summary>
        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
                return false;
            currentValue = newValue;
            return true;
        }
        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Two nulls count as equal; a null current value against a non-null new one always
            // counts as a change, so Equals is never called on null.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;
            currentValue = newValue;
            return true;
        }
    }
}
