/*
 * These tests open the premium picture from the New list's first tile, then drive its window, the
 * subscription offer and the store test scene with clicks that wait for a condition. They switch
 * Application.internetReachability and Application.platform to steer the game between online,
 * offline, mobile and desktop branches. Device-side effects are checked through printed lines, so
 * alerts are counted rather than just found, and successive failures can be told apart by exact
 * counts.
 */
using System;
using System.IO;
using System.Text.Json;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>Premium pictures, the subscription window and the store test scene.</summary>
    public class PremiumTests
    {
        /// <summary>
        /// The left tile of the first row in the New list; OpenPremiumTile requires it to carry the
        /// Premium badge.
        /// </summary>
        const string Tile = "/Menu/Pages/Library/New/Viewport/Content/Pair(Clone)/Left";
        const string Model = "/Windows/Container/Premium Model(Clone)";
        const string Gp = "/Windows/Container/Get Premium_gp(Clone)";
        const string Plans = "/Scroll/Content/Plans/";

        static void OpenPremiumTile(GameRun run)
        {
            Assert.True(Find(Tile + "/Premium").activeSelf);
            // The window counts as open only once its preview texture has loaded.
            run.Do("click " + Tile, () => Find<RawImage>(Model + "/Preview")?.texture != null);
        }

        /// <summary>
        /// The path is quoted because window names such as "Get Premium_gp(Clone)" contain spaces.
        /// </summary>
        static void Click(GameRun run, string path, Func<bool> until, float seconds = 10) => run.Do($"click \"{path}\"", until, seconds);

        /// <summary>
        /// The prefix "alert] " matches both "[device:alert]" and "[device:error alert]" lines.
        /// </summary>
        static int Alerts(LocalizeKeys key) => Shown("alert] " + LocalizationManager.Instance.GetString(key));

        /// <summary>
        /// A missing button reads as unusable instead of throwing.
        /// </summary>
        static bool Usable(string button) => Find<Button>(button)?.interactable == true;

        [Fact]
        public void WatchedVideoUnlocksThePremiumPictureAndOpensIt()
        {
            using var run = new GameRun();
            OpenPremiumTile(run);
            Click(run, Model + "/Simple/WatchVideo", () => run.Printed.Contains("picture_opened picture_id=premium1"), 15);
            Assert.Contains("[device:ad] rewarded video get_premium_model", Device.Shown);
            Assert.Equal(BuildScene.Game, SceneTools.ActiveScene);
            // The unlock must be written to accesses.bin in the run's data folder.
            Assert.Contains("premium1", File.ReadAllText(Path.Combine(run.Data, "StreamingAssets", "accesses.bin")));
        }

        [Fact]
        public void NoVideoOrNoInternetResetsTheButtonWithAnAlertAndGetPremiumOpensTheOffer()
        {
            using var run = new GameRun();
            OpenPremiumTile(run);
            var watch = Model + "/Simple/WatchVideo";
            Application.internetReachability = NetworkReachability.NotReachable;
            // Offline, the watch button reports at once that the video isn't loaded.
            Click(run, watch, () => Alerts(LocalizeKeys.ads_video_not_loaded) > 0);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.platform = RuntimePlatform.WindowsPlayer;   // off mobile nothing caches a video
            // Online but with nothing cached, the button turns off and the wait panel shows until
            // the unavailable alert appears within 5 seconds.
            Click(run, watch, () => !Usable(watch) && Find(Model + "/Wait").activeSelf);
            Until(() => Alerts(LocalizeKeys.video_unavail) > 0, 5);
            Assert.True(Usable(watch) && Find(Model + "/Simple").activeSelf);
            // Another window opened during the wait ends it with no alert.
            Click(run, watch, () => !Usable(watch));
            WindowsManager.Instance.OpenWindow("Details");
            Wait(1.5f);
            // The count stays at 1, so the interrupted wait added no alert.
            Assert.Equal(1, Alerts(LocalizeKeys.video_unavail));
            WindowsManager.Instance.Close(Find<WindowInfo>("/Windows/Container/Details(Clone)"));
            Until(() => Usable(watch));
            Application.platform = RuntimePlatform.Android;
            Click(run, Model + "/Simple/GetPremium", () => Find(Gp) != null);
            // The offer opened from the premium picture window records "library" as its placement.
            Assert.Equal("library", MyIAPManager.Placement);
        }

        [Fact]
        public void SubscriptionCardsShowPricesAndBuyTheSelectedPlanUnpaid()
        {
            using var run = new GameRun();
            OpenPremiumTile(run);
            Click(run, Model + "/Simple/GetPremium", () => Usable(Gp + "/Buy"));
            Until(() => Find<Text>(Gp + Plans + "Month/Card/Description")?.text == "$0.99 per month");
            Assert.Equal("$0.99 per year", Find<Text>(Gp + Plans + "Year/Card/Description").text);
            Assert.Equal("3 days free, then $0.99/week", Find<Text>(Gp + Plans + "Week/Card/Description").text);
            Assert.Equal("MOST POPULAR", Find<Text>(Gp + Plans + "Week/Card/Title").text);
            Assert.False(Find(Gp + "/Restore").activeSelf);   // restore is iOS only

            var console = Console.Out;
            var printed = new StringWriter();
            // OpenURL output goes to the console, so it is captured here and restored in finally
            // even if a click times out.
            Console.SetOut(printed);
            try
            {
                Click(run, Gp + "/Terms", () => printed.ToString().Contains("[OpenURL] https://studio.example/terms"));
                Click(run, Gp + "/Privacy", () => printed.ToString().Contains("[OpenURL] https://studio.example/privacy"));
            }
            finally { Console.SetOut(console); }
            Click(run, Gp + "/Details", () => Find("/Windows/Container/Details(Clone)") != null);
            Click(run, "/Windows/Container/Details(Clone)/Close", () => Find("/Windows/Container/Details(Clone)") == null);

            // The first opening counts as the first-launch offer: an unpaid answer closes it.
            Click(run, Gp + Plans + "Year", () => Find<Toggle>(Gp + Plans + "Year").isOn);
            Click(run, Gp + "/Buy", () => Alerts(LocalizeKeys.purchase_unsuccessfull) > 0 && Find(Gp) == null);
            Assert.Contains("sub_result sub_type=year, response=PaymentDeclined, placement=library", run.Printed);

            // Later openings stay open after an unpaid answer.
            Click(run, Model + "/Simple/GetPremium", () => Usable(Gp + "/Buy"));
            // n is the running count of unsuccessful-purchase alerts: the year attempt made 1, so
            // month expects 2 and week 3.
            foreach (var (tab, plan, n) in new[] { ("Month", "month", 2), ("Week", "week", 3) })
            {
                Click(run, Gp + Plans + tab, () => Find<Toggle>(Gp + Plans + tab).isOn);
                Click(run, Gp + "/Buy", () => Alerts(LocalizeKeys.purchase_unsuccessfull) == n && Usable(Gp + "/Buy"));
                Assert.Contains($"sub_type={plan}, response=PaymentDeclined", run.Printed);
            }
            Assert.NotNull(Find(Gp));
            // Declined payments must leave the subscription flag unset.
            Assert.False(MyIAPManager.Subscibed);
        }

        [Fact]
        public void OnIosTheFirstSessionOffersPremiumRestoresNothingAndNeedsTheInternet()
        {
            using var run = new GameRun(scene: "Initializing");
            // The platform is set after the run is created but before the offer is awaited, so the
            // offer takes the iOS path with Restore shown.
            Application.platform = RuntimePlatform.IPhonePlayer;
            const string offer = "/Windows/Container/Get Premium(Clone)";
            Until(() => Usable(offer + "/Buy"), 30);
            Assert.Contains("sub_launch_3option_displayed", run.Printed);
            Click(run, offer + "/Restore", () => Alerts(LocalizeKeys.restore_alert) > 0);
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(run, offer + "/Restore", () => Alerts(LocalizeKeys.no_internet) > 0);
            // Buying offline gives the second no-internet alert and closes the launch offer.
            Click(run, offer + "/Buy", () => Alerts(LocalizeKeys.no_internet) == 2 && Find(offer) == null);
            Assert.False(MyIAPManager.Subscibed);
        }

        /// <summary>A Google Play receipt as the store hands it over, bought at the given time.</summary>
        static string Receipt(DateTime bought)
        {
            // purchaseTime is in Unix milliseconds; the store payload nests this JSON as a string
            // inside another JSON string, with an empty signature.
            var json = JsonSerializer.Serialize(new { productId = "com.calrorex.chamy.sub.month.g1", purchaseTime = new DateTimeOffset(bought).ToUnixTimeMilliseconds() });
            return JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "GPA.0", Payload = JsonSerializer.Serialize(new { json, signature = "" }) });
        }

        [Fact]
        public void OnlyAnUnexpiredReceiptClosesThePremiumWindows()
        {
            using var run = new GameRun();
            OpenPremiumTile(run);
            Click(run, Model + "/Simple/GetPremium", () => Usable(Gp + "/Buy"));
            Application.internetReachability = NetworkReachability.NotReachable;   // offline the receipt's date is checked
            // Bought two months ago, a month plan has expired, so the offer must stay open.
            Store.GiveReceipt("subscription_premium_month_1", Receipt(DateTime.UtcNow.AddMonths(-2)));
            Wait(2);
            Assert.NotNull(Find(Gp));
            // Bought one day ago, the receipt is still valid and must close both windows and clear
            // the tile's premium badge.
            Store.GiveReceipt("subscription_premium_month_1", Receipt(DateTime.UtcNow.AddDays(-1)));
            Until(() => Find(Gp) == null && Find(Model) == null, 5);
            Assert.False(Find(Tile + "/Premium").activeSelf);
        }

        [Fact]
        public void StoreTestSceneBuysUnpaidAndShowsTheProductsOnceTheStoreIsInitialized()
        {
            using var run = new GameRun(scene: "TestIAP");
            Wait(0.2f);
            // Show stays disabled until the store reports that it is initialized.
            Assert.False(Usable("/TestIAP/Show"));
            Until(() =>
            {
                // A new click is sent only when no earlier one is still queued, and the loop
                // repeats until the products are printed or 20 seconds pass.
                if (!HostInput.Pending) run.Do("click /TestIAP/Show");
                return run.Printed.Contains("subscription_premium_year_1");
            }, 20);
            Assert.Contains("subscription_premium_week_1", run.Printed);
            Assert.Contains("subscription_premium_month_1", run.Printed);
            run.Do("click /TestIAP/Buy", () => run.Printed.Contains("OnPurchaseFailed: PaymentDeclined"));
            Assert.False(MyIAPManager.Subscibed);
        }
    }
}
