// Stand-in for the development store server (the edit-time purchase's store): products catalog, purchase page and receipt check (always refused) under /store/; every purchase is unpaid unless a test's own code sets AnswersPaid.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace GameServer
{
    public class StandInStore
    {
        public const string UnlockProduct = "com.tornevio.fullgame";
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
            lock (this)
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
                            result = "purchase=success";
                        status = 302;
                        response.RedirectLocation = query["callback"] + "#" + result;
                        return Encoding.UTF8.GetBytes(result);
                    default:
                        return Encoding.UTF8.GetBytes(CheckReceipt());
                }
            }
        }

        // The receipt check: the game encrypts it with its server's pre-shared key, which is not here (the first
        // commit holds only a placeholder), so it is always refused.
        string CheckReceipt()
        {
            return JsonConvert.SerializeObject(new { r = 0, s = 21004 });
        }
    }
}
