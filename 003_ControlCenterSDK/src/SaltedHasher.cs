/// <summary>
/// Derives an AES key by SHA-256 hashing the UTF-8 secret followed by the salt. It then encrypts
/// the UTF-8 value with that key and the stored IV, and returns the ciphertext as lowercased
/// BitConverter text with a decoded substring removed.
/// </summary>
internal sealed class SaltedHasher
{
	private byte[] iv;

	private byte[] salt;

	public string ComputeDigest(string secret, string value)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(secret);
		byte[] array = new byte[bytes.Length + salt.Length];
		bytes.CopyTo(array, 0);
		salt.CopyTo(array, bytes.Length);
		Aes256Cipher cipher = new Aes256Cipher(System.Security.Cryptography.SHA256.Create().ComputeHash(array), iv);
		byte[] input = System.Text.Encoding.UTF8.GetBytes(value);
		return System.BitConverter.ToString(cipher.Encrypt(input, 0, input.Length)).Replace(StringDecoder.DecodeString(1400930762), string.Empty).ToLower();
	}
}
