/*
 * Tests the book shelf that lists other products, run through the Game, Run and Engine helpers.
 * Start points the shelf's loader at a URL, by default one where nothing listens, and the product
 * list comes from a cache under the data path or from four built-in entries. Tests check the list,
 * the cache that a download fills, the opening animation and layout of the shelf, and the parent
 * gate that guards each store link.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class ShelfTests
    {
        static readonly string Files = Path.Combine(Game.RepoRoot(), "stubs", "ProductsServer", "files");
        static readonly string[] BuiltIn = { "Counting", "Shapes", "Music", "Stories" };

        /// <summary>
        /// Binding port 0 makes the OS pick a free loopback port; the listener is stopped at once,
        /// so the returned URL normally has nothing listening behind it.
        /// </summary>
        static string FreeUrl()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>Starts with the loader pointed at url, by default an address where nothing answers.</summary>
        static Game Start(string url = null, string dataPath = null, SystemLanguage language = SystemLanguage.English)
        {
            Game game = Run.Start(language: language, dataPath: dataPath);
            // Set right after Run.Start, so the loader reads this URL rather than its own value.
            Object.FindObjectOfType<BookShelfAssetsLoader>().allProductsUrl = url ?? FreeUrl();
            return game;
        }

        static BookShelfContent Content() { return Object.FindObjectOfType<BookShelfContent>(); }

        static string[] Names() { return Content().products.Select(p => p.name).ToArray(); }

        /// <summary>
        /// The shelf is reached through the menu, so both clicks are needed in this order.
        /// </summary>
        static Game OpenShelf(Game game)
        {
            game.Click("MenuButton");
            game.Click("MoreFromButton");
            return game;
        }

        /// <summary>The swipe that the open gate's text asks for.</summary>
        static string Told()
        {
            string text = Run.Find("GateInstructions").GetComponent<Text>().text;
            // Compares the gate's text with the localized string for each direction and returns
            // the match in lower case, e.g. "swipe left" text gives "left"; First throws if none
            // matches.
            return new[] { "Left", "Right", "Up", "Down" }.First(d => text == TextLocalization.GetString("BookshelfGateSwipe" + d)).ToLower();
        }

        [Fact]
        public void ProductListComesFromTheCachedXmlsWhenPresentElseFromTheBuiltInOnes()
        {
            // With no cache in the default data path, the four built-in products are listed.
            Game game = Start();
            game.Wait(0.2f);
            Assert.Equal(BuiltIn, Names());

            // A fresh data path holding a cached items.xml, products.xml and one cover makes
            // Animals appear third in the list.
            string data = Run.NewDataPath();
            Directory.CreateDirectory(data + "/bscache/XMLs");
            Directory.CreateDirectory(data + "/bscache/Animals");
            File.Copy(Files + "/org.example.caterpillar/Android.GooglePlay/items.xml", data + "/bscache/XMLs/items.xml");
            File.Copy(Files + "/products.xml", data + "/bscache/XMLs/products.xml");
            File.Copy(Files + "/Animals/book_en@2x.jpg", data + "/bscache/Animals/book_en@2x.jpg");
            game = Start(dataPath: data);
            game.Wait(0.2f);
            Assert.Equal(new[] { "Counting", "Shapes", "Animals", "Music", "Stories" }, Names());
        }

        [Fact]
        public void DownloadFillsTheCacheAndUpdatesTheShelfThenKeepsItWhenTheServerIsDown()
        {
            string url = FreeUrl();
            ProductsServer server = new ProductsServer(url, Files);
            try
            {
                Game game = Start(url);
                string cache = Application.persistentDataPath + "/bscache/";
                // Nothing is written to the cache in the first 4.9 seconds; by 5.4 seconds the
                // XMLs and the Animals cover are there and the list holds five products.
                game.Wait(4.9f);
                Assert.False(Directory.Exists(cache));
                game.Wait(0.5f);
                Assert.Equal(File.ReadAllText(cache + "XMLs/items_PARALEL.xml"), File.ReadAllText(cache + "XMLs/items.xml"));
                Assert.True(File.Exists(cache + "XMLs/products.xml"));
                Assert.True(File.Exists(cache + "Animals/book_en@2x.jpg"));
                Assert.Equal(new[] { "Counting", "Shapes", "Animals", "Music", "Stories" }, Names());

                // The server has no German covers: each falls back to the English one.
                game = Start(url, language: SystemLanguage.German);
                game.Wait(5.5f);
                cache = Application.persistentDataPath + "/bscache/";
                Assert.True(File.Exists(cache + "Animals/book_en@2x.jpg"));

                // With the server gone and the engine unpaused, the next request fails and is
                // logged, while the shelf keeps Animals and the cached items.xml stays.
                server.Stop();
                Engine.Pause(false);
                game.Frames(2);
                Assert.True(Run.Logged("Invalid url: " + url + "/org.example.caterpillar/Android.GooglePlay/items.xml"));
                Assert.Contains("Animals", Names());
                Assert.True(File.Exists(cache + "XMLs/items.xml"));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ShelfSlidesInWithOneItemAProductFadesItsEdgesAndReopensWhereItWasLeft()
        {
            Game game = Start();
            game.Wait(6);
            // Marking the second product as installed is what gives it a tick instead of a strap
            // below.
            Content().products[1].isInstalledOnDevice = true;
            OpenShelf(game).Frames(2);
            RectTransform panel = (RectTransform)Run.Find("BookShelfPanel").transform;
            // Two frames after opening, the panel is still more than 100 units below its resting
            // place; after 0.6 more seconds it has reached y = 0.
            Assert.True(panel.anchoredPosition.y < -100);
            game.Wait(0.6f);
            Assert.Equal(0, panel.anchoredPosition.y);

            BookShelfItem[] items = Object.FindObjectsOfType<BookShelfItem>().OrderBy(i => i.productIndex).ToArray();
            // Item widths alternate between 160 and 328 in product order.
            Assert.Equal(new float[] { 160, 328, 160, 328 }, items.Select(i => i.GetComponent<LayoutElement>().minWidth));
            Assert.True(items[0].strap != null && items[0].tick == null);
            Assert.True(items[1].tick != null && items[1].strap == null);
            Assert.True(items[2].tick == null && items[2].strap == null);

            Image left = Run.Find("LeftEdgeShadow").GetComponent<Image>(), right = Run.Find("RightEdgeShadow").GetComponent<Image>();
            // At the start only the right edge shadow shows; dragging the content leftwards flips
            // this, and the drag alone opens no gate.
            Assert.True(left.color.a == 0 && right.color.a >= 1);
            game.Drag("900,128", "100,128");
            Assert.True(left.color.a >= 1 && right.color.a == 0);
            Assert.Null(Run.Find("BookShelfParentGate(Clone)"));

            game.Key("escape");
            Assert.Null(Run.Find("BookShelf(Clone)"));
            Assert.NotNull(Run.Find("MainMenu"));
            game.Click("MoreFromButton");
            game.Frames(2);
            // After Escape closes the shelf, reopening it restores the scroll position that the
            // drag left, here 1 (the far end).
            Assert.Equal(1f, Run.Find("BookShelfScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
        }

        [Fact]
        public void ItemTapShowsTheGateWhosePassingOpensTheStoreOrOfflineTellsThereIsNoConnection()
        {
            Game game = Start();
            game.Wait(6);
            OpenShelf(game).Wait(1);
            // The tap only opens the gate; no URL is opened until the swipe it asks for is made.
            game.Tap("BookShelfItem(Clone)#2");
            Assert.NotNull(Run.Find("BookShelfParentGate(Clone)"));
            Assert.Null(Run.Find("IconFrame"));
            Assert.Empty(Engine.OpenedUrls);
            game.Swipe(Told());
            Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=org.example.shapes" }, Engine.OpenedUrls);
            Assert.Null(Run.Find("BookShelfParentGate(Clone)"));

            // A texture set on the first product's iconImage is the one shown in the gate's Icon.
            Texture2D icon = Kit.Tex("CountingIcon");
            Content().products[0].iconImage = icon;
            game.Network(false);
            game.Tap("BookShelfItem(Clone)#1");
            Assert.Same(icon, Run.Find("Icon").GetComponent<RawImage>().material.mainTexture);
            // Offline, passing the gate opens no further URL and shows the no-internet notice
            // instead.
            game.Swipe(Told());
            Assert.Single(Engine.OpenedUrls);
            Assert.NotNull(Run.Find("NoInternet(Clone)"));
        }

        [Fact]
        public void ListKeepsLiveProductsWithAUrlAndACoverWithStrapsSizedForTheScreen()
        {
            // Each case pairs a screen height with the strap suffix expected for it: 768 gives
            // "@2x", 1200 gives "@4x", 300 gives none.
            foreach ((int height, string suffix) in new[] { (768, "@2x"), (1200, "@4x"), (300, "") })
            {
                // Reset in finally so a failing start cannot leave the next case or test on a
                // changed height.
                Screen.height = height;
                try { Start().Wait(0.2f); }
                finally { Screen.height = 768; }
                // Letters is not live, Numbers has no URL, Puzzles no cover.
                Assert.Equal(BuiltIn, Names());
                // Only the first product has a strap, and each product has a cover.
                Assert.Equal(new[] { "new_en" + suffix, "", "", "" }, Content().products.Select(p => p.strapImageName));
                Assert.All(Content().products, p => Assert.NotNull(p.coverImage));
            }
        }
    }
}
