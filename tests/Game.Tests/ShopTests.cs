/*
 * Drives the coin and crystal shops through UI clicks and checks balances in both the player
 * profile and PlayerPrefs. Payments start refused, and ad loads succeed, until the UnityPurchasing
 * and MobileAds test hooks change them partway through a test.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void TheCoinShopShowsTheStorePricesAndTheStoreAnswersUnpaid()
    {
        Do("click Canvas/ViewMainMenu/ButtonCoinShop");
        Assert.Equal("$2.99", Line("Canvas/ViewCoinShop/TextCoins800Price"));
        Assert.Equal("$4.99", Line("Canvas/ViewCoinShop/TextCoins2400Price"));

        // Payments are still refused here, so this click shows the failure box and the balance
        // stays at 100 coins.
        Do("click Canvas/ViewCoinShop/ButtonCoins800");
        Assert.Equal("Purchase failed", Line("Canvas/MessageBox/PanelContent/TextTitle"));
        Assert.Equal(100, GamePlayerProfile.CoinsCount);
        Do("click Canvas/MessageBox/PanelContent/ButtonOK");

        UnityPurchasing.SetPaymentsAcceptedForTest(true);
        Do("click Canvas/ViewCoinShop/ButtonCoins2400");
        // 100 + 2400 = 2500, and PlayerPrefs already holds the new value right after the purchase.
        Assert.Equal(2500, GamePlayerProfile.CoinsCount);
        Assert.Equal(2500, PlayerPrefs.GetInt("CoinsCount"));
        Do("click Canvas/ViewCoinShop/ButtonCoins800");
        // 2500 + 800 = 3300 once payments are accepted.
        Assert.Equal(3300, GamePlayerProfile.CoinsCount);
        // No-ads is bought through StoreManager directly rather than by a click, and is saved as
        // NoAds = 1.
        StoreManager.Instance.PurchaseProduct(StoreManager.NoAds);
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
    }

    [Fact]
    public void PricesArePendingUntilTheStoreHasInitialized()
    {
        StoreManager store = new GameObject("StoreManager").AddComponent<StoreManager>();
        // A store that has not finished initializing returns the Pending marker instead of a
        // price.
        Assert.Equal(GamePlayerProfile.Pending, store.GetProductPriceString(StoreManager.Coins_800_ID));
        Do("click Canvas/ViewMainMenu/ButtonCoinShop");
        Assert.Equal("$2.99", store.GetProductPriceString(StoreManager.Coins_800_ID));
    }

    [Fact]
    public void TheCrystalShopSellsFiftyForCoinsAndFifteenForAVideo()
    {
        Do("click Canvas/ViewMainMenu/ButtonCrystalShop");
        // The wait lets the purchase finish: coins drop to 0 and crystals rise from 15 to 65.
        Do("click Canvas/ViewCrystalShop/PanelContent/PanelRight/PanelItem2/PanelCrystal50/ButtonCoin", "wait 1");
        Assert.Equal(0, GamePlayerProfile.CoinsCount);
        Assert.Equal(65, GamePlayerProfile.CrystalCount);
        Assert.Equal("You got 50 crystals!", Line("Canvas/MessageBox/PanelContent/TextMessage"));
        Assert.False(Active("Canvas/ViewCrystalShop"));

        Do("click Canvas/MessageBox/PanelContent/ButtonOK", "click Canvas/ViewMainMenu/ButtonCrystalShop");
        // After it is bought, the coin-priced pack stays hidden when the shop is reopened.
        Assert.False(Active("Canvas/ViewCrystalShop/PanelContent/PanelRight/PanelItem2/PanelCrystal50"));
        // A video is already loaded, so the next click still pays 15 crystals (65 + 15 = 80); only
        // the reload after it fails.
        MobileAds.SetLoadsFailForTest(true);
        Do("click Canvas/ViewCrystalShop/PanelContent/PanelLeft/PanelItem1/PanelCrystalFree/ButtonFree", "wait 1");
        Assert.Equal(80, GamePlayerProfile.CrystalCount);
        Assert.Equal(80, PlayerPrefs.GetInt("CrystalCount"));
        Assert.False(Active("Canvas/ViewCrystalShop"));

        // With no video loaded, the free button shows a not-ready message and grants nothing.
        Do("click Canvas/ViewMainMenu/ButtonCrystalShop", "click Canvas/ViewCrystalShop/PanelContent/PanelLeft/PanelItem1/PanelCrystalFree/ButtonFree");
        Assert.Equal("Video not ready", Line("Canvas/MessageBox/PanelContent/TextTitle"));
        Assert.Equal(80, GamePlayerProfile.CrystalCount);
    }
}
