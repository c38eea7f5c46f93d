/*
 * Tests of the shop and the no-ads state: the listed products, purchases that fail or go through,
 * how buying no-ads changes the buttons, the game over offer, and the bonus block.
 * UnityPurchasing.approvePurchases, set to false before each test, decides whether a purchase
 * succeeds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    static string Sprite(string button) => GameScene.Buttons[button].image.sprite.name;

    [Fact]
    public void TheShopShowsTheProductsAndAPurchaseAnswersUnpaid()
    {
        Run("press Shop", "wait 0.5", "screen");
        foreach (string id in new[] { "one_more_life", "subscription_1w_no_ads", "subscription_1m_no_ads", "complete_game_no_ads" })
            Assert.Contains("Title: " + id, Printed.ToString());

        foreach (string button in new[] { "BuyLife", "BuyForever", "BuyWeek", "BuyMonth" })
            Run("press " + button);
        // With purchases not approved, each of the four buttons fails, NoAdd stays 0,
        // AddTetrProbability stays 30 and the three no-ads buttons stay on.
        Assert.Equal(4, Printed.ToString().Split("OnPurchaseFailed: FAIL").Length - 1);
        Assert.Equal(0, Globals.NoAdd);
        Assert.Equal(30, Globals.AddTetrProbability);
        Assert.All(new[] { "BuyWeek", "BuyMonth", "BuyForever" }, b => Assert.Equal("ButtonOn", Sprite(b)));
    }

    [Fact]
    public void RemovingAdsForGoodIsSavedGreysTheShopAndStaysOnTheNextStart()
    {
        UnityPurchasing.approvePurchases = true;
        Run("press Shop", "wait 0.5", "press BuyForever");
        Assert.Equal(1, Globals.NoAdd);
        Assert.Contains("NoAdd=1", Prefs);
        Assert.All(new[] { "BuyWeek", "BuyMonth", "BuyForever" }, b => Assert.Equal("ButtonOff", Sprite(b)));
        Assert.Equal("ShopEnterLongOff", Sprite("Shop"));
        // After the permanent purchase, a week subscription is not bought again.
        Run("press BuyWeek");
        Assert.DoesNotContain("subscription_1w_no_ads Buyed!", Printed.ToString());

        // The flag and the greyed shop survive going back to the menu through the pause reload.
        Run("press ShopBack", "wait 0.5", "press Play", "press Pause", "wait 0.5", "press PauseMenu", "wait 1");
        Assert.Equal(1, Globals.NoAdd);
        Assert.Equal("ShopEnterLongOff", Sprite("Shop"));

        // This seed's second trio rolls 0 for the bonus block, which must not pass without ads.
        Play(149);
        WaitUntil(() => Globals.currentScore == 30);
        Wait(0.5f);
        // A bonus block shows as a child of a mino, so no mino may have one.
        Assert.DoesNotContain(Pieces(), p => p.transform.Cast<Transform>().Any(m => m.childCount > 0));
    }

    [Theory]
    [InlineData("BuyWeek")]
    [InlineData("BuyMonth")]
    public void ASubscriptionRemovesAds(string button)
    {
        UnityPurchasing.approvePurchases = true;
        Run("press Shop", "wait 0.5", "press " + button);
        Assert.Equal(1, Globals.NoAdd);
        // A subscription sets NoAdd and drops AddTetrProbability to 0 but leaves the permanent
        // offer open.
        Assert.Equal(0, Globals.AddTetrProbability);
        Assert.Equal("ButtonOff", Sprite("BuyWeek"));
        Assert.Equal("ButtonOff", Sprite("BuyMonth"));
        Assert.Equal("ButtonOn", Sprite("BuyForever"));
    }

    [Fact]
    public void WithoutAdsTheGameOverOffersTheShopWhereABoughtLifeRevivesWithTheMusic()
    {
        UnityPurchasing.approvePurchases = true;
        Run("press Shop", "wait 0.5", "press BuyForever", "press ShopBack", "wait 0.5");
        Play(2);
        WaitUntil(() => Globals.FloorY == 2, 40);
        Rows(2, 20, 0);
        WaitUntil(() => Link.CanvasUI_.GameOver.activeSelf);
        // Without ads, the game over offers the shop instead of the video, and a bought life then
        // revives the game just as the video does.
        Assert.False(Link.CanvasUI_.RewardedVideoButton.activeSelf);
        Assert.Equal("ButtonOn", Sprite("GameOverShop"));
        Run("press GameOverShop", "wait 0.5");
        Printed.GetStringBuilder().Clear();

        Run("press BuyLife", "wait 0.5");
        Assert.Contains("one_more_life Buyed!", Printed.ToString());
        Assert.Contains("music: GameMusic", Printed.ToString());
        Assert.DoesNotContain("error", Printed.ToString());
        WaitUntil(() => Globals.FloorY == 0, 2);
        Assert.False(Globals.OnMenu);
        Assert.True(Link.CanvasUI_.PauseButton.interactable);
    }

    [Fact]
    public void ClearingARowThatHoldsABonusBlockShowsTheInterstitial()
    {
        Tetronimo piece = Play(7);
        Rows(0, 0, 5);
        // A bonus object is placed under the mino at column 0 of row 0; the interstitial follows
        // the clear only after a second.
        Object.Instantiate(Link.Game_.AddAnim, Vector3.zero, Quaternion.identity).transform.parent = Game.grid[0, 0];
        WaitUntil(() => !piece.enabled);
        Assert.DoesNotContain("ad shown", Printed.ToString());
        Wait(1);
        Assert.Contains("ad shown: interstitial", Printed.ToString());
    }
}
