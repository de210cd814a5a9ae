using System;
using System.Security.Cryptography;
using System.Text;

namespace Crypt
{
	/// <summary>
	/// AES (GCM) encoding of packed data. EncryptAES/DecryptAES serve the server's messages and the
	/// shipped _Data tables; EncryptAESLocal/DecryptAESLocal serve save data and .bin files, with one
	/// key for every install so files from another device read back. The output is the 12-byte
	/// nonce (a hash of the key and the data, so the same data gives the same bytes), the cipher
	/// text and the 16-byte tag; damaged data throws CryptographicException.
	/// </summary>
	public class AES
	{
		static readonly byte[] key = SHA256.HashData(Encoding.ASCII.GetBytes("voxel dungeon / server and tables"));
		static readonly byte[] localKey = SHA256.HashData(Encoding.ASCII.GetBytes("voxel dungeon / local save"));

		public byte[] EncryptAES(byte[] data)
		{
			return encrypt(key, data);
		}

		public byte[] DecryptAES(byte[] data)
		{
			return decrypt(key, data);
		}

		public byte[] EncryptAESLocal(byte[] data)
		{
			return encrypt(localKey, data);
		}

		public byte[] DecryptAESLocal(byte[] data)
		{
			return decrypt(localKey, data);
		}

		static byte[] encrypt(byte[] k, byte[] data)
		{
			byte[] outs = new byte[12 + data.Length + 16];
			HMACSHA256.HashData(k, data).AsSpan(0, 12).CopyTo(outs);
			using (AesGcm gcm = new AesGcm(k, 16))
			{
				gcm.Encrypt(outs.AsSpan(0, 12), data, outs.AsSpan(12, data.Length), outs.AsSpan(12 + data.Length));
			}
			return outs;
		}

		static byte[] decrypt(byte[] k, byte[] data)
		{
			if (data.Length < 12 + 16) throw new CryptographicException("data too short");
			byte[] plain = new byte[data.Length - 12 - 16];
			using (AesGcm gcm = new AesGcm(k, 16))
			{
				gcm.Decrypt(data.AsSpan(0, 12), data.AsSpan(12, plain.Length), data.AsSpan(12 + plain.Length), plain);
			}
			return plain;
		}
	}
}
