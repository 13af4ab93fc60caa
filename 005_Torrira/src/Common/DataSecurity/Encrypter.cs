/*
 * Encrypts and decrypts byte arrays with AES in CBC mode using zero padding. The key and IV are
 * derived by PBKDF2 from a fixed password and salt, so the same input always gives the same
 * output.
 */
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Torrira.Common.DataSecurity
{
	public class Encrypter
	{
		public static byte[] Encrypt(byte[] _contents)
		{
			MemoryStream result = new MemoryStream();

			ICryptoTransform encrypt = Algorithm.CreateEncryptor();
			CryptoStream cryptoStream = new CryptoStream(result, encrypt, CryptoStreamMode.Write);
			cryptoStream.Write(_contents, 0, _contents.Length);
			cryptoStream.Close();

			return result.ToArray();
		}

		public static byte[] Decrypt(byte[] _contents)
		{
			MemoryStream input = new MemoryStream(_contents);
			ICryptoTransform decrypt = Algorithm.CreateDecryptor();
			CryptoStream cryptStream = new CryptoStream(input, decrypt, CryptoStreamMode.Read);
			// The buffer has the ciphertext's length, which is a multiple of 16. With zero padding
			// the trailing zeros stay; for example, 20 plain bytes encrypt to 32 bytes and decrypt
			// back as 32 bytes ending in 12 zeros.
			byte[] result = new byte[input.Length];
			int offset = 0;
			int read;
			while (offset < result.Length && (read = cryptStream.Read(result, offset, result.Length - offset)) > 0)
				offset += read;
			cryptStream.Close();
			return result;
		}

		private static AesCryptoServiceProvider Algorithm
		{
			get
			{
				AesCryptoServiceProvider result = new AesCryptoServiceProvider();
				result.Mode = CipherMode.CBC;
				byte[] salt = System.Text.ASCIIEncoding.ASCII.GetBytes("ENCRYPTION_SALT_PLACEHOLDER");
				Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("ENCRYPTION_PASSWORD_PLACEHOLDER", salt);
				// The key and IV come from successive bytes of one derivation: 32 key bytes for
				// the default 256-bit key, then 16 bytes for the IV.
				result.Key = derive.GetBytes(result.KeySize / 8);
				result.IV = derive.GetBytes(result.BlockSize / 8);
				result.Padding = PaddingMode.Zeros;
				return result;
			}
		}
	}

}
