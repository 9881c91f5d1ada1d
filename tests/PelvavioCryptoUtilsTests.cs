/*
 * Checks that AES128_Encrypt and AES128_Decrypt round-trip Turkish text, that encrypting null
 * gives null, and that decrypting a blank string gives "".
 */
using AllToolsDll.Helper;
using Xunit;

namespace AllToolsDll.Tests
{
    public class PelvavioCryptoUtilsTests
    {
        [Fact]
        public void EncryptsAndDecryptsBack()
        {
            var text = "Ayşe Çelik ğüşı";
            var encrypted = PelvavioCryptoUtils.AES128_Encrypt(text);

            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, PelvavioCryptoUtils.AES128_Decrypt(encrypted));
            Assert.Null(PelvavioCryptoUtils.AES128_Encrypt(null));
            Assert.Equal("", PelvavioCryptoUtils.AES128_Decrypt(" "));
        }
    }
}
