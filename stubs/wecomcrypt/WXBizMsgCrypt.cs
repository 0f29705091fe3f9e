// Replacement for the WeCom callback crypto library (Tencent.WXBizMsgCrypt), built into the site: the URL check only.
// Signature: SHA1 of the sorted token, timestamp, nonce and echostr. echostr: AES-256-CBC with the key Base64(EncodingAESKey + "="),
// IV the key's first 16 bytes, PKCS#7 padding to 32 bytes; plain text = 16 random bytes, 4-byte length (big-endian), message, corp id.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Tencent
{
    public class WXBizMsgCrypt
    {
        private const int ValidateSignatureError = -40001;
        private const int IllegalAesKey = -40004;
        private const int ValidateCorpidError = -40005;
        private const int DecryptAESError = -40007;

        private readonly string token;
        private readonly string encodingAESKey;
        private readonly string corpId;

        public WXBizMsgCrypt(string sToken, string sEncodingAESKey, string sCorpID)
        {
            token = sToken;
            encodingAESKey = sEncodingAESKey;
            corpId = sCorpID;
        }

        public int VerifyURL(string sMsgSignature, string sTimeStamp, string sNonce, string sEchoStr, ref string sReplyEchoStr)
        {
            if (encodingAESKey == null || encodingAESKey.Length != 43)
            {
                return IllegalAesKey;
            }
            string[] parts = { token ?? "", sTimeStamp ?? "", sNonce ?? "", sEchoStr ?? "" };
            Array.Sort(parts, StringComparer.Ordinal);
            string sign;
            using (SHA1 sha = SHA1.Create())
            {
                sign = BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(string.Concat(parts)))).Replace("-", "").ToLowerInvariant();
            }
            if (sign != (sMsgSignature ?? "").ToLowerInvariant())
            {
                return ValidateSignatureError;
            }
            byte[] plain;
            try
            {
                byte[] key = Convert.FromBase64String(encodingAESKey + "=");
                using (Aes aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.Key = key;
                    byte[] iv = new byte[16];
                    Array.Copy(key, iv, 16);
                    aes.IV = iv;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.None;
                    byte[] data = Convert.FromBase64String(sEchoStr);
                    plain = aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                }
                int pad = plain[plain.Length - 1];
                if (pad < 1 || pad > 32)
                {
                    return DecryptAESError;
                }
                int length = plain[16] << 24 | plain[17] << 16 | plain[18] << 8 | plain[19];
                string receiver = Encoding.UTF8.GetString(plain, 20 + length, plain.Length - pad - 20 - length);
                if (receiver != corpId)
                {
                    return ValidateCorpidError;
                }
                sReplyEchoStr = Encoding.UTF8.GetString(plain, 20, length);
                return 0;
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return DecryptAESError;
            }
        }
    }
}
