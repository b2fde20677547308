using Tornevio.Cryptography;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LibraryTests
    {
        [Fact]
        public void AesRoundTripKeepsZeroPadding()
        {
            using (var aes = new AESHelper("000102030405060708090a0b0c0d0e0f", "0f0e0d0c0b0a09080706050403020100"))
            {
                var b64 = aes.EncryptStringToBase64String("hello, world");
                Assert.Equal(16, System.Convert.FromBase64String(b64).Length);
                Assert.Equal("hello, world\0\0\0\0", aes.DecryptStringFromBase64String(b64));
            }
        }

        [Fact]
        public void XorTwiceGivesInputBack()
        {
            var key = new ArrayEncryption.CryptoKey(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            var data = System.Text.Encoding.UTF8.GetBytes("twenty bytes long!!!");
            var copy = (byte[])data.Clone();
            data.EncryptInplace(key);
            Assert.NotEqual(copy, data);
            data.DecryptInplace(key);
            Assert.Equal(copy, data);
        }
    }
}
