/*
 * Checks how AppCode parses and compares. It tests which strings parse as valid and that equality
 * and hashing ignore letter case. It also tests that a null code equals only null and that
 * ToString prints upper case.
 */
using TalmeRia.App.Common.Activation;
using Xunit;

namespace TalmeRia.Tests.Library
{
    public class AppCodeTests
    {
        [Fact]
        public void Placeholder_empty_and_null_codes_are_invalid()
        {
            Assert.True(AppCode.Parse("abc").IsValid);
            Assert.True(AppCode.Parse("xxx").IsInvalid);
            Assert.True(AppCode.Parse("").IsInvalid);
            Assert.True(AppCode.Parse(null).IsInvalid);
        }

        [Fact]
        public void Codes_compare_case_blind_and_print_upper_case()
        {
            // none is a null AppCode, so comparing with it checks that == and != accept a null
            // operand without throwing.
            AppCode a = AppCode.Parse("abc"), b = AppCode.Parse("ABC"), none = null;
            Assert.True(a == b && a.Equals((object)b) && a.GetHashCode() == b.GetHashCode());
            Assert.True(a != AppCode.Parse("abd") && a != none && !a.Equals(null));
            Assert.True(none == null);
            Assert.Equal("ABC", a.ToString());
        }
    }
}
