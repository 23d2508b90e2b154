// The screen prefabs the UI shows (placeholders: plain objects with the texts and buttons the scripts
// use, wired to their handlers as the prefabs would be).
using System.Collections.Generic;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// All screen templates are built under the Prefabs holder, not under the canvas.
    /// </summary>
    static class Screens
    {
        /// <summary>
        /// The root is named after the screen type and content goes under its View child. Fresh
        /// UnityEvents mean showBegin and hideBegin are never null, which Gdpr relies on.
        /// </summary>
        static T Screen<T>(Transform holder, EScreenType type, out Transform view) where T : WindowUI
        {
            var root = Ui(type.ToString(), holder);
            view = Ui("View", root.transform).transform;
            return root.Add<T>("screenType", type, "rootView", view.gameObject, "animatorUI", root.Add<Animator>(),
                "hideBegin", new UnityEvent(), "showBegin", new UnityEvent());
        }

        /// <summary>
        /// The label starts inactive. The particles fly from this object to the given target.
        /// </summary>
        static FlyingsGems FlyingGems(Transform view, RectTransform to)
        {
            var go = Ui("FlyingGems", view);
            var label = Text("FlyingGemsLabel", go.transform, "+100");
            label.gameObject.Add<DOTweenAnimation>();
            label.gameObject.SetActive(false);
            return go.Add<FlyingsGems>("thisTransform", go.transform, "coinsParticles", go.Add<ParticleSystem>(),
                "particleSpeed", 5f, "flyingGemsLabel", label, "targetFrom", go.transform, "targetTo", to);
        }

        /// <summary>
        /// The sparks are added as a further click listener, next to whatever handler the button
        /// already has.
        /// </summary>
        static GemsRewardButton Sparks(Button button)
        {
            var sparks = button.gameObject.Add<GemsRewardButton>("gemsSparks", Make("Sparks", button.transform).Add<ParticleSystem>());
            button.onClick.AddPersistentListener(sparks.PlaySparks);
            return sparks;
        }

        /// <summary>
        /// The HUD is kept apart in hudPrefab. Each other screen is listed under the type Screen
        /// gave it, one entry per type.
        /// </summary>
        public static ScreensSettings All(Transform holder, Assets assets)
        {
            var settings = ScriptableObject.CreateInstance<ScreensSettings>();
            settings.hudPrefab = Hud(holder).gameObject;
            settings.screensPrefabs = new List<ScreenData>();
            foreach (WindowUI screen in new WindowUI[] { MainMenu(holder, assets), GameOver(holder), SecondChance(holder),
                VipReminder(holder, assets), Shop(holder, assets), Gdpr(holder), Waiting(holder) })
                settings.screensPrefabs.Add(new ScreenData { screenType = screen.ScreenType, screenPrefab = screen.gameObject });
            return settings;
        }

        static MainMenuUI MainMenu(Transform holder, Assets assets)
        {
            var menu = Screen<MainMenuUI>(holder, EScreenType.MainMenuScreen, out var view);
            var top = Ui("TopPanel", view);
            // The placeholder text has to equal the replacer's parameter for the name to be
            // substituted.
            var title = Text("Title", top.transform, "%NAME%");
            title.gameObject.Add<GameNameReplacer>("target", title, "parameter", "%NAME%");
            var gems = Text("Gems", top.transform, "0");
            Button("PlayButton", view, menu.OnPlayClick, "PLAY");
            var shop = Button("ShopButton", view, menu.OnShopBtnClick, "SHOP");
            var badge = Text("ShopBadge", shop.transform, "!");
            var noAds = Button("NoAdsButton", view, menu.OnNoAdsBtnClick, "NO ADS");
            var vip = Button("VipButton", view, menu.OnVipBtnClick, "VIP");
            var vipMark = Text("VipCheckmark", view, "VIP ✓");
            // Both VIP mode buttons call the same handler. The menu receives both roots, as
            // vipModeDisabledBtn and vipModeEnabledBtn.
            var vipOff = Button("VipModeOffButton", view, menu.OnVipModeBtnClick, "VIP MODE: OFF");
            var vipOn = Button("VipModeOnButton", view, menu.OnVipModeBtnClick, "VIP MODE: ON");
            Button("SettingsButton", view, menu.OnSettingsBtnClick, "SETTINGS");
            var panel = Ui("SettingsPanel", view);
            var bg = Ui("SettingsBg", panel.transform).GetComponent<RectTransform>();
            bg.sizeDelta = new Vector2(45f, 300f);
            var sound = Button("SoundButton", panel.transform, menu.OnSoundBtnClick, "SOUND");
            var vibro = Button("VibroButton", panel.transform, menu.OnVibroBtnClick, "VIBRATION");
            var restore = Button("RestoreButton", panel.transform, menu.OnRestorePutchaseBtnClick, "RESTORE PURCHASES");
            var settingsPanel = panel.Add<SettingsPanel>("settingsBg", bg, "soundButtonTransform", sound.transform,
                "vibroButtonTransform", vibro.transform, "restorePurchaseButtonTransform", restore.transform);
            Set(menu, "topPanelRectTr", top.transform);
            Set(menu, "noAdsBtnRoot", noAds.gameObject);
            Set(menu, "vipBtnRoot", vip.gameObject);
            Set(menu, "vipCheckmarkRoot", vipMark.gameObject);
            Set(menu, "diamondsValueText", gems);
            Set(menu, "settingsPanel", settingsPanel);
            Set(menu, "iapSettings", assets.Iap);
            Set(menu, "bottlesSettings", assets.Bottles);
            Set(menu, "enoughMoneyIconRoot", badge.gameObject);
            Set(menu, "soundIcon", sound.GetComponent<Image>());
            Set(menu, "soundOnSprite", Asset<Sprite>("sound_on"));
            Set(menu, "soundOffSprite", Asset<Sprite>("sound_off"));
            Set(menu, "vibroIcon", vibro.GetComponent<Image>());
            Set(menu, "vibroOnSprite", Asset<Sprite>("vibro_on"));
            Set(menu, "vibroOffSprite", Asset<Sprite>("vibro_off"));
            Set(menu, "vipModeDisabledBtn", vipOff.gameObject);
            Set(menu, "vipModeEnabledBtn", vipOn.gameObject);
            return menu;
        }

        static GameOverUI GameOver(Transform holder)
        {
            var over = Screen<GameOverUI>(holder, EScreenType.GameOverScreen, out var view);
            var gems = Text("Gems", view, "0");
            // No click handler is passed here, so the sparks are this button's only listener.
            var reward = Button("RewardButton", view, null, "+100 GEMS");
            Sparks(reward);
            Set(over, "fadeAnimator", Make("Fade", view).Add<Animator>());
            Set(over, "btnReward", reward);
            Set(over, "txtHeader", Text("Header", view));
            Set(over, "diamondsValueText", gems);
            Set(over, "gemsLabel", Text("Reward", view));
            // The flying gems and flyingGemsTarget both aim at the same gems counter.
            Set(over, "flyingGems", FlyingGems(view, gems.GetComponent<RectTransform>()));
            Set(over, "flyingGemsTarget", gems.GetComponent<RectTransform>());
            return over;
        }

        static SecondChanceScreen SecondChance(Transform holder)
        {
            var screen = Screen<SecondChanceScreen>(holder, EScreenType.SecondChanceScreen, out var view);
            // The offer holds both the button and the timer, so toggling secondChanceRoot shows or
            // hides them together.
            var offer = Ui("Offer", view);
            Button("SecondChanceButton", offer.transform, screen.OnSecondChanceClick, "SECOND CHANCE");
            Set(screen, "noThanksBtn", Button("NoThanksButton", view, screen.OnNoThanksBtnClick, "No thanks").gameObject);
            Set(screen, "diamondsValueText", Text("Gems", view));
            Set(screen, "completePercentText", Text("Percent", view));
            Set(screen, "secondChanceRoot", offer);
            Set(screen, "secondChanceTimeImage", Ui("Timer", offer.transform).Add<Image>());
            return screen;
        }

        static VipReminderScreen VipReminder(Transform holder, Assets assets)
        {
            var screen = Screen<VipReminderScreen>(holder, EScreenType.VipReminderScreen, out var view);
            var start = Button("StartForFreeButton", view, screen.OnStartForFreeBtnClick, "START FOR FREE");
            Button("CloseButton", view, screen.OnCloseBtnClick, "X");
            Button("PrivacyButton", view, screen.OnPrivacyPolicyClick, "Privacy policy");
            Button("TermsButton", view, screen.OnSubscriptionTermsClick, "Terms of use");
            Set(screen, "subscribeBtnSubText", Text("TrialText", start.transform));
            Set(screen, "descriptionMainText", Text("Description", view));
            Set(screen, "iapSettings", assets.Iap);
            return screen;
        }

        static ShopScreen Shop(Transform holder, Assets assets)
        {
            var shop = Screen<ShopScreen>(holder, EScreenType.ShopScreen, out var view);
            var gems = Text("Gems", view, "0");
            Button("CloseButton", view, shop.OnCloseBtnClick, "X");
            var unlock = Button("UnlockRandomButton", view, shop.OnUnlockRandomBtnClick, "UNLOCK RANDOM 1000");
            var gift = Button("GiftButton", view, shop.OnGiftAdsBtnClick, "+100 GEMS");
            Sparks(gift);
            Set(shop, "smallBackTransform", Ui("Back", view).transform);
            Set(shop, "currentBottleRoot", Ui("CurrentBottle", view).transform);
            Set(shop, "unlockRandomButton", unlock);
            Set(shop, "unlockRandomButtonDisable", Ui("UnlockRandomDisabled", view));
            // With DOTween, loops of -1 repeat the tween without end.
            Set(shop, "unlockRandomButtonTween", unlock.gameObject.Add<DOTweenAnimation>("loops", -1));
            Set(shop, "giftAdsButton", gift);
            Set(shop, "giftAdsButtonDisable", Ui("GiftDisabled", view));
            Set(shop, "diamondsValueText", gems);
            Set(shop, "dynamicBuyItemsListPanel", BottleList(view, holder, assets));
            Set(shop, "bottlesSettings", assets.Bottles);
            Set(shop, "flyingGems", FlyingGems(view, gems.GetComponent<RectTransform>()));
            return shop;
        }

        /// <summary>
        /// The item and the group are templates built under the holder. Only BottleList goes into
        /// the shop view.
        /// </summary>
        static DynamicBuyItemsListPanel BottleList(Transform view, Transform holder, Assets assets)
        {
            var item = Ui("BottleItem", holder);
            var vipIcon = Ui("VipIcon", item.transform).Add<Image>();
            vipIcon.gameObject.SetActive(false);
            var adsCount = Ui("AdsCount", item.transform);
            item.Add<ShopBottleItemView>("bgImage", item.Add<Image>(), "borderImage", Ui("Border", item.transform).Add<Image>(),
                "instaIconImage", Ui("Insta", item.transform).Add<Image>(), "vipIconImage", vipIcon, "adsCountRoot", adsCount,
                "adsCountText", Text("AdsCountText", adsCount.transform), "modelRoot", Ui("Model", item.transform).transform,
                "bottlesSettings", assets.Bottles);

            var group = Ui("BottleGroup", holder);
            group.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1200f);
            group.Add<DynamicBuyGroupListView>("bottlesRoot", Ui("Bottles", group.transform).transform,
                "bottlesVipRoot", Ui("VipBottles", group.transform).transform, "bottleItemViewPrefab", item.GetComponent<ShopBottleItemView>());

            var list = Ui("BottleList", view);
            var scroller = Ui("Scroller", list.transform).Add<EnhancedScroller>();
            var dots = new List<Image>();
            // Four page dots, Dot1 to Dot4.
            for (int i = 1; i <= 4; i++) dots.Add(Ui("Dot" + i, list.transform).Add<Image>());
            // ScrollTitleData is a non-public nested type, so it and its list are made by
            // reflection. The list is built as List<ScrollTitleData> so it matches the titlesData
            // field.
            var titleType = typeof(DynamicBuyItemsListPanel).GetNestedType("ScrollTitleData", System.Reflection.BindingFlags.NonPublic);
            var titles = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(titleType));
            // One title per group type, in the order ForCurrency, ForAds, Premium.
            foreach (var (type, text, color) in new[] { (EBottleGroupType.ForCurrency, "BOTTLES", new Color(0.2f, 0.6f, 1f)),
                (EBottleGroupType.ForAds, "WATCH TO UNLOCK", new Color(1f, 0.6f, 0.2f)), (EBottleGroupType.Premium, "VIP BOTTLES", new Color(1f, 0.8f, 0f)) })
            {
                var title = System.Activator.CreateInstance(titleType);
                Set(title, "bottleGroupType", type);
                Set(title, "color", color);
                Set(title, "textColor", Color.white);
                Set(title, "titleStr", text);
                titles.Add(title);
            }
            return list.Add<DynamicBuyItemsListPanel>("listTitleImage", Ui("ListTitle", list.transform).Add<Image>(),
                "listTitleText", Text("ListTitleText", list.transform), "scroller", scroller,
                "itemPrefab", group.GetComponent<DynamicBuyGroupListView>(), "scrollPageDots", dots, "titlesData", titles);
        }

        static GdprUI Gdpr(Transform holder)
        {
            var gdpr = Screen<GdprUI>(holder, EScreenType.GdprScreen, out var view);
            ((UnityEvent)typeof(WindowUI).GetField("showBegin", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(gdpr)).AddPersistentListener(gdpr.ShowBegin);
            // Each page body is a child of the view. GdprPage pairs the body with its page type.
            GdprUI.GdprPage Page(GdprUI.PageType type, out Transform body)
            {
                body = Ui(type + "Page", view).transform;
                return new GdprUI.GdprPage { type = type, body = body.gameObject };
            }
            var welcome = Page(GdprUI.PageType.Welcome, out var w);
            var welcomeText = Text("WelcomeText", w, "Welcome to %NAME%!");
            welcomeText.gameObject.Add<GameNameReplacer>("target", welcomeText, "parameter", "%NAME%");
            Button("WelcomeNextButton", w, gdpr.ShowDescriptionPage, "NEXT");
            var description = Page(GdprUI.PageType.Description, out var d);
            Text("DescriptionText", d, "We use analytics and ads to improve the game and keep it free.");
            Text("PrivacyLink", d, Constants.PRIVACY_POLICY_URL).gameObject.Add<TextUrl>();
            Button("DescriptionNextButton", d, gdpr.ShowSelectPage, "NEXT");
            var select = Page(GdprUI.PageType.Select, out var s);
            var analytics = Ui("AnalyticsToggle", s).Add<Toggle>();
            var advertising = Ui("AdvertisingToggle", s).Add<Toggle>();
            Button("ApplyButton", s, gdpr.ApplyGdpr, "APPLY");
            var warning = Page(GdprUI.PageType.Warning, out var wr);
            Text("WarningText", wr, "Without your consent some features may not work.");
            Button("IgnoreButton", wr, gdpr.IgnoreWarning, "CONTINUE");
            // Pages are listed as Welcome, Description, Select, Warning.
            Set(gdpr, "pages", new[] { welcome, description, select, warning });
            Set(gdpr, "analyticsToggle", analytics);
            Set(gdpr, "advertisingToggle", advertising);
            return gdpr;
        }

        static WaitingScreen Waiting(Transform holder)
        {
            var screen = Screen<WaitingScreen>(holder, EScreenType.WaitingScreen, out var view);
            Text("WaitingText", view, "PLEASE WAIT...");
            return screen;
        }

        static GamePlayUI Hud(Transform holder)
        {
            // The HUD is built like any screen but is stored as hudPrefab, outside the screens
            // list.
            var hud = Screen<GamePlayUI>(holder, EScreenType.GamePlayHUD, out var view);
            var progress = Ui("Progress", view);
            Set(hud, "levelProgress", progress.Add<LevelProgressUI>("labelA", Text("LevelFrom", progress.transform),
                "labelB", Text("LevelTo", progress.transform), "levelProgress", Ui("Bar", progress.transform).Add<Image>()));
            Set(hud, "gemsLabel", Text("Gems", view, "0"));
            return hud;
        }
    }
}
