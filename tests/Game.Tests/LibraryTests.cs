/*
 * Checks library code the game uses: the AES and XOR helpers, query-string parsing, HTTP GET and
 * POST requests to a local HttpListener, the Async runner's results and cancellation, a rectangle
 * layout and a generated radial texture. The request test steps the engine and sleeps so that the
 * coroutine waiting on the response can advance while the listener's task answers.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tornevio.Cryptography;
using Tornevio.Network;
using Tornevio.Threading;
using Tornevio.Web;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LibraryTests
    {
        [Fact]
        public void AesRoundTripKeepsZeroPadding()
        {
            using (var aes = new AESHelper("000102030405060708090a0b0c0d0e0f", "0fcbe43a4a730a4ac6326f793beae681"))
            {
                var b64 = aes.EncryptStringToBase64String("hello, world");
                // The 12-byte text is encrypted to a single 16-byte block.
                Assert.Equal(16, System.Convert.FromBase64String(b64).Length);
                // Decryption keeps the four zero bytes that padded 12 bytes up to 16.
                Assert.Equal("hello, world\0\0\0\0", aes.DecryptStringFromBase64String(b64));
            }
        }

        [Fact]
        public void XorTwiceGivesInputBack()
        {
            // The 16-byte key is shorter than the 20-byte data.
            var key = new ArrayEncryption.CryptoKey(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            var data = System.Text.Encoding.UTF8.GetBytes("twenty bytes long!!!");
            var copy = (byte[])data.Clone();
            data.EncryptInplace(key);
            Assert.NotEqual(copy, data);
            // Applying the same key in place a second time restores the original bytes.
            data.DecryptInplace(key);
            Assert.Equal(copy, data);
        }

        [Fact]
        public void QueryStringParsedSkippingBadAndRepeatedEntries()
        {
            // "broken" has no '=' and is dropped. For the repeated "a", the first value, "1", is
            // kept.
            var pars = WebUtils.ParseGetParameters("a=1&b=two&broken&a=3");
            Assert.Equal(2, pars.Count);
            Assert.Equal("1", pars["a"]);
            Assert.Equal("two", pars["b"]);
        }

        // A listener on 127.0.0.1 (a free port) that answers each request with its method, query and body.
        static HttpListener Listen(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end in '/'.
            listener.Prefixes.Add(url);
            listener.Start();
            // The serving loop runs on a background task. Once the listener is disposed at the end
            // of the using block, GetContext throws, and the empty catch ends the loop.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.GetContext();
                        var body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        // The reply is the method, the query including its leading '?', and the
                        // body, separated by single spaces.
                        var reply = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + c.Request.Url.Query + " " + body);
                        c.Response.OutputStream.Write(reply, 0, reply.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            return listener;
        }

        [Fact]
        public void GetWaitedInCoroutineAndPostAnswered()
        {
            EngineHost.Reset();
            string url;
            using (var listener = Listen(out url))
            {
                var host = Singleton<Async>.Instance;
                var get = new RequestBase(url);
                get.AddParameter("name", "a b");
                var state = new RequestAsyncState();
                string text = null;
                host.StartCoroutine(Fetch(get.GetResponse(state), host, t => text = t));
                // Up to 4000 steps with 5 ms sleeps run until Fetch's callback sets text.
                for (int i = 0; i < 4000 && text == null; i++) { EngineHost.Step(0.02f); Thread.Sleep(5); }
                // The space in "a b" is encoded as '+', and the empty GET body leaves a trailing
                // space.
                Assert.Equal("GET ?name=a+b ", text);
                // ReadBytes equals the text length because the reply is all ASCII.
                Assert.Equal(text.Length, state.ReadBytes);

                var post = new RequestBase(url);
                post.AddParameter("q", "1");
                // The Post parameter goes in the body with '&' encoded as %26, while q stays in
                // the query.
                post.AddParameter("x", "y&z", RequestParameterMethod.Post);
                // Called without a state, GetResponse gives the response directly, with no
                // coroutine.
                Assert.Equal("POST ?q=1 x=y%26z", post.GetResponse().GetTextUTF8());
            }
        }

        static IEnumerator Fetch(IAsyncOpBase<Response> op, MonoBehaviour host, Action<string> done)
        {
            // Yielding op.Wait(host) suspends the coroutine until the request completes, and only
            // then is Result read.
            yield return op.Wait(host);
            done(op.Result.GetTextUTF8());
        }

        static IEnumerator Sum(Async async)
        {
            var part = async.RunFunc(() => 40);
            yield return Async.Wait(part);
            // The last value the sequence yields, 40 + 2 = 42, becomes its result.
            yield return part.Result + 2;
        }

        static IEnumerator Cancelled()
        {
            yield return 1;
            // Yielding Async.Cancel("stop") cancels the sequence with that message.
            yield return Async.Cancel("stop");
            yield return 2;
        }

        [Fact]
        public void AsyncSequenceGivesItsResultOrIsCancelled()
        {
            EngineHost.Reset();
            var async = Singleton<Async>.Instance;
            var sum = async.Run<int>(() => Sum(async));
            sum.Wait();
            Assert.Equal(42, sum.Result);
            var cancelled = async.Run<int>(Cancelled);
            cancelled.Wait();
            // Reading Result on the cancelled operation throws an Exception wrapping an
            // OperationCancelledException with the message "stop".
            var error = Assert.Throws<Exception>(() => cancelled.Result);
            Assert.Equal("stop", Assert.IsType<OperationCancelledException>(error.InnerException).Message);
        }

        [Fact]
        public void FiveCellsLaidOutInTwoCentredRows()
        {
            // Five 3×2 cells make a row of three and a row of two. The lefts step by 3.5 (width 3
            // plus 0.5). The first row spans 0 to 10, and the second row's two cells span 6.5, so
            // they start at (10 − 6.5) / 2 = 1.75. The rows step by 3 (height 2 plus 1), giving
            // tops of 9 and 6.
            var rects = RectsLayout.MakeDefaultLayout(new WorldRect(0, 10, 10, 10), 5, new Vector2(3, 2), 0.5f, 1);
            Assert.Equal(new[] { 0f, 3.5f, 7f, 1.75f, 5.25f }, Array.ConvertAll(rects, r => r.Left));
            Assert.Equal(new[] { 9f, 9f, 9f, 6f, 6f }, Array.ConvertAll(rects, r => r.Top));
        }

        [Fact]
        public void RadialTextureIsTransparentAtItsEdge()
        {
            // The texture is 16 pixels square. Its corners (0, 0) and (15, 15) must be fully
            // transparent, and its centre pixel (8, 8) plain white.
            var tex = Tools.TextureGenerator.CreateRadialTextureWithBorder(16, Color.white, 0.3f, Color.black, false, true);
            Assert.Equal(0f, tex.GetPixel(0, 0).a);
            Assert.Equal(0f, tex.GetPixel(15, 15).a);
            Assert.Equal(Color.white, tex.GetPixel(8, 8));
        }
    }
}
