// The game's scenes as builders, by build index: 1 the race with its menus, 2 the meta progression with the
// roulette, 3 the loot box. Each makes the GameObjects with the project's components and sets their serialized
// fields as the scene files would. Also the part of the animator controllers the stand-in's Animator leaves out:
// the state an animator enters when its object is enabled, and the animation events of the clips.
using System;
using System.Collections;
using System.Collections.Generic;
using Advertising;
using AlreNor.Services.ExternalServices.Ads;
using Analytics;
using Challenges;
using EasyUtils.EasyUpgradeWindow;
using FX;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using LevelDesign.SpecialModes;
using UI;
using UI.GameOver;
using UI.InGame;
using UI.LootBox;
using UI.Shop;
using UI.StartMenu;
using UI.Upgrade;
using UI.WelcomeBack;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using static Example.Assets;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Scenes
    {
        public const int PlayerLayer = 8, ObstacleLayer = 9;

        public static void Register()
        {
            Host.RegisterScene(1, "Race", BuildRace);
            Host.RegisterScene(2, "MetaGame", BuildMetaGame);
            Host.RegisterScene(3, "LootBox", BuildLootBox);
            Host.OnFrame.Add(RunControllers);
        }

        // What lives across the scenes: the sound source with its clips, and the "no video" tip of the ad SDK.
        public static void Keep()
        {
            var audio = new GameObject("Audio", typeof(AudioSource));
            Object.DontDestroyOnLoad(audio);
            AudioController.instance.SetAudioSource(audio.GetComponent<AudioSource>());
            AudioController.instance.SetAudioClip(new[]
            {
                AudioClip.Create("start", 44100 * 20, 1, 44100, false), AudioClip.Create("bgm", 44100 * 60, 1, 44100, false),
                AudioClip.Create("success", 44100 * 2, 1, 44100, false), AudioClip.Create("die", 44100, 1, 44100, false),
                AudioClip.Create("failed", 44100 * 2, 1, 44100, false)
            });
            var tips = new GameObject("Tips");
            Label("TipsText", tips.transform, "No video available, try again later");
            tips.SetActive(false);
            Object.DontDestroyOnLoad(tips);
            SDKController.instance.tips = tips.transform;
        }

        static GameObject Root(string name, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.position = position;
            return go;
        }

        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            return Part(name, parent, Vector3.zero, components);
        }

        // A button with its label; onClick as the scene's persistent listener when given.
        static Button ButtonOf(string name, Transform parent, string label, Action onClick = null, params Type[] components)
        {
            var types = new List<Type> { typeof(Image), typeof(Button) };
            types.AddRange(components);
            var go = Ui(name, parent, types.ToArray());
            Label("Label", go.transform, label);
            var button = go.GetComponent<Button>();
            if (onClick != null)
                button.onClick.AddListener(() => onClick());
            return button;
        }

        // ---- scene 1: the race ----

        static void BuildRace()
        {
            var menuAnchor = Root("MenuCameraAnchor", new Vector3(0f, 4f, -8f), typeof(CameraAnchor));
            var menuTarget = Root("MenuCameraTarget", new Vector3(0f, 1f, 2f), typeof(CameraTarget));
            var shopAnchor = Root("ShopCameraAnchor", new Vector3(3f, 2f, -2f), typeof(CameraAnchor));
            var shopTarget = Root("ShopCameraTarget", new Vector3(0f, 1.5f, 0f), typeof(CameraTarget));
            var cameraObject = Root("Main Camera", new Vector3(0f, 4f, -8f), typeof(Camera), typeof(GameCamera));
            cameraObject.tag = "MainCamera";
            var gameCamera = cameraObject.GetComponent<GameCamera>();
            gameCamera.positionSmoothing = 0.1f;
            gameCamera.RotationSmoothing = 0.1f;
            Set(gameCamera, "cameraTilt", 0.2f);
            gameCamera.cameraAnchor = menuAnchor.GetComponent<CameraAnchor>();
            gameCamera.cameraTarget = menuTarget.GetComponent<CameraTarget>();

            Root("LevelBuilder", Vector3.zero, typeof(LevelBuilder));
            Object.Instantiate(Assets.Player, new Vector3(0f, 0.1f, 2f), Quaternion.identity);
            foreach (var start in new[] { new Vector3(-3f, 0.1f, 5f), new Vector3(3f, 0.1f, 5f), new Vector3(-6f, 0.1f, 8f), new Vector3(6f, 0.1f, 8f) })
                Object.Instantiate(Bot, start, Quaternion.identity);
            Root("HiveMind", Vector3.zero, typeof(HiveMind));

            var crown = Root("Crown", Vector3.zero, typeof(Crown)).GetComponent<Crown>();
            Set(crown, "snapDistance", 0.5f);
            Set(crown, "smoothTime", 0.1f);
            Set(crown, "defaultMesh", Ui("CrownMesh", crown.transform, typeof(MeshRenderer)));
            Set(crown, "specialRaceMesh", Ui("SpecialCrownMesh", crown.transform, typeof(MeshRenderer)));
            Root("TimeStopper", Vector3.zero, typeof(TimeStopper));
            Root("AnalyticsLogger", Vector3.zero, typeof(AnalyticsLogger));
            Root("LowMemoryTrigger", Vector3.zero, typeof(LowMemoryTrigger));

            var mopub = Root("MoPubProvider", Vector3.zero, typeof(MoPubProvider)).GetComponent<MoPubProvider>();
            foreach (var device in new[] { "iPhone", "iPad", "androidPhone", "androidTablet" })
            {
                var ids = new MoPubPlateformIds();
                Set(ids, "isActive", true);
                Set(mopub, device, ids);
            }
            var adsCanvas = Root("AdsCanvas", Vector3.zero, typeof(Canvas));
            var ads = Root("Advertising", Vector3.zero, typeof(AdvertisingBehaviour)).GetComponent<AdvertisingBehaviour>();
            Set(ads, "loadingScreenPrefab", LoadingScreen);
            Set(ads, "loadingParent", adsCanvas.transform);
            Set(ads, "gdprPopupParent", adsCanvas.transform);
            Set(ads, "gdprPopupPrefab", GdprPopup);

            var challenges = Root("ChallengeManager", Vector3.zero, typeof(ChallengeManager)).GetComponent<ChallengeManager>();
            Set(challenges, "challenges", new List<Challenge>
            {
                new Challenge { title = "Champion", type = ChallengeType.FinishFirst, goal = 1, challengeStep = 1, maximumGoal = 5, reward = 500 },
                new Challenge { title = "Coin hunter", type = ChallengeType.CoinCollect, goal = 8, challengeStep = 4, maximumGoal = 40, reward = 500 },
                new Challenge { title = "Survivor", type = ChallengeType.DontDie, goal = 1, challengeStep = 1, maximumGoal = 5, reward = 500 },
                new Challenge { title = "Acrobat", type = ChallengeType.Flip, goal = 2, challengeStep = 1, maximumGoal = 10, reward = 500 },
                new Challenge { title = "Bully", type = ChallengeType.Hit, goal = 1, challengeStep = 1, maximumGoal = 5, reward = 500 }
            });

            var inGameCanvas = Root("InGameCanvas", Vector3.zero, typeof(Canvas));
            var menuCanvas = Root("MenuCanvas", Vector3.zero, typeof(Canvas));
            var upgradeMenu = BuildUpgradeMenu(menuCanvas.transform, shopAnchor, shopTarget);
            BuildStartMenu(menuCanvas.transform, inGameCanvas);
            BuildHud(inGameCanvas.transform);
            BuildWelcomeBack(menuCanvas.transform);
            BuildEndMenus(menuCanvas.transform, upgradeMenu);
            BuildMoneyFx(menuCanvas.transform);
        }

        static void BuildStartMenu(Transform canvas, GameObject inGameCanvas)
        {
            var go = Ui("StartMenu", canvas);
            var startMenu = go.AddComponent<StartMenu>();
            Set(startMenu, "inGameCanvas", inGameCanvas);
            ButtonOf("StartButton", go.transform, "Tap to ride", startMenu.StartGame);

            var raceNumber = Ui("RaceNumber", go.transform, typeof(Text), typeof(CurrentRaceDisplay)).GetComponent<CurrentRaceDisplay>();
            Set(raceNumber, "prefix", "From race ");
            Set(raceNumber, "offset", 1);
            var racesLeft = Ui("RacesLeft", go.transform, typeof(Text), typeof(RaceLeftDisplay)).GetComponent<RaceLeftDisplay>();
            Set(racesLeft, "offset", 1);
            Set(racesLeft, "suffix", " race(s) to the special race");

            var banner = Ui("MetaBanner", go.transform).AddComponent<MetaBannerWrapper>();
            var regular = Ui("RegularRace", banner.transform);
            Label("RegularRaceText", regular.transform, "Regular race");
            var special = Ui("SpecialRace", banner.transform);
            Ui("SpecialRaceName", special.transform, typeof(Text), typeof(SpecialRaceName));
            Set(banner, "regularRace", regular);
            Set(banner, "specialRace", special);

            var progress = Ui("ChallengeProgress", go.transform, typeof(ChallengeProgressDisplay)).GetComponent<ChallengeProgressDisplay>();
            SetChallengeTexts(progress, progress.transform, "Challenge");

            Ui("PrivacyButton", go.transform, typeof(Button), typeof(PrivacySettingsButton));
            Ui("NoAdsButton", go.transform, typeof(Button), typeof(NoBannerButton));
            Ui("RestoreButton", go.transform, typeof(Button), typeof(RestorePurchaseButton));
        }

        // The fields ChallengePopup and ChallengeProgressDisplay share.
        static void SetChallengeTexts(Component display, Transform parent, string prefix)
        {
            Set(display, "title", Label(prefix + "Title", parent, ""));
            Set(display, "description", Label(prefix + "Description", parent, ""));
            Set(display, "reward", Label(prefix + "Reward", parent, ""));
            Set(display, "currentProgress", Label(prefix + "Progress", parent, ""));
            Set(display, "goal", Label(prefix + "Goal", parent, ""));
            var bar = Ui(prefix + "Bar", parent, typeof(Image)).GetComponent<Image>();
            bar.fillMethod = Image.FillMethod.Horizontal;
            Set(display, "progressBar", bar);
        }

        static UpgradeMenu BuildUpgradeMenu(Transform canvas, GameObject shopAnchor, GameObject shopTarget)
        {
            var go = Ui("UpgradeMenu", canvas, typeof(Animator));
            var wallet = Ui("Wallet", go.transform, typeof(Animator));
            Ui("Money", wallet.transform, typeof(Text), typeof(MoneyDisplay));
            var moneyRain = Ui("MoneyRain", go.transform, typeof(ParticleSystem));
            moneyRain.SetActive(false);

            var tabs = Ui("Tabs", go.transform);
            var upgradeTab = ButtonOf("UpgradeTab", tabs.transform, "Upgrades", null, typeof(Tab));
            Set(upgradeTab.GetComponent<Tab>(), "isShown", true);
            Badge<UpgradeNotification>("UpgradeBadge", upgradeTab.transform);
            Badge<ChallengeNotification>("ChallengeBadge", upgradeTab.transform);
            var shopTab = ButtonOf("ShopTab", tabs.transform, "Skins", null, typeof(Tab));
            Badge<NewSkinNotification>("NewSkinBadge", shopTab.transform);

            var upgrades = new[]
            {
                new { Name = "Speed", Type = UpgradeMenu.Upgrade.Speed, Unit = " km/h", Min = 25f, Max = 40f },
                new { Name = "Boost", Type = UpgradeMenu.Upgrade.Boost, Unit = " s", Min = 2f, Max = 4f },
                new { Name = "Earning", Type = UpgradeMenu.Upgrade.Earning, Unit = "x", Min = 1f, Max = 2f }
            };
            foreach (var upgrade in upgrades)
            {
                var button = ButtonOf(upgrade.Name + "Upgrade", go.transform, upgrade.Name, null, typeof(Animator), typeof(UpgradeButton));
                Set(button.GetComponent<UpgradeButton>(), "upgrade", upgrade.Type);
                Set(Ui(upgrade.Name + "Price", button.transform, typeof(Text), typeof(UpgradePriceDisplay)).GetComponent<UpgradePriceDisplay>(), "upgrade", upgrade.Type);
                Set(Ui(upgrade.Name + "Level", button.transform, typeof(Text), typeof(CurrentUpgradeLevelDisplay)).GetComponent<CurrentUpgradeLevelDisplay>(), "upgrade", upgrade.Type);
                var value = Ui(upgrade.Name + "Value", button.transform, typeof(Text), typeof(UpgradeValueDisplay)).GetComponent<UpgradeValueDisplay>();
                Set(value, "type", upgrade.Type);
                Set(value, "unit", upgrade.Unit);
                Set(value, "min", upgrade.Min);
                Set(value, "max", upgrade.Max);
            }

            var shop = Ui("Shop", go.transform);
            var content = Ui("Content", shop.transform);
            var bannerPanel = Ui("ShopBannerPanel", shop.transform);
            var banner = Ui("ShopBanner", bannerPanel.transform, typeof(Text), typeof(ShopBanner)).GetComponent<ShopBanner>();
            Ui("ShopBannerIcon", bannerPanel.transform, typeof(Image));
            Set(banner, "offset", 1);
            Set(banner, "bigFontSize", 40);
            Set(banner, "smallFontSize", 24);
            Set(banner, "raceCountColor", Color.yellow);
            var shopMenu = shop.AddComponent<ShopMenu>();
            Set(shopMenu, "skinButtonPrefab", Assets.SkinButton);
            Set(shopMenu, "shopAnchor", shopAnchor.GetComponent<CameraAnchor>());
            Set(shopMenu, "shopTarget", shopTarget.GetComponent<CameraTarget>());
            Set(shopMenu, "myTab", shopTab.GetComponent<Tab>());
            Set(shopMenu, "content", content.transform);
            Set(shopMenu, "wallet", wallet);
            Set(shopMenu, "shopBanner", bannerPanel);

            var upgradeMenu = go.AddComponent<UpgradeMenu>();
            Set(upgradeMenu, "upgradePrice", Line(0f, 100f, 50f, 50000f));
            Set(upgradeMenu, "upgradeEffect", Line(0f, 1f, 50f, 2f));
            Set(upgradeMenu, "rewardCurve", Line(0f, 100f, 100f, 10000f));
            Set(upgradeMenu, "walletAnimator", wallet.GetComponent<Animator>());
            Set(upgradeMenu, "minSpeed", 25f);
            Set(upgradeMenu, "maxSpeed", 40f);
            Set(upgradeMenu, "moneyRain", moneyRain.GetComponent<ParticleSystem>());
            go.AddComponent<TutorialTrigger>();
            return upgradeMenu;
        }

        static void Badge<T>(string name, Transform tab) where T : UpgradeNotification
        {
            var badge = Ui(name, tab);
            Ui(name + "Image", badge.transform, typeof(Image));
            Label(name + "Text", badge.transform, "!");
            badge.AddComponent<T>();
        }

        static void BuildHud(Transform canvas)
        {
            var hud = Ui("Hud", canvas);
            var rank = Ui("Rank", hud.transform, typeof(Animator), typeof(RankIndicator));
            Label("RankText", rank.transform, "");
            var progress = Ui("RaceProgress", hud.transform, typeof(RaceProgressIndicator));
            Ui("RaceProgressFill", progress.transform, typeof(Image)).GetComponent<Image>().fillMethod = Image.FillMethod.Horizontal;
            Ui("Speed", hud.transform, typeof(Text), typeof(SpeedIndicator));
            Ui("Time", hud.transform, typeof(Text), typeof(Animator), typeof(TimeIndicator));
            var race = Ui("RaceNumber", hud.transform, typeof(UI.InGame.RaceDisplay));
            Label("RaceNumberText", race.transform, "");
            Set(race.GetComponent<UI.InGame.RaceDisplay>(), "prefix", "Race ");
            Set(race.GetComponent<UI.InGame.RaceDisplay>(), "offset", 1);
            var flip = Ui("FlipBoost", hud.transform, typeof(Animator));
            Label("FlipBoostText", flip.transform, "");
            flip.SetActive(false);
            var fail = Ui("FailBoost", hud.transform, typeof(Animator));
            Label("FailBoostText", fail.transform, "Ouch!");
            fail.SetActive(false);
            var gui = hud.AddComponent<InGameGui>();
            Set(gui, "smoothing", 0.1f);
            Set(gui, "multiplier", 10f);
            gui.flipBoostFx = flip.GetComponent<Animator>();
            gui.failBoostFx = fail.GetComponent<Animator>();

            var popup = Ui("ChallengeCompleted", canvas, typeof(InGameChallengePopup)).GetComponent<InGameChallengePopup>();
            Set(popup, "title", Label("CompletedTitle", popup.transform, ""));
            Set(popup, "description", Label("CompletedDescription", popup.transform, ""));
            Set(popup, "reward", Label("CompletedReward", popup.transform, ""));
        }

        static void BuildWelcomeBack(Transform canvas)
        {
            var go = Ui("WelcomeBack", canvas);
            Label("WelcomeBackTitle", go.transform, "Welcome back!");
            Ui("WelcomeBackAmount", go.transform, typeof(Text), typeof(WelcomeBackAmountDisplay));
            ButtonOf("WelcomeBackCollect", go.transform, "Collect", null, typeof(WelcomeBackCollectButton));
            var rewarded = ButtonOf("WelcomeBackCollectX2", go.transform, "Collect x2", null, typeof(WelcomeBackRewardedCollectButton));
            Set(rewarded.GetComponent<WelcomeBackRewardedCollectButton>(), "priceText", Label("WelcomeBackX2Amount", rewarded.transform, ""));
            go.AddComponent<WelcomeBackScreen>();
        }

        static void BuildEndMenus(Transform canvas, UpgradeMenu upgradeMenu)
        {
            var go = Ui("EndMenus", canvas);
            var popupObject = Ui("ChallengePopup", go.transform, typeof(Animator), typeof(ChallengePopup));
            var popup = popupObject.GetComponent<ChallengePopup>();
            SetChallengeTexts(popup, popup.transform, "Popup");
            Set(popup, "progressBarSmoothTime", 0.3f);
            Set(popup, "animator", popupObject.GetComponent<Animator>());

            var finish = Ui("FinishLineMenu", go.transform, typeof(Animator), typeof(FinishLineMenu));
            Set(finish.GetComponent<FinishLineMenu>(), "popup", popup);
            var labels = new List<Text>();
            var board = Ui("Leaderboard", finish.transform);
            for (int i = 1; i <= 5; i++)
                labels.Add(Label("Rank" + i, board.transform, ""));
            EndMenuContent(finish.transform);
            var fall = Ui("FallMenu", go.transform, typeof(Animator), typeof(FallMenu));
            Set(fall.GetComponent<FallMenu>(), "popup", popup);
            Label("FallTitle", fall.transform, "Wiped out!");
            EndMenuContent(fall.transform);

            var director = go.AddComponent<MenuDirector>();
            Set(director, "leaderBoardLabels", labels);
            Set(director, "upgradeMenu", upgradeMenu);
            Set(director, "leaderBoardAnimator", finish.GetComponent<Animator>());

            // The menus' clips call AnimationTrigger when they have played in.
            Controller(finish.GetComponent<Animator>(), a => "Show", "Show", "AnimationTrigger", "SpecialWin", "AnimationTrigger",
                "SpecialLoose", "AnimationTrigger");
            Shows(finish.GetComponent<Animator>(), "SpecialLoose", finish.GetComponentInChildren<RewardedReplayRaceButton>(true).gameObject);
            Controller(fall.GetComponent<Animator>(), a => "Show", "Show", "AnimationTrigger");
        }

        static void EndMenuContent(Transform menu)
        {
            Ui("RankNumber", menu, typeof(Text), typeof(RankDisplay));
            Ui("RankOrdinal", menu, typeof(Text), typeof(RankOrdinalDisplay));
            Ui("Earning", menu, typeof(Text), typeof(EndOfRaceEarningDisplay));
            ButtonOf("CollectButton", menu, "Collect", null, typeof(CollectButton));
            var rewarded = ButtonOf("CollectX2Button", menu, "Collect more", null, typeof(RewardedCollectButton)).GetComponent<RewardedCollectButton>();
            Set(rewarded, "moneyAmountText", Label("CollectX2Amount", rewarded.transform, ""));
            Set(rewarded, "moneyBonusText", Label("CollectX2Bonus", rewarded.transform, ""));
            ButtonOf("ReplayButton", menu, "Replay", null, typeof(RewardedReplayRaceButton)).gameObject.SetActive(false);
            ButtonOf("RestartButton", menu, "Restart", null, typeof(RestartButton));
            var share = ButtonOf("ShareButton", menu, "Share", null, typeof(PhotoSharing));
            Ui("Photo", share.transform, typeof(RawImage)).GetComponent<RawImage>().texture = new RenderTexture(64, 64, 0);
        }

        static void BuildMoneyFx(Transform canvas)
        {
            var go = Ui("MoneyCollectionFx", canvas);
            var fx = Ui("CoinFx", go.transform, typeof(ParticleSystem));
            fx.SetActive(false);
            var won = Ui("CoinWon", go.transform, typeof(Animator));
            Label("CoinWonAmount", won.transform, "");
            var money = go.AddComponent<MoneyCollectionFx>();
            Set(money, "fx", fx.GetComponent<ParticleSystem>());
            Set(money, "coinWonAnimator", won.GetComponent<Animator>());
            Set(money, "minimumDelay", 0.3f);
        }

        // ---- scene 2: meta progression ----

        static void BuildMetaGame()
        {
            var go = Root("MetaGame", Vector3.zero, typeof(Canvas), typeof(Animator));
            var raceNumber = Ui("RaceNumber", go.transform, typeof(Text), typeof(CurrentRaceDisplay)).GetComponent<CurrentRaceDisplay>();
            Set(raceNumber, "prefix", "From race ");
            Set(raceNumber, "offset", 1);
            var left = Ui("RacesLeft", go.transform, typeof(Text), typeof(RaceLeftDisplay)).GetComponent<RaceLeftDisplay>();
            Set(left, "offset", 1);
            Set(Ui("RacesWord", go.transform, typeof(Text), typeof(UI.RaceDisplay)).GetComponent<UI.RaceDisplay>(), "offset", 1);
            Ui("SpecialRaceName", go.transform, typeof(Text), typeof(SpecialRaceName));

            var rouletteObject = Ui("Roulette", go.transform, typeof(Animator));
            Label("RouletteBanner", rouletteObject.transform, "A special race every 4 races");
            var frames = Ui("cadres", rouletteObject.transform);
            foreach (var frame in new[] { "cadre1Bg", "cadre2Bg", "cadre3BgWin", "cadre4Bg", "cadre5Bg" })
                Ui("Icon", Ui(frame, frames.transform).transform, typeof(Image));
            var roulette = rouletteObject.AddComponent<Roulette>();
            Set(roulette, "idleDuration", 3f);
            Set(roulette, "hideableBanner", rouletteObject.transform.Find("RouletteBanner").gameObject);
            var iconType = typeof(Roulette).GetNestedType("ModeIcon", System.Reflection.BindingFlags.NonPublic);
            var icons = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(iconType));
            foreach (Mode mode in Enum.GetValues(typeof(Mode)))
            {
                var icon = Activator.CreateInstance(iconType);
                Set(icon, "mode", mode);
                Set(icon, "icon", Icon(mode.ToString()));
                icons.Add(icon);
            }
            Set(roulette, "icons", icons);
            go.AddComponent<MetaGameProgression>();

            // The progress clip ends by going to the race, or by spinning the roulette before a special race; the
            // roulette's End clip goes to the race.
            Controller(go.GetComponent<Animator>(), a => a.GetInteger("index") == 3 ? "Special" : "Progress",
                "Progress", "GoToGameScene", "Special", "SpinRoulette");
            Controller(rouletteObject.GetComponent<Animator>(), null, "End", "GoToGameScene");
        }

        // ---- scene 3: the loot box ----

        static void BuildLootBox()
        {
            var box = Root("LootBox", Vector3.zero, typeof(Animator), typeof(LootBox));
            var lid = Part("Lid", box.transform, Vector3.up, typeof(MeshRenderer), typeof(HdrChanger));
            var glow = new Material((Shader)null);
            glow.SetColor("_EmissionColor", Color.yellow);
            lid.GetComponent<MeshRenderer>().sharedMaterial = glow;
            Set(lid.GetComponent<HdrChanger>(), "multiplier", 2f);
            var spot = Root("SkinSpot", new Vector3(0f, 1f, 0f));
            var content = Root("LootBoxContent", Vector3.zero, typeof(LootBoxContent)).GetComponent<LootBoxContent>();
            Set(content, "skinParent", spot.transform);
            Set(content, "moneyPrefab", MoneyPile);
        }

        // ---- the animator controllers' part ----

        sealed class AnimatorController
        {
            public Animator Animator;
            public Func<Animator, string> Entry;
            public Dictionary<string, string> EventAtEnd;
            public string State;
            public float Last;
            public readonly Dictionary<string, GameObject> Shown = new Dictionary<string, GameObject>();
        }

        static readonly List<AnimatorController> controllers = new List<AnimatorController>();

        // entry picks the state entered when the animator's object is enabled (null: none); then pairs of a state and
        // the method its clip calls when it has played to its end.
        static void Controller(Animator animator, Func<Animator, string> entry, params string[] stateEvents)
        {
            var events = new Dictionary<string, string>();
            for (int i = 0; i + 1 < stateEvents.Length; i += 2)
                events[stateEvents[i]] = stateEvents[i + 1];
            controllers.Add(new AnimatorController { Animator = animator, Entry = entry, EventAtEnd = events });
        }

        // A state whose clip also shows an object of the menu as it starts (its activation curve).
        static void Shows(Animator animator, string state, GameObject shown)
        {
            controllers.Find(c => c.Animator == animator).Shown[state] = shown;
        }

        static void RunControllers()
        {
            controllers.RemoveAll(c => c.Animator == null);
            foreach (var c in controllers.ToArray())
            {
                if (!c.Animator.isActiveAndEnabled)
                {
                    c.State = null;
                    continue;
                }
                var info = c.Animator.GetCurrentAnimatorStateInfo(0);
                if (info.shortNameHash == 0 && c.Entry != null)
                {
                    c.Animator.Play(c.Entry(c.Animator), 0, 0f);
                    info = c.Animator.GetCurrentAnimatorStateInfo(0);
                }
                string state = null;
                foreach (var name in c.EventAtEnd.Keys)
                {
                    if (info.IsName(name))
                        state = name;
                }
                if (state != c.State)
                {
                    c.State = state;
                    c.Last = -1f;
                    if (state != null && c.Shown.TryGetValue(state, out GameObject shown))
                        shown.SetActive(true);
                }
                if (state == null)
                    continue;
                float now = info.normalizedTime;
                if (c.Last < 1f && now >= 1f)
                    c.Animator.gameObject.SendMessage(c.EventAtEnd[state]);
                c.Last = now;
            }
        }
    }
}
