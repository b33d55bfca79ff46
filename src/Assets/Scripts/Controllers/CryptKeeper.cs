using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelteTo
{
	// symmetric encryption (AES) with a key made from a pass phrase and a salt; the IV comes from its own phrase
	public static class CryptKeeper
	{
		public static string EncryptString(string text, string pass, string salt, string iv)
		{
			using (Aes aes = MakeAes(pass, salt, iv))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		// throws on a cipher that is not one of ours (FormatException, CryptographicException)
		public static string DecryptString(string cipher, string pass, string salt, string iv)
		{
			using (Aes aes = MakeAes(pass, salt, iv))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] data = Convert.FromBase64String(cipher);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		private static Aes MakeAes(string pass, string salt, string iv)
		{
			Aes aes = Aes.Create();
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(pass, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA256, 32);
			aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(iv));
			return aes;
		}
	}
}
