/*
 * Round-trips a UTF-8 byte array through Encrypter and through Zipper and checks that each gives
 * the data back.
 */
using System.Linq;
using System.Text;
using Torrira.Common.DataSecurity;
using Xunit;

namespace Torrira.Tests
{
    public class DataSecurityTests
    {
        [Fact]
        public void EncryptedAndCompressedBytesComeBack()
        {
            byte[] data = Encoding.UTF8.GetBytes("Respondent 1042: Montréal");

            byte[] encrypted = Encrypter.Encrypt(data);
            byte[] decrypted = Encrypter.Decrypt(encrypted);

            Assert.NotEqual(data, encrypted.Take(data.Length));
            // The text is 26 UTF-8 bytes (é takes two), and zero padding takes it up to 32, a
            // whole number of blocks.
            Assert.Equal(32, encrypted.Length);
            // Zero padding: the block's tail comes back as zeros.
            Assert.Equal(data, decrypted.Take(data.Length));
            Assert.All(decrypted.Skip(data.Length), b => Assert.Equal(0, b));

            Assert.Equal(data, Zipper.Decompress(Zipper.Compress(data)));
        }
    }
}
