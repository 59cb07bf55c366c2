using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

/// <summary>
/// The game's scene: the Main object pointing at the Game prefab, and the prefabs that Game and its
/// parts instantiate, with the plainest data the game's jobs need.
/// </summary>
public static class Scene
{
    internal const string CHARACTER_SET = "simian";
    internal const string SECOND_SET = "marsupial";

    /// <summary>
    /// Endless builds the game in its endless progress mode, with the endless results screen.
    /// </summary>
    public static void Load(bool endless = false)
    {
        Physics();
        // The language source is the file that ships beside the program, as the news feed is.
        I2.Loc.LocalizationManager.LoadSource("Start/languages.csv");
        Game game = GamePrefab(endless);

        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject main = new GameObject("Main").Inactive();
        main.Add<Main>("m_game", game);
        main.SetActive(true);
    }

    /// <summary>
    /// The project's physics settings: which layers meet.
    /// </summary>
    static void Physics()
    {
        int grabHandle = LayerMask.NameToLayer("GrabHandle");
        for (int layer = 0; layer < 32; layer++)
        {
            Physics2D.IgnoreLayerCollision(grabHandle, layer, true);
        }
    }

    static Game GamePrefab(bool endless)
    {
        GameObject go = Build.Prefab("game");

        SlowMoControl slowMo = go.Add<SlowMoControl>("m_standardEffects", new object[] {
            Build.Data<SlowMoParams>("m_curve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(1f, 1f)), "m_duration", 1.5f) });

        Inventory inventory = go.Add<Inventory>("m_characterSets", new object[] {
            Build.Data<CharacterSet>("m_id", CHARACTER_SET, "m_displayName", "CHARSET/SIMIAN", "m_bgTex", Build.Blank, "m_bgDetail", Build.Blank),
            Build.Data<CharacterSet>("m_id", SECOND_SET, "m_displayName", "CHARSET/MARSUPIAL", "m_bgTex", Build.Blank, "m_bgDetail", Build.Blank) });

        OfferManager offers = go.Add<OfferManager>(
            "m_endSessionOffers", Offers.EndSession(),
            "m_purchaseScreenOffers", Offers.PurchaseScreen(),
            "m_characterInitialPachinkoOrder", Pachinko.FirstPrizes());

        StoreSettings store = go.Add<StoreSettings>("m_products", Offers.Products());

        Game game = go.Add<Game>(
            "m_soundPrefab", Audio.MasterAudioPrefab(),
            "m_entitiesPrefab", Entities.Prefab(),
            "m_uiPrefab", Screens.Prefab(endless),
            "m_levelProgressMode", endless ? Game.LevelProgressMode.ENDLESS : Game.LevelProgressMode.LEVELS,
            "m_cameraPrefab", CameraPrefab(),
            "m_levelPrefab", LevelPrefab.Prefab(),
            "m_slowMo", slowMo,
            "m_inventory", inventory,
            "m_offers", offers,
            "m_storeSettings", store,
            "m_version", 1,
            "m_spriteMaterial", Build.BlankMaterial,
            "m_spriteMaterialSilouette", new Material(),
            "m_musicManagerPrefab", Audio.MusicManagerPrefab(),
            "m_soundFalloffMapping", Build.Range(0f, 30f, 1f, 0f));
        // On this machine the news feed is the file that ships beside the program.
        game.Get("m_news").Set("m_feedUrl", "Start/news.txt");
        Menus.EasterEggCodes(game);
        return game;
    }

    static GameCamera CameraPrefab()
    {
        // The rig follows the play; the camera inside it is offset by shakes and nudges.
        GameObject go = Build.Prefab("gameCamera");
        GameObject lens = Build.Child(go, "camera");
        lens.transform.localPosition = new Vector3(0f, 0f, -10f);
        lens.tag = "MainCamera";
        Camera cam = lens.Add<Camera>();
        cam.orthographicSize = 8f;

        GameObject walls = Build.Child(go, "walls");
        walls.layer = LayerMask.NameToLayer("Bounds");
        Build.Child(walls, "left", -5f, 0f).Add<BoxCollider2D>().size = new Vector2(1f, 40f);
        Build.Child(walls, "right", 5f, 0f).Add<BoxCollider2D>().size = new Vector2(1f, 40f);

        // The trigger below the screen that culls whatever falls out of view, deep enough that a
        // fast fall can't step over it.
        GameObject cull = Build.Child(go, "cull", 0f, -20f);
        cull.tag = "Cull";
        cull.Add<BoxCollider2D>("size", new Vector2(200f, 20f), "isTrigger", true);

        return go.Add<GameCamera>("m_collision", walls, "m_camera", cam, "m_particleColliders", Build.Child(go, "particleColliders"));
    }
}
