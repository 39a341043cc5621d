/*
 * Tests for the in-app purchase shop. The unpaid buy runs in its own GameRun, where the store
 * answers with a failure. The paid buys run in the shared booted game, where FakeStore.Paid is set
 * only around the tap. Other tests dispatch IAPPurchaseEvent directly, and the last one checks
 * that the product table, the store, the product ids and prices.json agree.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MidaVel.GameTemplate.Logic;
using MidaVel.IAP;
using MidaVel.Plugin.Backend;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 5 of shared/JOBS.md, the shop: the unpaid buy through the host, the paid one (set here) in this process.</summary>
    [Collection("running game")]
    public class ShopTests
    {
        /// <summary>
        /// Read again on every access, so each value comes from the live player.
        /// </summary>
        static Player Player => BackendAdapter.Instance.GetPlayer();

        [Fact]
        public void TheShopShowsTheStoresPricesAndAnUnpaidBuyShowsTheFailure()
        {
            using var run = new GameRun();
            string screen = run.Play("wait 5", "tap CloseButton", "tap PlayButton", "wait 3", "tap Coins", "wait 1", "screen",
                "tap DiamondsTier1", "wait 1", "screen", "tap CloseButton", "tap CloseButton", "screen");
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            // Seven product buttons show the store's price string.
            Assert.Equal(7, Regex.Matches(screens[0], "\\[button\\].*\"10,00 kr\\.\"").Count);
            Assert.Contains("DiamondsTier1 [button]  \"500\"", screens[0]);
            Assert.Contains("\"Der opstod en fejl ved køb. Prøv venligst igen\"", screens[1]);
            Assert.DoesNotContain("Popup", screens[2]);
            // After the failed buy both popups are closed, the balance is still the starting 200,
            // and the first-purchase flag stays false.
            Assert.Contains("Coins [button]  \"200\"", screens[2]);
            Assert.False((bool)run.StoredPlayer()["boughtIapFirstTime"]);
        }

        [Fact]
        public void APaidBuyAddsTheCoinsShowsTheSuccessAndHidesTheOneTimeOffer()
        {
            // Both the flag and its dotted unique key are cleared, so the one-time offer is shown
            // again in the shared game.
            foreach (string bought in new[] { "boughtIapFirstTime", "iapPurchasses.firstTimeOfferBought" })
                Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = bought, value = false });
            int coins = Player.inventory.GetCount("coins");
            Assert.True(Engine.Tap("ShopButton"));
            Engine.Run(0.5f);
            // Only the tap happens with the store paying. The flag is reset in finally so later
            // buys in the shared game fail again.
            FakeStore.Paid = true;
            try
            {
                Assert.True(Engine.Tap("FirstTimeOffer"));
                Engine.Run(0.5f);
            }
            finally
            {
                FakeStore.Paid = false;
            }
            // The dump is taken before the popups close, so it shows the success popup and the
            // shop behind it.
            string screen = Engine.Screen();
            Engine.Tap("IAPPurchaseSuccessPopup/CloseButton");
            Engine.Tap("IAPPurchasePopup/CloseButton");

            Assert.Equal(coins + 2500, Player.inventory.GetCount("coins"));
            Assert.True(Player.iapPurchasses.firstTimeOfferBought);
            Assert.Contains("Header  \"KØB \\n GENNEMFØRT\"", screen);
            Assert.Contains("Message  \"Du har modtaget 2.500 mønter\"", screen);
            // After the offer is bought it disappears from the shop, while the other products
            // stay.
            Assert.DoesNotContain("FirstTimeOffer [button]", screen);
            Assert.Contains("DiamondsTier1 [button]", screen);
        }

        [Fact]
        public void RestorePurchasesIsAnswered()
        {
            bool restored = false;
            NotificationCallback answer = p => restored = true;
            // Unregistered before the assert, so a failing check cannot leave the callback in the
            // shared game.
            Notifications.Instance.Register("PurchasesRestored", answer);
            PopupUtility.OpenPopup("SettingsPopup");
            Engine.Run(0.1f);
            Assert.True(Engine.Tap("SettingsPopup/Buttons/RestoreRow/RestoreButton"));
            Engine.Run(0.1f);
            Notifications.Instance.Unregister("PurchasesRestored", answer);
            PopupUtility.ClosePopup("SettingsPopup");
            Assert.True(restored);
        }

        [Fact]
        public void APurchaseAddsItsPacksCoinsAndNoAdsTurnsTheAdsOff()
        {
            foreach (string bought in new[] { "hasBoughtAdFree", "iapPurchasses.noAdsBought" })
                Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = bought, value = false });
            int coins = Player.inventory.GetCount("coins");
            // A coins pack pays its 2500 coins and marks the first purchase, without touching the
            // ad-free flag.
            Notifications.Instance.DispatchGameEvent(new IAPPurchaseEvent { inventoryId = "iap_coins_tier3.inventory" });
            Assert.Equal(coins + 2500, Player.inventory.GetCount("coins"));
            Assert.True(Player.boughtIapFirstTime);
            Assert.False(Player.hasBoughtAdFree);

            // The no-ads product pays no coins but sets its unique key, and that in turn turns on
            // hasBoughtAdFree.
            Notifications.Instance.DispatchGameEvent(new IAPPurchaseEvent { inventoryId = "iap_no_ads.inventory", uniqueIAPBought = "iapPurchasses.noAdsBought" });
            Assert.Equal(coins + 2500, Player.inventory.GetCount("coins"));
            Assert.True(Player.iapPurchasses.noAdsBought);
            Assert.True(Player.hasBoughtAdFree);
        }

        [Fact]
        public void EveryProductIsSoldByTheStoreAndPaysItsPricesEntry()
        {
            var prices = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "prices.json")));
            var table = new IAPProductData().GetProductData();
            var types = Enum.GetValues(typeof(PVIAPProducts.ProductType)).Cast<PVIAPProducts.ProductType>().Where(t => t != PVIAPProducts.ProductType.NONE).ToArray();
            // Every ProductType except NONE has an entry in the table, and the table has no
            // others.
            Assert.Equal(types.OrderBy(t => t), table.Keys.OrderBy(t => t));
            foreach (var type in types)
            {
                string id = PVIAPProducts.IdFromType(type);
                Assert.Equal(type, PVIAPProducts.TypeFromId(id));
                Assert.NotNull(UnityIAPPurchaser.Instance.GetProduct(id));
                IAPProduct product = table[type];
                // The prices.json entry is keyed by the inventory id without ".inventory". A
                // missing coins amount counts as 0.
                var entry = prices[product.InventoryId.Replace(".inventory", "")];
                Assert.Equal((int?)entry["inventory"]["coins"] ?? 0, product.reward.inventory.GetCount("coins"));
                // Only the first-time offer and the ad removal carry a unique player key, so they
                // can be bought once.
                Assert.Equal(type == PVIAPProducts.ProductType.FirstTimeOffer || type == PVIAPProducts.ProductType.RemoveAds, product.UniquePlayerKey != null);
            }
        }
    }
}
