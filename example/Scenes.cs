// The game's scenes, built in code as loading Unity's scene files would: scene 0 (the start) and
// scenes 1-3 (the maps CITY, KIDSROOM, CASTLE). The explicit code gives the structure, names,
// tags, values and animation events the scripts rely on; Fill() then gives every still-empty
// serialized reference an object, as a scene load would.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Map = GameManager.MapType;

/// <summary>
/// Every helper below builds a parentless object when its parent argument is null. Fill must run
/// last in each builder: it leaves references that were already set alone and only gives objects to
/// those still null, so any wiring done after it would not replace the blanks it has made.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the builders for build indices 0-3 with the host.</summary>
    public static void Register()
    {
        // Each index maps to a builder that creates every object anew when that index is loaded,
        // so nothing carries over from one load of a map to the next.
        Host.RegisterScene(0, BuildStart);
        Host.RegisterScene(1, () => BuildMap(Map.CITY));
        Host.RegisterScene(2, () => BuildMap(Map.KIDSROOM));
        Host.RegisterScene(3, () => BuildMap(Map.CASTLE));
    }

    /// <summary>
    /// StartScene is the only behaviour here, so Fill resolves a StartScene field of a project
    /// behaviour type only if that type is StartScene itself; any other such type finds no instance
    /// and makes Blank throw.
    /// </summary>
    public static void BuildStart()
    {
        G("StartScene", null, typeof(StartScene));
        Fill();
    }

    public static void BuildMap(Map map)
    {
        // Ground and roof heights match Control's limits for the map; planes fly in between.
        float g = map == Map.CASTLE ? .75f : map == Map.KIDSROOM ? 13.5f : 4f;
        // h is the middle height and E the half-width of the airspace. For CITY, g = 4 and r =
        // 41.5, so h = 22.75; for KIDSROOM h = (13.5 + 86) / 2 = 49.75; for CASTLE h = 30.375. The
        // spawn ring, ring spawns and airspace box below are all centred on h.
        float r = map == Map.CASTLE ? 60f : map == Map.KIDSROOM ? 86f : 41.5f, h = (g + r) / 2, E = 180;

        // ---- The player (Airplanes[0]): the menu's airplane and the match's plane.
        var pl = G("Player", null, typeof(Rigidbody), typeof(AudioSource), typeof(AudioSource), typeof(Animator),
            typeof(AirplaneTrigger), typeof(Airplane), typeof(Control), typeof(Aim));
        pl.tag = "Player";
        var anim = pl.GetComponent<Animator>();
        // Both roll clips last 0.6 s and raise OnBarrelRollFinished, so a roll to either side ends
        // with the same callback.
        anim.AddClip("RollRight", .6f, "OnBarrelRollFinished");
        anim.AddClip("RollLeft", .6f, "OnBarrelRollFinished");
        var ctl = pl.GetComponent<Control>();
        ctl.IsPlayer = true;
        // Control and Airplane start disabled, so the player's plane does not fly while the menu
        // shows it.
        ctl.enabled = pl.GetComponent<Airplane>().enabled = false;
        var aim = pl.GetComponent<Aim>();
        aim.enabled = false;
        // Child 0 holds the 19 plane models (0-2 shared by several planes), then the hull and the trails.
        var vis = G("Airplane_Models", pl, typeof(MoveAirplane));
        // These arrays hold only models 0-2, each paired with its Propeller child, and are handed
        // to PlanesShop further down as the player's body and propeller renderers.
        var bodies = new MeshRenderer[3];
        var props = new MeshRenderer[3];
        for (int i = 0; i < 19; i++)
        {
            var m = C<MeshRenderer>("Model_" + i, vis, typeof(MeshFilter));
            if (i < 3) { bodies[i] = m; props[i] = C<MeshRenderer>("Propeller", m); }
        }
        // The hull carries the same "Airplane" tag as the bots, so collision code sees player and
        // bots alike.
        var hull = G("Object010_Player", vis, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(AirplaneCollision));
        hull.tag = "Airplane";
        // Its mesh bounds (3 x 1 x 3) match the BoxCollider size the bots get, so player and bots
        // are hit the same way.
        hull.GetComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(3, 1, 3)) };
        // The outer loop gives eight trails in this order: the four plain names first, then the
        // same four with "_1".
        foreach (string n in new[] { "", "_1" })
            foreach (string t in new[] { "Trail_Left", "Trail_Right", "Trail_Left_Boost", "Trail_Right_Boost" })
                C<TrailRenderer>(t + n, vis);
        G("SphereShield", pl, typeof(ParticleSystem));
        G("Confetti", pl, typeof(ParticleSystem)).Off();
        // BulletSpawn sits 3 units along local x, the direction the planes fly, so shots leave
        // ahead of the nose.
        var spawn = At(G("BulletSpawn", pl), 3, 0, 0);
        spawn.tag = "Player";
        aim.mBulletSpawn = spawn.transform;

        // ---- The camera rig with the GameManager, behind the player until the match detaches it.
        var rig = At(G("GameManager", pl, typeof(Camera), typeof(AudioSource), typeof(SmoothFollow), typeof(CameraShakeSimple), typeof(GameManager)), -14, 5, 0);
        rig.tag = "MainCamera";
        rig.transform.localRotation = Quaternion.Euler(12, 90, 0);
        var gm = rig.GetComponent<GameManager>();
        var cam = rig.GetComponent<Camera>();
        var follow = rig.GetComponent<SmoothFollow>();
        follow.target = pl.transform;
        follow.enabled = false;
        gm.CurrentMapType = map;
        // AutoRocketSpawn is positioned in the rig's local space, so it moves with the camera.
        gm.AutoRocketTransform = At(G("AutoRocketSpawn", rig), 0, 10, -30).transform;
        G("PerfectParticles", rig, typeof(ParticleSystem));
        gm.PlayerRigidbody = pl.GetComponent<Rigidbody>();
        // These arrays start with null slots. Fill puts a blank asset in each, so the scripts see
        // exactly 5 skyboxes and 9 rocket meshes and materials.
        gm.Skyboxes = new Material[5];
        gm.RocketMeshes = new Mesh[9];
        gm.RocketMaterials = new Material[9];
        // These two behaviours get their own root objects so that a field of their type elsewhere
        // resolves to this one instance in Fill.
        G("RewardVideoAdapter", null, typeof(RewardVideoAdapter));
        G("TelbetorPromotionController", null, typeof(TelbetorPromotionController));

        // ---- Bullets, rockets, bots with their name labels, spawn points.
        var bullets = Pool("BulletPool", false, 20);
        var rockets = Pool("RocketPool", true, 10);
        // Control.TheBulletPool serves big explosions (NeedBigExplosion), which only rockets have.
        gm.TheBulletPool = aim.TheBulletPool = bullets;
        ctl.TheBulletPool = rockets;
        gm.TheRocketPool = aim.TheRocketPool = rockets;
        // The canvas is moved to (375, 667), the middle of a 750 x 1334 screen.
        var cv = At(G("Overlay", null, typeof(Canvas), typeof(CanvasScaler)), 375, 667, 0);
        gm.OverlayCanvas = cv.GetComponent<CanvasScaler>();
        var names = gm.Names = G("Names", cv).Off();
        gm.Airplanes[0] = pl.transform;
        // Bots take indices 1-19 of Airplanes, so with the player the match has 20 planes.
        for (int i = 1; i < 20; i++)
        {
            var b = G("Bot_" + i, null, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(AirplaneTrigger),
                typeof(AirplaneCollision), typeof(Airplane), typeof(Control));
            b.tag = "Airplane";
            // The box matches the player's hull bounds of 3 x 1 x 3.
            b.GetComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            C<MeshRenderer>("Body", b, typeof(MeshFilter));
            C<MeshRenderer>("Wings", b, typeof(MeshFilter));
            C<TrailRenderer>("Trail_Left", b);
            C<TrailRenderer>("Trail_Right", b);
            G("SphereShield", b, typeof(ParticleSystem));
            // TargetArea has radius 20 and ShootArea radius 14. Both are pushed one radius ahead
            // along x, so they reach 40 and 28 units in front of the bot.
            Sphere<TargetArea>(b, 20);
            var sa = Sphere<ShootArea>(b, 14);
            sa.TheRocketPool = rockets;
            sa.TheBulletPool = bullets;
            var c = b.GetComponent<Control>();
            c.TrailCount = 2;
            // As with the player's Control, this pool is the rocket pool, which holds the big
            // explosions.
            c.TheBulletPool = rockets;
            c.enabled = false;
            gm.Airplanes[i] = b.transform;
            // Label: flag image > name text > level text > crown image, hidden until the plane is seen.
            var label = G("Label_" + i, names, typeof(Image), typeof(NameFollow));
            var nameText = T("Name", label);
            var levelText = T("Level", nameText);
            var crown = C<Image>("Crown", levelText);
            // The chained assignment sets all four enabled flags to false and passes that false
            // on, so the crown's object is also deactivated.
            crown.gameObject.SetActive(label.GetComponent<Image>().enabled = nameText.enabled = levelText.enabled = crown.enabled = false);
            var nf = label.GetComponent<NameFollow>();
            nf.ConnectedAirplane = b.transform;
            nf.PlayerTransform = pl.transform;
            nf.MainCamera = cam;
            nf.HasCrownImage = true;
            b.GetComponent<Airplane>().NameText = nameText;
        }
        // Spawn points on a circle, each plane heading toward the middle at a slant.
        for (int i = 0; i < 20; i++)
        {
            float a = i * 18;
            // Twenty spawns, 18 degrees apart, lie on a circle of radius 100 at heights h - 4, h,
            // h + 4 in turn. For example, i = 0 sits at (100, h - 4, 0) and i = 5 at about (0, h +
            // 4, 100).
            gm.Airplanes[i].position = gm.SpawnPositions[i] = Around(a, 100, h + (i % 3 - 1) * 4);
            // Yaw 205 - a turns local x, the flying direction, 25 degrees off the line to the
            // centre. At i = 0, yaw 180 would point straight at the middle, and 205 gives about
            // (-0.91, 0, 0.42).
            gm.Airplanes[i].rotation = gm.SpawnRotations[i] = Quaternion.Euler(0, 205 - a, 0);
        }

        // ---- The map: airspace, ground, roof, buildings, walls, rings, vehicles with car rings.
        Box("Airspace", null, new Vector3(0, h, 0), new Vector3(2 * E, r - g + 80, 2 * E), true).tag = "Airspace";
        // The ground's top face lies at g and the roof's bottom face at r, since each slab is 20
        // thick and centred 10 beyond. Both slabs are 720 wide, twice the airspace.
        Box("Ground", null, new Vector3(0, g - 10, 0), new Vector3(4 * E, 20, 4 * E), true).tag = "Ground";
        Box("Roof", null, new Vector3(0, r + 10, 0), new Vector3(4 * E, 20, 4 * E), true).tag = "Roof";
        for (int i = 0; i < 8; i++)
        {
            // The inner four buildings stand at radius 35 and are h + 6 tall. The outer four stand
            // at radius 150 and are full height r. Angles 45 + i * 90 put both sets on the same
            // four diagonals. With the centre at tall / 2, each base is at y 0.
            float tall = i < 4 ? h + 6 : r;
            var bd = Box("Building_" + i, null, Around(45 + i * 90, i < 4 ? 35 : 150, tall / 2), new Vector3(14, tall, 14), false);
            bd.tag = "Building";
            bd.AddComponent<MeshRenderer>();
        }
        var walls = gm.Walls = G("Walls", null).Off();
        for (int i = 0; i < 4; i++)
        {
            var w = G("Wall_" + i, walls, typeof(MeshRenderer), typeof(Wall)).GetComponent<Wall>();
            w.PlayerTransform = pl.transform;
            // Walls 0 and 1 get DistanceX true and walls 2 and 3 false. Their DistancePosition
            // alternates +180 and -180, the airspace's half-width E.
            w.DistanceX = i < 2;
            w.DistancePosition = i % 2 == 0 ? E : -E;
        }
        var ringParent = G("Rings", null);
        var ringSpawns = G("RingSpawnpositions", null);
        gm.Ring_Spawnpositions = new Transform[20];
        for (int i = 0; i < 20; i++)
        {
            var sp = gm.Ring_Spawnpositions[i] = G("RingSpawn_" + i, ringSpawns).transform;
            // Ring spawns sit half a step (9 degrees) off the plane spawns. Their radius
            // alternates 60 and 110, and their height cycles h - 5, h, h + 5.
            sp.position = Around(9 + i * 18, 60 + i % 2 * 50, h + (i % 3 - 1) * 5);
            // Yaw -(9 + i * 18) turns a ring's local x to point along its radius, away from the
            // centre.
            sp.rotation = Quaternion.Euler(0, -9 - i * 18, 0);
            // All 20 spawn positions exist, but only the first 17 get a ring at start.
            if (i >= 17) continue;
            gm.Rings[i] = RingAt("Ring_" + i, ringParent, false).transform;
            gm.Rings[i].position = sp.position;
            gm.Rings[i].rotation = sp.rotation;
        }
        for (int i = 0; i < 5; i++)
        {
            // Cars shuttle between two waypoints (layer 14), turning at each.
            var car = Box("Car_" + i, null, new Vector3(-90 + i * 45, 1, i % 2 * 40 - 20), new Vector3(2, 2, 4), false);
            car.tag = "Vehicle";
            car.AddComponent<Rigidbody>().isKinematic = true;
            car.AddComponent<MeshRenderer>();
            car.AddComponent<Vehicle>().MyWay = new[] { Vehicle.Directions.TURN };
            // Each car's ring is a child 7 units above the car, starts inactive and is built with
            // OnCar true.
            gm.CarRings[i] = At(RingAt("CarRing", car, true).Off(), 0, 7, 0);
            foreach (int dz in new[] { 25, -25 })
                Box("Waypoint", null, car.transform.position + new Vector3(0, 0, dz), new Vector3(6, 4, 2), true).layer = 14;
        }

        // ---- UI: the overlay canvas (menus, HUD, popups) and the shop canvas.
        var black = C<Animator>("BlackScreen", cv);
        var mm = gm.Main_Menu_Animator = C<Animator>("MainMenu", cv, typeof(Main_Menu)).Off();
        // The unnamed clip and the Show clip both raise OnCoinsTimeReached after 1 s.
        mm.AddClip(null, 1, "OnCoinsTimeReached");
        mm.AddClip("Show", 1, "OnCoinsTimeReached");
        // This text and its Animator serve the upgrades shop and the coin flights below as the
        // main menu's dollar count.
        var dollars = C<Text>("Dollars", mm, typeof(Animator));
        var level = gm.LevelBarAnimator = C<Animator>("LevelBar", mm);
        gm.LevelImageBar = C<Image>("LevelImageBar", level);
        gm.LevelText = T("LevelText", level);
        gm.LevelTextAnimator = gm.LevelText.gameObject.AddComponent<Animator>();
        gm.LevelProgressText = T("LevelProgressText", level);
        gm.LevelUpAnimator = C<Animator>("LevelUp", level);
        gm.ExpAnimator = C<Animator>("Exp", level);
        gm.ExpTexts = Pair("ExpText", gm.ExpAnimator);
        var league = G("LeagueBar", mm, typeof(Animator), typeof(AudioSource), typeof(LeagueBar)).GetComponent<LeagueBar>();
        league.LPTexts = Pair("LPText", league);
        Bar("ClassBar", league);
        // The chained assignment creates CirclesParent and sets it on the league bar before the
        // left text is placed inside it; the right text goes in the same parent.
        league.CircleLeftText = T("CircleLeftText", league.CirclesParent = G("CirclesParent", league));
        league.CircleRightText = T("CircleRightText", league.CirclesParent);
        var shop = G("UpgradesShop", mm, typeof(AudioSource), typeof(Shop)).GetComponent<Shop>();
        shop.DollarsText = dollars;
        // The upgrades shop and PlanesShop both get Airplane_Models, the parent of every plane
        // model, as the player's airplane.
        shop.PlayerAirplane = vis.transform;
        // The popup starts inactive, and its Hide clip raises OnAnimFinished after 0.4 s.
        var popup = shop.BuyOrWatchAnimator = C<Animator>("BuyOrWatch", shop, typeof(DisableAfterAnim)).Off();
        popup.AddClip("Hide", .4f, "OnAnimFinished");
        shop.RibbonText = T("RibbonText", popup);
        shop.BuyButtonText = Pair("BuyButtonText", popup);
        G("Sound", mm, typeof(Image), typeof(AudioSource), typeof(Sound));
        G("Haptic", mm, typeof(Haptic));
        var nameField = gm.NameField = C<InputField>("Playername", mm);
        nameField.textComponent = T("PlayernameText", nameField);
        // The listener ignores the edited string and calls OnPlayerNameChanged, which reads the
        // field itself.
        nameField.onEndEdit.AddListener(_ => gm.OnPlayerNameChanged());
        var social = G("LikeFollow", mm, typeof(LikeFollow)).GetComponent<LikeFollow>();

        var sc = At(G("ShopCanvas", null, typeof(Canvas), typeof(CanvasScaler)), 375, 667, 0);
        gm.ShopCanvas = sc.GetComponent<CanvasScaler>();
        // PlanesShop and RocketsShop share one object, and with it the Animator and the dollar
        // text. RocketsShop starts disabled.
        var shops = G("PlanesShop", sc, typeof(Animator), typeof(AudioSource), typeof(DisableAfterAnim), typeof(PlanesShop), typeof(RocketsShop)).Off();
        shops.GetComponent<Animator>().AddClip("Hide", .5f, "OnAnimFinished");
        var planes = shops.GetComponent<PlanesShop>();
        var rocketShop = shops.GetComponent<RocketsShop>();
        rocketShop.enabled = false;
        var shopDollars = planes.DollarsText = rocketShop.DollarsText = C<Text>("ShopDollars", shops, typeof(Animator));
        var pc = gm.Planes_Content = social.PlanesContent = G("Planes_Content", shops);
        var rc = gm.Rockets_Content = social.RocketsContent = G("Rockets_Content", shops).Off();
        // The plane grid has 3 pages of 9 tiles, numbered 1-27, matching the 27 plane previews.
        // The rocket grid has 1 page with 9 tiles and 9 previews.
        planes.pagesParent = Grid("Planes_Pages", pc, 3);
        rocketShop.pagesParent = Grid("Rockets_Pages", rc, 1);
        planes.Plane_Preview = Previews("Plane_Preview", pc, 27);
        rocketShop.Rocket_Preview = Previews("Rocket_Preview", rc, 9);
        G("PreviewRotation", shops, typeof(Animator), typeof(ShopRotation));
        // There is one price per page: 3 plane pages and, below, 1 rocket page.
        planes.Page_Prices = new[] { 1000, 5000, 15000 };
        (planes.BuyButtonTexts, planes.BuyButtonTexts2) = (Pair("BuyButtonText", pc), Pair("BuyButtonText2", pc));
        (rocketShop.BuyButtonTexts, rocketShop.BuyButtonTexts2) = (Pair("BuyButtonText", rc), Pair("BuyButtonText2", rc));
        rocketShop.Page_Prices = new[] { 2000 };
        planes.PlayerAirplane = vis.transform;
        planes.PlayerBodyMeshRenderer = bodies;
        planes.PlayerPropellerMeshRenderer = props;
        planes.PlaneMaterials = new Material[11];
        planes.Main_Menu_Animator = rocketShop.Main_Menu_Animator = mm;
        planes.Black_Screen_Animator = rocketShop.Black_Screen_Animator = black;
        var old = G("OldRockets", sc, typeof(Animator), typeof(AudioSource), typeof(OldRockets)).Off().GetComponent<OldRockets>();
        // There are nine prices, one for each of the single page's 9 tiles and each of the 9
        // previews.
        old.Rocket_Prices = new[] { 0, 1000, 2000, 3000, 5000, 7500, 10000, 15000, 20000 };
        old.pagesParent = Grid("OldRockets_Pages", old, 1);
        old.Rocket_Preview = Previews("OldRocket_Preview", old, 9);
        old.ClassNameTexts = Pair("ClassName", G("ClassLock", old));
        old.BuyButtonTexts = Pair("BuyText", G("BuyButton", old));

        var settings = gm.MenuSettings = G("Settings", cv, typeof(Animator), typeof(AudioSource), typeof(DisableAfterAnim), typeof(MenuSettings)).Off();
        settings.GetComponent<Animator>().AddClip("Hide", .5f, "OnAnimFinished");
        var ms = settings.GetComponent<MenuSettings>();
        ms.Main_Menu_Animator = mm;
        ms.Black_Screen_Animator = black;
        G("FlagChoice", settings, typeof(Image), typeof(AudioSource), typeof(FlagChoice));
        // The codeless IAP button on the no-ads button, its completed purchase wired to the settings.
        var noAds = ms.NoAdsIAPButton = C<Button>("NoAdsIAPButton", settings, typeof(Image), typeof(UnityEngine.Purchasing.IAPButton));
        ms.NoAdsImage = noAds.GetComponent<Image>();
        ms.NoAdsShiny = G("NoAdsShiny", noAds);
        ms.GrayButtonColor = new Color(.5f, .5f, .5f, 1);
        var iap = noAds.GetComponent<UnityEngine.Purchasing.IAPButton>();
        iap.productId = "com.example.pilotmaster.noads";
        // A completed purchase on this button calls the settings' OnPurchaseCompleted.
        iap.onPurchaseComplete.AddListener(ms.OnPurchaseCompleted);

        var missions = gm.Missions = G("Missions", cv, typeof(Animator), typeof(AudioSource), typeof(DisableAfterAnim), typeof(Missions)).Off();
        // The unnamed clip raises OnShowed after 0.5 s, and Hide raises OnAnimFinished after 0.5
        // s.
        missions.GetComponent<Animator>().AddClip(null, .5f, "OnShowed");
        missions.GetComponent<Animator>().AddClip("Hide", .5f, "OnAnimFinished");
        var mi = missions.GetComponent<Missions>();
        mi.Main_Menu_Animator = mm;
        mi.Black_Screen_Animator = black;
        mi.SimpleBars = Enumerable.Range(0, 4).Select(i => Bar("MissionBar_" + i, missions)).ToArray();
        var rate = G("RatePopup", cv, typeof(RatePopup)).Off();
        // The local builder makes the mission and match reward popups identical except for
        // IsMatchReward. Both share the menu, black screen and rate popup.
        MissionReward Reward(string n, bool match)
        {
            var o = G(n, cv, typeof(Animator), typeof(DisableAfterAnim), typeof(MissionReward)).Off();
            o.GetComponent<Animator>().AddClip("Hide", .5f, "OnAnimFinished");
            var mr = o.GetComponent<MissionReward>();
            mr.IsMatchReward = match;
            mr.Main_Menu_Animator = mm;
            mr.Black_Screen_Animator = black;
            mr.RatePopup = rate;
            return mr;
        }
        mi.MissionReward = Reward("MissionReward", false);
        gm.MatchReward = Reward("MatchReward", true);

        gm.DailyRewardBlackAnimator = C<Animator>("DailyRewardBlack", cv).Off();
        var daily = C<Animator>("DailyReward", cv, typeof(DailyReward)).Off();
        daily.AddClip(null, .5f, "OnBubbleUpFinished");
        gm.DailyReward = daily.gameObject;
        var days = daily.GetComponent<DailyReward>();
        (days.DaysAnimators, days.DayBackgrounds, days.GreenFrames, days.Dollars, days.Locks) = (new Animator[7], new Image[7], new Image[7], new GameObject[7], new GameObject[6]);

        var coins = G("CoinsCollect", cv, typeof(CoinsCollectParent)).Off().GetComponent<CoinsCollectParent>();
        coins.MainMenuFinalPosition = dollars.rectTransform;
        coins.MainMenuDollarsAnimator = dollars.GetComponent<Animator>();
        coins.MainMenuDollarsText = dollars;
        coins.ShopFinalPosition = shopDollars.rectTransform;
        coins.ShopDollarsAnimator = shopDollars.GetComponent<Animator>();
        coins.ShopDollarsText = shopDollars;
        // All 30 coins fly to the main menu's dollar text. The parent also holds the shop's text
        // as another target.
        for (int i = 0; i < 30; i++)
        {
            var coin = G("Coin_" + i, coins, typeof(Image), typeof(AudioSource), typeof(CoinCollect)).GetComponent<CoinCollect>();
            coin.FinalPositionTransform = dollars.rectTransform;
            coin.DollarsAnimator = coins.MainMenuDollarsAnimator;
            coin.DollarsText = dollars;
        }

        gm.Loading_Bar = G("Loading_Bar", cv, typeof(Image), typeof(SimpleHealthBar)).Off();
        gm.Loading_Content = G("Loading_Content", cv, typeof(LoadingScreen)).Off();
        var tutorial = gm.Tutorial = G("Tutorial", cv).Off();
        var pages = G("Pages", tutorial).Off();
        // Tutorial, Pages and the three Page objects all start inactive.
        for (int i = 0; i < 3; i++) G("Page_" + i, pages).Off();
        gm.SearchText = T("SearchText", tutorial, "Searching for players");
        gm.PointsText = T("PointsText", tutorial);
        league.IngameClassText = T("IngameClassText", tutorial);
        // This wheel has no parent, so it stands in the world rather than on the canvas.
        gm.WheelOfFortuneAnimator = C<Animator>("WheelOfFortune", null).Off();
        var wheel = gm.GUIWheelFortuneAnimator = C<Animator>("GUIWheelFortune", cv).Off();
        gm.SpinButtonInside = C<Image>("SpinButton", wheel).rectTransform;
        gm.SpinButtonText = T("SpinButtonText", gm.SpinButtonInside);

        // HUD: timer, live ranking, score points, countdown, respawn, crosshair, warnings, end chart.
        var hud = G("HUD", cv);
        gm.ScoreTimerBG = new[] { G("TimerBG", hud).Off(), G("RankingBG", hud).Off() };
        gm.TimerText = T("TimerText", gm.ScoreTimerBG[0]);
        // Hiding the main text hides its shadow too, since Pair makes the shadow a child of it.
        Text[] Hidden(string n) { var p = Pair(n, hud); p[0].gameObject.SetActive(false); return p; }
        gm.FirstRankTexts = Hidden("FirstRank");
        gm.SecondRankTexts = Hidden("SecondRank");
        gm.ThirdRankTexts = Hidden("ThirdRank");
        gm.RankTexts = Hidden("Rank");
        gm.ScorePointAnimators = new Animator[3];
        gm.ScorePointTexts = new Text[6];
        for (int i = 0; i < 3; i++)
        {
            var sp = gm.ScorePointAnimators[i] = C<Animator>("ScorePoint_" + i, hud);
            // Each score point owns two texts at 2i and 2i + 1; ScorePoint_1, for example, holds
            // texts 2 and 3.
            gm.ScorePointTexts[2 * i] = T("ScorePointText_" + 2 * i, sp);
            gm.ScorePointTexts[2 * i + 1] = T("ScorePointText_" + (2 * i + 1), sp);
        }
        gm.Last5SecondAnimator = C<Animator>("Last5Second", hud);
        // Off on a Text deactivates its whole object.
        gm.Last5SecondText = T("Last5SecondText", gm.Last5SecondAnimator).Off();
        var respawn = G("RespawnPanel", hud).Off();
        gm.RespawnInText = T("RespawnInText", respawn);
        gm.KilledByText = T("KilledByText", respawn);
        var cross = C<Image>("Crosshair", hud).Off();
        cross.rectTransform.anchoredPosition = new Vector2(0, 75);
        gm.Crosshair = cross.gameObject;
        gm.CrosshairCrone = G("CrosshairCrone", cross).Off();
        Bar("Crosshair_Left", cross);
        Bar("Crosshair_Right", cross);
        // Aim and Control share one crosshair transform, lifted 75 above the centre.
        aim.CrosshairTransform = ctl.CrosshairTransform = cross.rectTransform;
        aim.CrosshairImage = cross;
        aim.TargetRingImage = C<Image>("TargetRing", hud);
        // The target ring keeps its object active but is hidden by disabling its Image.
        aim.TargetRingImage.enabled = false;
        aim.TargetRingTransform = aim.TargetRingImage.rectTransform;
        aim.MainCamera = cam;
        gm.TargetWarningImageLeft = C<Image>("TargetWarningLeft", hud).Off();
        gm.WarningTextLeft = T("WarningTextLeft", gm.TargetWarningImageLeft, "WARNING");
        gm.TargetWarningImageRight = C<Image>("TargetWarningRight", hud).Off();
        gm.WarningTextRight = T("WarningTextRight", gm.TargetWarningImageRight, "WARNING");
        gm.ConfettiSystem = G("ConfettiSystem", hud).Off();
        var stars = gm.Stars = G("Stars", hud).Off();
        // Each of the three slots holds an inactive Star, under an inactive Stars parent.
        for (int i = 0; i < 3; i++) G("Star", G("StarSlot_" + i, stars)).Off();
        var chart = gm.ChartController = C<Animator>("Chart", hud, typeof(DisableAfterAnim)).Off();
        chart.AddClip("Hide", .5f, "OnAnimFinished");
        gm.Chart = chart.gameObject;
        gm.RankText = T("RankText", chart);
        gm.RowTexts = new Text[6];
        gm.RowLevels = new Text[6];
        gm.RowScores = new Text[6];
        for (int i = 0; i < 6; i++)
        {
            var row = G("Row_" + i, chart);
            gm.RowTexts[i] = T("Name_" + i, row);
            gm.RowLevels[i] = T("Level_" + i, row);
            gm.RowScores[i] = T("Score_" + i, row);
        }

        // The loops below must follow Fill: before it, the Missions and DailyReward arrays or
        // their elements may still be null, and Fill's blanks are what they switch off.
        Fill();
        // Scene defaults the scripts rely on: prize, tick, skip and recharge marks and the days' dollars start hidden.
        foreach (var o in mi.CollectPrizeTexts.Concat(mi.Hooks).Concat(mi.Shinys).Concat(mi.SkipButtons).Concat(mi.RechargeShinys)) o.SetActive(false);
        // RechargeButtons holds components, so their objects are deactivated through gameObject.
        foreach (var o in mi.RechargeButtons) o.gameObject.SetActive(false);
        foreach (var o in days.GreenFrames) o.enabled = false;
        foreach (var o in days.Dollars) o.SetActive(false);
    }

    #region building helpers
    static GameObject G(string name, object parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // The parent is a GameObject or a Component. Passing false keeps the new object's zero
        // local position, so it sits at its parent.
        if (parent != null) go.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
        return go;
    }

    static T C<T>(string name, object parent, params Type[] more) where T : Component =>
        G(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();

    static T Off<T>(this T o) where T : UnityEngine.Object
    {
        (o as GameObject ?? ((Component)(object)o).gameObject).SetActive(false);
        return o;
    }

    static GameObject At(GameObject go, float x, float y, float z)
    {
        // For a root object the local position is the world position.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static Vector3 Around(float degrees, float radius, float y) =>
        new Vector3(radius * Mathf.Cos(degrees * Mathf.Deg2Rad), y, radius * Mathf.Sin(degrees * Mathf.Deg2Rad));

    static Text T(string name, object parent, string text = "")
    {
        var t = C<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A text with its shadow copy as child, as the game's UI pairs them.</summary>
    static Text[] Pair(string name, object parent)
    {
        // Element 0 is the main text and element 1 its shadow child.
        var t = T(name, parent);
        return new[] { t, T(name + "_Shadow", t) };
    }

    static SimpleHealthBar Bar(string name, object parent) => C<SimpleHealthBar>(name, parent, typeof(Image));

    static GameObject Box(string name, object parent, Vector3 position, Vector3 size, bool trigger)
    {
        var box = C<BoxCollider>(name, parent);
        // The world position is set after parenting, so a box lands there whatever its parent.
        box.transform.position = position;
        box.size = size;
        box.isTrigger = trigger;
        return box.gameObject;
    }

    /// <summary>A trigger sphere ahead of the plane (it flies along its local x).</summary>
    static T Sphere<T>(GameObject plane, float radius) where T : Component
    {
        // The object is named after T, such as "TargetArea". With its centre one radius ahead, a
        // radius of 20 covers x 0 to 40.
        var s = C<SphereCollider>(typeof(T).Name, plane, typeof(T));
        s.isTrigger = true;
        s.radius = radius;
        s.center = new Vector3(radius, 0, 0);
        return s.GetComponent<T>();
    }

    static GameObject RingAt(string name, object parent, bool onCar)
    {
        var ring = G(name, parent, typeof(BoxCollider), typeof(AudioSource), typeof(Ring));
        ring.tag = "Ring";
        var box = ring.GetComponent<BoxCollider>();
        box.isTrigger = true;
        // Each ring is an 8 x 8 x 8 trigger, with its sound source disabled and its confetti
        // inactive.
        box.size = new Vector3(8, 8, 8);
        ring.GetComponent<AudioSource>().enabled = false;
        ring.GetComponent<Ring>().OnCar = onCar;
        G("RingMesh", ring, typeof(MeshRenderer), typeof(ParticleSystem));
        G("Confetti", ring, typeof(ParticleSystem)).Off();
        return ring;
    }

    static BulletPool Pool(string name, bool rockets, int count)
    {
        // Pools are parked at y -100, below every map's ground.
        var pool = At(G(name, null, typeof(BulletPool)), 0, -100, 0);
        for (int i = 0; i < count; i++)
        {
            var b = G((rockets ? "Rocket_" : "Bullet_") + i, pool, typeof(SphereCollider), typeof(Bullet));
            var col = b.GetComponent<SphereCollider>();
            col.isTrigger = true;
            b.GetComponent<Bullet>().IsRocket = rockets;
            if (!rockets)
            {
                b.AddComponent<MeshFilter>();
                b.AddComponent<MeshRenderer>();
                continue;
            }
            // Unlike bullets, rockets start with a collider of radius 1 disabled, a hidden mesh, a
            // kinematic body, two sound sources, eight inactive effect children, a trail and an
            // explosion.
            col.radius = 1;
            col.enabled = false;
            b.AddComponent<Rigidbody>().isKinematic = true;
            b.AddComponent<AudioSource>();
            b.AddComponent<AudioSource>();
            C<MeshRenderer>("Mesh", b, typeof(MeshFilter)).enabled = false;
            foreach (string n in "Steam Stars Footballs Dodgeballs Hearts Hamburgers Octopusses RocketXs".Split(' '))
                G(n, b, typeof(ParticleSystem)).Off();
            C<TrailRenderer>("Trail", b);
            G("Explosion", b, typeof(ParticleSystem));
        }
        return pool.GetComponent<BulletPool>();
    }

    /// <summary>Shop pages of 9 tiles each; a tile's first child is its frame.</summary>
    static Transform Grid(string name, object parent, int pageCount)
    {
        var grid = G(name, parent).transform;
        for (int p = 0; p < pageCount; p++)
        {
            var page = G("Page_" + (p + 1), grid);
            // Tile numbers run on across pages as p * 9 + i + 1, so the second page (p = 1) holds
            // tiles 10-18. Pages and tiles count from 1.
            for (int i = 0; i < 9; i++) C<Image>("Frame", C<Image>("Tile_" + (p * 9 + i + 1), page));
        }
        return grid;
    }

    static Transform Previews(string name, object parent, int count)
    {
        var t = G(name, parent).transform;
        // Preview children count from 0, unlike tiles.
        for (int i = 0; i < count; i++) G(name + "_" + i, t);
        return t;
    }
    #endregion

    #region Fill: what a scene load gives every serialized reference
    /// <summary>
    /// Gives every still-empty serialized reference of the project's behaviours an object: a field
    /// of a project behaviour type points at the scene's one instance of it; an engine type gets a
    /// blank object of its own, as a child of the field's owner named after the field; null
    /// elements of arrays are filled, and null arrays get 8 elements (Color arrays 8 distinct
    /// colours). Fields hidden from the inspector are left as they are.
    /// </summary>
    public static void Fill()
    {
        // The true argument includes inactive objects, so behaviours under parents switched off
        // with Off are filled too. This list is taken once, so behaviours that Blank creates are
        // neither filled nor counted.
        var all = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true);
        // Only behaviours in the global namespace, the project's own scripts, are filled.
        foreach (MonoBehaviour b in all.Where(x => x.GetType().Namespace == null))
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public or SerializeField fields count, unless they are HideInInspector or
                    // readonly.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly) continue;
                    Type type = f.FieldType, element = type.IsArray ? type.GetElementType() : type;
                    if (type == typeof(Color[]) && f.GetValue(b) == null)
                        f.SetValue(b, Enumerable.Range(0, 8).Select(i => new Color(i / 7f, i * 3 % 8 / 7f, i * 5 % 8 / 7f, 1)).ToArray());
                    // Fields whose element type is not a Unity object, such as numbers or strings,
                    // stay as they are.
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(element)) continue;
                    if (!type.IsArray)
                    {
                        // The cast makes the test use UnityEngine.Object's equality.
                        if ((UnityEngine.Object)f.GetValue(b) == null) f.SetValue(b, Blank(element, f.Name, b, all));
                        continue;
                    }
                    // An existing array keeps its length, and only its null slots are filled;
                    // Skyboxes stays 5 long. A null array gets 8 new slots.
                    var array = (Array)f.GetValue(b) ?? Array.CreateInstance(element, 8);
                    for (int i = 0; i < array.Length; i++)
                        if ((UnityEngine.Object)array.GetValue(i) == null) array.SetValue(Blank(element, f.Name + "_" + i, b, all), i);
                    // Writing back matters only for a newly created array.
                    f.SetValue(b, array);
                }
    }

    static UnityEngine.Object Blank(Type type, string name, MonoBehaviour owner, MonoBehaviour[] all)
    {
        if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Namespace == null)
        {
            // The search uses Fill's snapshot. Since 19 labels carry NameFollow, a NameFollow
            // field left null anywhere makes this throw.
            var found = all.Where(type.IsInstanceOfType).ToArray();
            if (found.Length != 1) throw new InvalidOperationException(owner.name + "." + name + ": " + found.Length + " " + type.Name + " in the scene");
            return found[0];
        }
        if (type == typeof(GameObject)) return G(name, owner);
        if (type == typeof(Transform)) return G(name, owner).transform;
        // Engine components get their own child object of the owner, named after the field.
        if (typeof(Component).IsAssignableFrom(type)) return G(name, owner, type).GetComponent(type);
        // Other Unity objects, such as materials and meshes, are created with a parameterless
        // constructor and have no parent.
        var asset = (UnityEngine.Object)Activator.CreateInstance(type);
        asset.name = name;
        return asset;
    }
    #endregion
}
