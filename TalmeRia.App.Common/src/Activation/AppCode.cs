/*
 * Wraps an activation code string in an object compared without regard to letter case. Parse is
 * the only way to create one.
 */
using System.Collections.Generic;


namespace TalmeRia.App.Common.Activation
{
    public class AppCode : System.IEquatable<AppCode>
    {
        private readonly string _value;

        public bool IsValid => _value != "xxx" && _value != "";

        public bool IsInvalid => !IsValid;

        private AppCode(string code)
        {
            // Null is stored as empty, so _value is never null and IsValid is false for it.
            _value = code ?? "";
        }

        public override string ToString()
        {
            return _value.ToUpper();
        }

        public static AppCode Parse(string code)
        {
            return new AppCode(code);
        }

        #region Equality Comparison

        public override bool Equals(object obj)
        {
            return Equals(obj as AppCode);
        }

        public bool Equals(AppCode other)
        {
            // A null other gives false. For example, "ab12" equals "AB12".
            return other != null && (string.Compare(_value, other._value, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override int GetHashCode()
        {
            // Upper-casing before hashing gives codes that Equals treats as equal the same hash.
            return -1939223833 + EqualityComparer<string>.Default.GetHashCode(_value.ToUpper());
        }

        public static bool operator ==(AppCode code1, AppCode code2)
        {
            // The default comparer handles null operands, so two nulls compare equal.
            return EqualityComparer<AppCode>.Default.Equals(code1, code2);
        }

        public static bool operator !=(AppCode code1, AppCode code2)
        {
            return !(code1 == code2);
        }

        #endregion
    }
}
