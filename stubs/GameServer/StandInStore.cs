// Stand-in for the development store server (the edit-time purchase's store): products catalog and purchase page under /store/; every purchase is unpaid unless a test's own code sets AnswersPaid.
using System.Collections.Specialized;
using System.Net;
using System.Text;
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
            return path == "store/products_catalog.json" || path == "store/dev_purchase_page.php";
        }

        // The answer's bytes; a purchase page answer is a redirect to the callback with the result after '#'.
        public byte[] Answer(string path, NameValueCollection query, HttpListenerResponse response, out int status)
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
                    default:   // store/dev_purchase_page.php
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
                }
            }
        }
    }
}
