/*
 * Reversibly scrambles text. Encode XORs each UTF-8 byte with a repeating key byte and with the
 * previous output byte, then returns Base64. Decode reverses this on the Base64-decoded bytes.
 */
using System;
using System.Text;
namespace GalroVo
{
	public class ElneZa
	{
		
		public static string Encode ( string param )
		{
			string sval = "ENCODE_KEY_PLACEHOLDER"; // secret string
			byte[] byteValue = Encoding.UTF8.GetBytes(param);
			byte[] byteKey = Encoding.UTF8.GetBytes (sval);
			byte byteRet = 0;
			byte byteIV = 0;
			int nKeyLen = byteKey.Length;
			byte[] result = new byte[byteValue.Length];
			for(int i = 0; i < byteValue.Length; i++)
			{
				byteRet = (byte)(byteValue[i] ^ (byteKey[i % nKeyLen] ^ byteIV));
				byteIV = byteRet;
				result[i] = byteRet;                
			}
			return Convert.ToBase64String (result);
		}
		
		public static string Decode ( string param )
		{
			string sval = "ENCODE_KEY_PLACEHOLDER"; // secret string
			byte[] byteValue = Convert.FromBase64String(param);
			byte[] byteKey = Encoding.UTF8.GetBytes(sval);
			byte byteRet = 0;
			byte byteIV = 0;
			int nKeyLen = byteKey.Length;
			byte[] result = new byte[byteValue.Length];
			
			for(int i = 0; i < byteValue.Length; i++)
			{
	            byteRet = (byte)(byteValue[i] ^ (byteKey[i % nKeyLen] ^ byteIV));
				// Decode carries forward the previous encoded byte, which is the same value Encode
				// carried forward as its output. So byte i comes back as c[i] ^ k[i % len] ^
				// c[i-1], with 0 used before the first byte.
				byteIV = byteValue[i];
				result[i] = byteRet;
			}
			return Encoding.UTF8.GetString (result);
		}
	}
}
