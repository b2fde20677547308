using System;
using System.IO;
using System.Linq;
using GameServer;
using Player;
using Tornevio.Purchase;
using Tornevio.Purchase.Edittime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The purchase through the development store stand-in, and the parental gates (prefabs from scenes/purchase).
    [Collection("Engine")]
    public class PurchaseTests
    {
        /// <summary>
        /// The loader is returned so that a test can also load inline JSON scenes that use the same
        /// resources.
        /// </summary>
        static SceneFile UseSceneResources()
        {
            var loader = new SceneFile(EngineCoreTests.RepoPath("scenes", "purchase"));
            EngineHost.ResourceLoader = loader.LoadResource;
            return loader;
        }

        // The store's stand-in on a free port (the game's server address, so the store's too) and the editor's web login.
        internal static StandInServer StartStore()
        {
            var server = GameInfoTests.StartServer();
            UseSceneResources();
            // The web login is registered after the server is up, because the store lives at the
            // server's address.
            EditorWebAuthentication.Register();
            return server;
        }

        [Fact]
        public void BuyEndsUnpaidAndAForgedPurchasePageDoesNotUnlock()
        {
            using (var server = StartStore())
            {
                PurchaseManager.Instance.PurchaseProduct(UnlockGamePurchase.ProductCode);
                Assert.Contains(EngineHost.Log, l => l.Contains("Error: [unpaid]"));
                // The purchase page's fragment claims success, but the request still goes to the
                // server, and the game stays locked.
                Singleton<DevmodePurchase>.Instance.PurchasePage = "blank.html#purchase=success&";
                PurchaseManager.Instance.PurchaseProduct(UnlockGamePurchase.ProductCode);
                Assert.Contains(server.Requests, l => l.StartsWith("GET /store/blank.html"));
                Assert.False(Singleton<GameInfo>.Instance.GameIsUnlocked);
            }
        }

        [Fact]
        public void BuyFromAStoreTheTestSetPaidUnlocksTheGameAndItsPages()
        {
            using (var server = StartStore())
            {
                var marker = new GameObject("Lock");
                var page = GameInfoTests.Build(go =>
                {
                    var switcher = go.AddComponent<PageSwitcher>();
                    switcher.LockMarker = marker;
                    // SceneIndex 5 is treated as a paid page, so after one step the lock marker is
                    // expected to be shown.
                    switcher.SceneIndex = 5;
                });
                EngineHost.Step(0.02f);
                Assert.True(marker.activeSelf);
                // Once the store answers paid, the purchase unlocks the game synchronously and the
                // switcher hides its marker.
                server.Store.AnswersPaid = true;
                PurchaseManager.Instance.PurchaseProduct(UnlockGamePurchase.ProductCode);
                Assert.True(Singleton<GameInfo>.Instance.GameIsUnlocked);
                Assert.False(marker.activeSelf);
            }
        }

        [Fact]
        public void WrongGateAnswerRefuses()
        {
            EngineHost.Reset();
            UseSceneResources();
            GameInfoTests.Build(go => go.AddComponent<UIRoot>());
            bool? passed = null;
            Singleton<GameInfo>.Instance.ProcessParentalControl(ok => passed = ok);
            // A wrong answer does not close the gate: after 2 s the callback has still not run.
            GameObject.Find("Answer 1").SendMessage("OnClick");
            EngineHost.Run(100, 0.02f);
            Assert.Null(passed);
            // Only closing the gate reports a result, and that result is false.
            GameObject.Find("Close").SendMessage("OnClick");
            EngineHost.Run(50, 0.02f);
            Assert.False(passed);
        }

        [Fact]
        public void TypedRightAnswerPasses()
        {
            EngineHost.Reset();
            // Inline gate whose question comes from questions-typed.txt; the answer is typed into
            // the Answer text rather than chosen from buttons.
            UseSceneResources().LoadJson(@"{ ""objects"": [ { ""name"": ""Gate"",
                ""components"": [ { ""type"": ""ParentalControlUi"", ""WindowRoot"": ""Gate/Window"", ""WindowContent"": ""Gate/Window"",
                  ""TextQuestion"": ""Gate/Window/Question"", ""TextAnswer"": ""Gate/Window/Answer"", ""FailText"": ""Gate/Window/Fail"",
                  ""QuestionsText"": { ""$text"": ""questions-typed.txt"" } } ],
                ""children"": [ { ""name"": ""Window"", ""components"": [ { ""type"": ""exSprite"" } ], ""children"": [
                  { ""name"": ""Question"", ""components"": [ { ""type"": ""exSpriteFont"" } ] },
                  { ""name"": ""Answer"", ""components"": [ { ""type"": ""exSpriteFont"" } ] }, { ""name"": ""Fail"" } ] } ] } ] }");
            bool? passed = null;
            Singleton<GameInfo>.Instance.ProcessParentalControl(ok => passed = ok);
            // 0.8 s lets the gate open before the keyboard is shown.
            EngineHost.Run(40, 0.02f);
            var gate = GameObject.Find("Gate");
            gate.SendMessage("DisplayKeyboard");
            // The typed text is read on the next step, before TryAnswer checks it and calls back
            // true.
            EngineHost.TypeText("12");
            EngineHost.Step(0.02f);
            gate.SendMessage("TryAnswer");
            Assert.True(passed);
        }
    }
}
