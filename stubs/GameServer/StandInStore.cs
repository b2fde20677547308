// Stand-in for the development store server (the edit-time purchase's store): products catalog, purchase page and receipt check under /store/; every purchase is unpaid unless a test's own code sets AnswersPaid.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace GameServer
{
    public class StandInStore
    {
        public const string UnlockProduct = "com.tornevio.fullgame";
        // The transport key and IV the game's DevmodePurchase encrypts the receipt check with (hex; not a credential).
        const string TransportKey = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";
        const string TransportIv = "0f0e0d0c0b0a09080706050403020100";

        readonly HashSet<string> m_bought = new HashSet<string>();

        // Only a test sets this (no option or setting does): the purchase page then answers paid.
        public bool AnswersPaid { get; set; }

        public bool Serves(string path)
        {
            return path == "store/products_catalog.json" || path == "store/dev_purchase_page.php" || path == "store/verifyReceipt";
        }

        // The answer's bytes; a purchase page answer is a redirect to the callback with the result after '#'.
        public byte[] Answer(string path, NameValueCollection query, string body, HttpListenerResponse response, out int status)
        {
            status = 200;
            lock (m_bought)
            {
                switch (path)
                {
                    case "store/products_catalog.json":
                        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[]
                        {
                            new { ProductCode = UnlockProduct, Quantity = 1, Description = "The full game", Price = 149, CurrencyText = "RUB" },
                        }));
                    case "store/dev_purchase_page.php":
                        var product = query["product"];
                        string result;
                        if (product != UnlockProduct)
                            result = "error=unknown-product";
                        else if (!AnswersPaid)
                            result = "error=unpaid";
                        else
                        {
                            m_bought.Add(product);
                            result = "purchase=success";
                        }
                        status = 302;
                        response.RedirectLocation = query["callback"] + "#" + result;
                        return Encoding.UTF8.GetBytes(result);
                    default:
                        return Encoding.UTF8.GetBytes(CheckReceipt(HttpUtility.ParseQueryString(body)));
                }
            }
        }

        // The receipt check: s = 0 only for a product bought here; the answer is encrypted with the client's session key.
        string CheckReceipt(NameValueCollection form)
        {
            var key = Convert.FromHexString(TransportKey);
            var sessionKey = Crypt(key, Convert.FromBase64String(form["k"] ?? ""), false);
            var receipt = Crypt(key, Convert.FromBase64String(form["r"] ?? ""), false);
            var valid = receipt.Length > 0 && form["p"] != null && m_bought.Contains(form["p"]);
            var answer = JsonConvert.SerializeObject(new { r = 0, s = valid ? 0 : 21004, d = "", t = "", p = form["p"] ?? "" });
            return Convert.ToBase64String(Crypt(sessionKey, Encoding.UTF8.GetBytes(answer), true));
        }

        static byte[] Crypt(byte[] key, byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var iv = Convert.FromHexString(TransportIv);
                return encrypt ? aes.EncryptCbc(data, iv, PaddingMode.Zeros) : aes.DecryptCbc(data, iv, PaddingMode.Zeros);
            }
        }
    }
}
