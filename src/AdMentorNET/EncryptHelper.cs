using System;
using System.Security.Cryptography;
using System.Text;

namespace AdMentorNET
{
	/// <summary>
	/// Encrypts the target URL of an HTML banner's click link and decrypts it on the click.
	/// Rijndael with a key made from the given key text; the random IV goes in front of the
	/// cipher text, and both are written as hex digits so the text survives URL encoding.
	/// </summary>
	public class EncryptHelper
	{
		private byte[] m_abKey;

		public EncryptHelper(string strKey)
		{
			m_abKey = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(strKey));
		}

		public string EncryptData(string strData)
		{
			Rijndael oAlg = Rijndael.Create();
			oAlg.Key = m_abKey;
			oAlg.GenerateIV();
			byte[] abData = Encoding.UTF8.GetBytes(strData);
			byte[] abEnc = oAlg.CreateEncryptor().TransformFinalBlock(abData, 0, abData.Length);
			return BitConverter.ToString(oAlg.IV).Replace("-", "") + BitConverter.ToString(abEnc).Replace("-", "");
		}

		public string DecryptData(string strData)
		{
			byte[] abAll = new byte[strData.Length / 2];
			for (int i = 0; i < abAll.Length; i++)
			{
				abAll[i] = Convert.ToByte(strData.Substring(i * 2, 2), 16);
			}
			Rijndael oAlg = Rijndael.Create();
			oAlg.Key = m_abKey;
			byte[] abIV = new byte[16];
			Array.Copy(abAll, abIV, 16);
			oAlg.IV = abIV;
			byte[] abDec = oAlg.CreateDecryptor().TransformFinalBlock(abAll, 16, abAll.Length - 16);
			return Encoding.UTF8.GetString(abDec);
		}
	}
}
