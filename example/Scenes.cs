// Scene builders: the objects, components and blank placeholder sprites, clips and arrays that the
// scripts look up or were given in the inspector. No Unity scene files are written.
using System;
using System.Collections.Generic;
using System.Reflection;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Fifteen, the count of SettingVar.martialList; it sizes every per-style array of blanks and
    /// each row of style widgets built here.
    /// </summary>
    private const int styles = SettingVar.martialCount;

    /// <summary>
    /// Maps each scene name to its builder; BuildIntro points its GoTo at Title, and the other
    /// three builders each call BuildWorld.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Intro", BuildIntro);
        Engine.RegisterScene("Title", BuildTitle);
        Engine.RegisterScene("InGame", BuildInGame);
        Engine.RegisterScene("InfinityGame", BuildInfinityGame);
    }

    /// <summary>
    /// Puts RectTransform first, so every object made here is a UI element, then adds the given
    /// types in order; with no types the object has only its RectTransform, and a null parent
    /// leaves it at the scene root.
    /// </summary>
    private static GameObject Make(string name, Transform parent, params Type[] types)
    {
        Type[] all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        GameObject go = new GameObject(name, all);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// A root object with a plain Transform at (x, y, 0), for things that live in world space
    /// rather than under a canvas.
    /// </summary>
    private static GameObject World(string name, float x, float y, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Fresh assets that carry only a name, prefix_index; e.g. Blanks&lt;Sprite&gt;("attack", 3)
    /// gives attack_0, attack_1 and attack_2.
    /// </summary>
    private static T[] Blanks<T>(string prefix, int count) where T : UnityEngine.Object, new()
    {
        T[] list = new T[count];
        for (int i = 0; i < count; i++) list[i] = new T { name = prefix + "_" + i };
        return list;
    }

    /// <summary>
    /// Names are prefix plus index with no separator: "star" and 3 give star0, star1 and star2,
    /// which is why the level rows pass "level2_" to get level2_0.
    /// </summary>
    private static void Children(GameObject parent, int count, string prefix, params Type[] types)
    {
        for (int i = 0; i < count; i++) Make(prefix + i, parent.transform, types);
    }

    /// <summary>
    /// Each button is an Image plus a Button, named exactly as given, so Built and Wire can find it
    /// later by that name.
    /// </summary>
    private static void Buttons(Transform parent, params string[] names)
    {
        foreach (string name in names) Make(name, parent, typeof(Image), typeof(Button));
    }

    // The scene's object of that name built so far, or null.
    private static GameObject Built(string name)
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name == name && !Engine.IsKept(go)) return go;
        }
        return null;
    }

    // Puts the named objects under the named parent, where they move, show and scale with it.
    private static void Nest(string parent, params string[] children)
    {
        // Each name must already be built, or Built gives null and this throws; that is why
        // BuildTitle nests only after Wire and its loops have made every page and widget.
        foreach (string child in children) Built(child).transform.SetParent(Built(parent).transform);
    }

    // A dimmer panel that the scripts fade in (it starts clear), with the popup on it that they
    // scale in x to open it (it starts at 0), and the popup's buttons.
    private static void Popup(Transform parent, string panel, string popUp, params string[] buttons)
    {
        GameObject dimmer = Make(panel, parent, typeof(Image));
        dimmer.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        GameObject box = Make(popUp, dimmer.transform, typeof(Image));
        box.transform.localScale = new Vector3(0, 1, 1);
        // The buttons go under the box, so they are collapsed while its x scale is 0 and open with
        // it.
        Buttons(box.transform, buttons);
    }

    // The scene-change cover over the middle of the screen, and its pivot off the left edge.
    private static void SceneChange(Transform canvas)
    {
        // Positions are set after parenting, in screen pixels: on a 1080 by 1920 screen the pivot
        // lands at (-1080, 960) and the cover at (540, 960).
        Make("sceneChangePivot", canvas).transform.position = new Vector3(-Screen.width, Screen.height * 0.5f, 0);
        Make("sceneChangePanel", canvas, typeof(Image)).transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
    }

    private static void HideChildren(GameObject parent)
    {
        // Scales each direct child to zero but leaves it active, so scripts can still find it and
        // scale it back in.
        for (int i = 0; i < parent.transform.childCount; i++) parent.transform.GetChild(i).localScale = Vector3.zero;
    }

    // Gives every public field still empty the object of its name built before, or else an
    // object, component, sprite or array named after it.
    private static void Wire(Component script, Transform parent, int arraySize)
    {
        // DeclaredOnly skips fields inherited from base classes, and only public instance fields
        // are seen, so private or static fields are never filled.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            // Anything assigned before Wire is kept, which is how builders override it, e.g. the
            // BGM source in BuildManagers; value-type fields box to non-null and are always
            // skipped.
            if (f.GetValue(script) != null) continue;
            Type t = f.FieldType;
            object value = null;
            GameObject built = Built(f.Name);
            // A built object of the field's name wins over making a new one; if it lacks a
            // component of the field's type the lookup gives null, the field stays empty and
            // nothing new is made. E.g. a Button field named exitYesButton binds to the Button
            // that Popup put on that object.
            if (built != null) value = t == typeof(GameObject) ? built : (object)built.GetComponent(t);
            else if (t == typeof(GameObject)) value = Make(f.Name, parent, typeof(Image));
            else if (t == typeof(RectTransform)) value = Make(f.Name, parent, typeof(Image)).transform;
            else if (t == typeof(Transform)) value = World(f.Name, 0, 0).transform;
            else if (t == typeof(Text) || t == typeof(Image) || t == typeof(AudioSource)) value = Make(f.Name, parent, t).GetComponent(t);
            else if (t == typeof(Button)) value = Make(f.Name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            else if (t == typeof(Sprite)) value = new Sprite { name = f.Name };
            else if (t == typeof(Sprite[])) value = Blanks<Sprite>(f.Name, arraySize);
            else if (t == typeof(AudioClip[])) value = Blanks<AudioClip>(f.Name, arraySize);
            // Types with no branch above, strings among them, stay null. Sprite[] and AudioClip[]
            // get arraySize blanks: 15 from BuildManagers and BuildTitle, 4 from the game scenes.
            // A Transform field gets a world-space root object, not one under parent.
            if (value != null) f.SetValue(script, value);
        }
    }

    /// <summary>
    /// Returns the first component that is an instance of type, so asking for a base type finds a
    /// subclass; returns null when none matches.
    /// </summary>
    private static Component GetComponent(this GameObject go, Type type)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            if (type.IsInstanceOfType(c)) return c;
        }
        return null;
    }

    // Camera with its pivot, player and background, as every scene has them.
    private static void BuildWorld()
    {
        GameObject player = World("O_Player", 0, -3);
        GameObject camera = World("Main Camera", 0, 0, typeof(Camera), typeof(O_MainCamera));
        // A z of -10 puts the camera in front of the sprites at z 0; an orthographic size of 6.5
        // shows 13 world units from top to bottom.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.GetComponent<Camera>().orthographicSize = 6.5f;
        GameObject pivot = World("CameraPivot", 0, -2);
        // SetParent keeps the pivot's world spot at (0, -2), so it rides one unit above the player
        // at (0, -3), at local (0, 1, 0).
        pivot.transform.SetParent(player.transform);
        camera.GetComponent<O_MainCamera>().pivot = pivot.transform;
        O_Background background = World("Background", 0, 0, typeof(SpriteRenderer), typeof(O_Background)).GetComponent<O_Background>();
        background.backImage = Blanks<Sprite>("backImage", styles);
    }

    /// <summary>
    /// Builds no camera, canvas or managers: only the GoTo pointed at Title and the game-service
    /// object.
    /// </summary>
    private static void BuildIntro()
    {
        GoTo goTo = World("GoTo", 0, 0, typeof(GoTo)).GetComponent<GoTo>();
        goTo.targetScene = "Title";
        goTo.isAsync = true;
        goTo.loadSec = 0.5f;
        World("GameService", 0, 0, typeof(O_LoadGameService));
    }

    /// <summary>
    /// Only BuildTitle calls this, so the game scenes build no managers of their own; all of them
    /// share the one GameManager object.
    /// </summary>
    private static void BuildManagers()
    {
        GameObject go = World("GameManager", 0, 0);
        go.AddComponent<M_EventManager>();
        go.AddComponent<M_DataManager>();
        M_SoundManager sound = go.AddComponent<M_SoundManager>();
        sound.BGM = go.AddComponent<AudioSource>();
        go.AddComponent<M_ThirdPartyManager>();
        go.AddComponent<UniShare>();
        go.AddComponent<M_GameManager>();
        // Wire runs last, after BGM is set, so BGM keeps its source and each empty AudioClip[]
        // field gets 15 blanks.
        Wire(sound, go.transform, styles);
    }

    private static void BuildTitle()
    {
        BuildManagers();
        BuildWorld();
        GameObject canvas = Make("Canvas", null);
        M_TitleUIManager ui = World("TitleUIManager", 0, 0, typeof(M_TitleUIManager)).GetComponent<M_TitleUIManager>();

        // Set before Wire, so Wire leaves it alone; the menu items below stack under it at x 980.
        ui.hamButton = Make("hamButton", canvas.transform, typeof(Image));
        ui.hamButton.transform.position = new Vector3(980, 1820, 0);
        string[] menu = { "leaderBoardButton", "achievementButton", "facebookButton", "rateButton", "muteButton" };
        for (int i = 0; i < menu.Length; i++)
        {
            GameObject item = Make(menu[i], canvas.transform, typeof(Image));
            // Steps 120 down from 1700: 1700, 1580, 1460, 1340 and 1220 for the five items.
            item.transform.position = new Vector3(980, 1700 - 120 * i, 0);
            // Each string must name a public field of M_TitleUIManager exactly, or GetField gives
            // null and SetValue throws.
            typeof(M_TitleUIManager).GetField(menu[i]).SetValue(ui, item);
        }

        ui.upgradeButton = Make("upgradeButton", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        Make("upgradeLabel", ui.upgradeButton.transform, typeof(Text));
        GameObject cost = Make("upgradeCost", ui.upgradeButton.transform, typeof(Text));
        Make("upgradeIcon", cost.transform, typeof(Image));
        ui.godLevelImage = Make("godLevelImage", canvas.transform);
        // Five Text children, godLevel0 to godLevel4, one for each stage group.
        Children(ui.godLevelImage, SettingVar.firstLevelCount, "godLevel", typeof(Text));
        SceneChange(canvas.transform);
        Popup(canvas.transform, "openPanel", "openPopUp", "openForceImage", "openMoneyImage", "openNoButton");
        // Looked up by name after Popup has made these buttons; called any earlier, Built would
        // give null.
        Make("openForceText", Built("openForceImage").transform, typeof(Text));
        Make("openMoneyText", Built("openMoneyImage").transform, typeof(Text));
        Popup(canvas.transform, "exitPanel", "exitPopUp", "exitYesButton", "exitNoButton");
        Popup(canvas.transform, "ratePanel", "ratePopUp", "rateYesButton", "rateNoButton");
        // Every widget that Wire should bind by name is made above it; fields still empty get new
        // objects under the canvas, and per-style arrays get 15 entries.
        Wire(ui, canvas.transform, styles);

        GameObject starts = Make("PracticeStartPanel", canvas.transform);
        for (int i = 0; i < SettingVar.firstLevelCount; i++)
        {
            Make("practiceStart" + i, starts.transform, typeof(Image), typeof(Button));
            // GetChild(i) is practiceStart i only because the title is added after the loop;
            // adding any child before it would shift the index.
            Make("practiceStartText" + i, starts.transform.GetChild(i), typeof(Text));
        }
        Make("practiceStartTitle", starts.transform, typeof(Text));
        GameObject levels = Make("AllLevelPanel", canvas.transform);
        for (int i = 0; i < SettingVar.firstLevelCount; i++)
        {
            // Five groups of three cells, level0_0 to level4_2, fifteen in all, matching
            // SettingVar.allLevelCount.
            Children(Make("levelGroup" + i, levels.transform), SettingVar.secondLevelCount, "level" + i + "_", typeof(Image));
        }
        Children(Make("InfinityCollectionPanel", canvas.transform), styles, "collection", typeof(Image));
        GameObject martials = Make("MartialButtonPanel", canvas.transform);
        for (int i = 0; i < styles; i++)
        {
            GameObject button = Make("martial" + i, martials.transform, typeof(Image));
            Make("martialLock" + i, button.transform, typeof(Image));
            Make("martialOpen" + i, button.transform, typeof(Image));
            Make("martialCost" + i, button.transform, typeof(Text));
        }

        // Each page's widgets slide with it.
        Nest("startPanel", "titlePracticeButton", "titleInfinityButton", "noAdsButton", "restoreButton");
        // InfinityCollectionPanel, PracticeStartPanel and AllLevelPanel are made after Wire and
        // are moved under their pages here; SetParent keeps each child's world position.
        Nest("infinityPanel", "titleButton", "infinityStartButton", "upgradeButton", "shareButton", "levelNoticePanel", "bestNoticePanel",
            "nowForceText", "levelText", "upgradeNowForceText", "infinityPanelBestForceText", "moreTrainingImage", "InfinityCollectionPanel");
        Nest("martialPanel", "martialPanelBackButton", "martialPanelForceText", "MartialButtonPanel");
        Nest("levelPanel", "levelPanelBackButton", "selectMartialName", "collectionItemImage", "collectionItemLockImage", "collectionStarText",
            "godLevelImage", "PracticeStartPanel", "AllLevelPanel");
    }

    private static void Pool(EZObjectPool pool, GameObject template, int size)
    {
        // The template is switched off before the pool takes it, so the template object itself
        // stays out of play.
        template.SetActive(false);
        pool.Template = template;
        pool.PoolSize = size;
        pool.AutoResize = true;
    }

    // The key box: a full-width row that takes a wrong touch, and the key itself; the judging
    // parts stay off until the managers turn them on.
    private static EZObjectPool KeyBoxPool(GameObject keyPanel, int size)
    {
        // The template is made at the scene root, not under keyPanel; only the pool object sits
        // under the panel.
        GameObject box = Make("KeyBox", null, typeof(Image), typeof(O_KeyBoxPanel), typeof(O_KeyBoxLate), typeof(O_KeyBoxMoveScript), typeof(O_KeyBoxActiveControl));
        box.GetComponent<O_KeyBoxPanel>().enabled = false;
        box.GetComponent<O_KeyBoxLate>().enabled = false;
        Make("Key", box.transform, typeof(Image), typeof(O_KeyBox)).GetComponent<O_KeyBox>().enabled = false;
        EZObjectPool pool = Make("KeyBoxPool", keyPanel.transform, typeof(EZObjectPool)).GetComponent<EZObjectPool>();
        Pool(pool, box, size);
        return pool;
    }

    private static void BuildInGame()
    {
        BuildWorld();
        GameObject canvas = Make("Canvas", null);
        M_PracticeUIManager ui = World("PracticeUIManager", 0, 0, typeof(M_PracticeUIManager)).GetComponent<M_PracticeUIManager>();
        ui.keyPanel = Make("keyPanel", canvas.transform, typeof(Image));
        // Fifteen boxes here, against thirty in the endless scene.
        ui.keyBoxPool = KeyBoxPool(ui.keyPanel, 15);
        ui.starPanel = Make("starPanel", canvas.transform);
        Children(ui.starPanel, 3, "star", typeof(Image));
        ui.starPanel2 = Make("starPanel2", canvas.transform);
        Children(ui.starPanel2, 2, "beat", typeof(Image));
        // The stars and beats are made first and then hidden, so all five start at zero scale.
        HideChildren(ui.starPanel);
        HideChildren(ui.starPanel2);
        SceneChange(canvas.transform);
        Popup(canvas.transform, "exitPanel", "exitPopUp", "exitYesButton", "exitNoButton");
        // Any Sprite[] or AudioClip[] field that is still empty gets keyBoxCount, 4, blanks.
        Wire(ui, canvas.transform, SettingVar.keyBoxCount);
        // These fields are filled by Wire, so the lines below must stay after it; before it they
        // would still be null.
        ui.falseImage.transform.localScale = Vector3.zero;
        ui.medalText.transform.localScale = Vector3.zero;
        ui.medalText.gameObject.SetActive(false);
        ui.practiceInfinityImage.SetActive(false);
    }

    private static void BuildInfinityGame()
    {
        BuildWorld();
        O_EnemyCreator creator = World("O_EnemyCreator", 0, 0, typeof(EZObjectPool), typeof(O_EnemyCreator)).GetComponent<O_EnemyCreator>();
        Pool(creator.GetComponent<EZObjectPool>(), World("Enemy", 0, 0, typeof(SpriteRenderer)), 100);
        creator.attackEffectObject = World("attackEffect", 0, 0, typeof(SpriteRenderer));
        // Found by name, so BuildWorld must run first, as it does at the top of this builder.
        creator.pivot = GameObject.Find("CameraPivot").transform;
        creator.attackSprite = Blanks<Sprite>("attack", 3);
        creator.damageSprite = Blanks<Sprite>("damage", 3);

        GameObject canvas = Make("Canvas", null);
        M_InfinityUIManager ui = World("InfinityUIManager", 0, 0, typeof(M_InfinityUIManager)).GetComponent<M_InfinityUIManager>();
        ui.infinityKeyPanel = Make("InfinityKeyPanel", canvas.transform, typeof(Image), typeof(O_KeyBoxPanel));
        // Four lanes, Lane0 to Lane3, each an Image with its own O_KeyBox.
        Children(ui.infinityKeyPanel, SettingVar.keyBoxCount, "Lane", typeof(Image), typeof(O_KeyBox));
        ui.keyPanel = Make("keyPanel", canvas.transform, typeof(Image));
        ui.keyBoxPool = KeyBoxPool(ui.keyPanel, 30);
        foreach (string name in new[] { "SuperEffectImage", "DamageEffectImage", "FeverEffectImage", "FeverReadyEffectImage", "FeverPowerImage" })
        {
            // Made before Wire, so any field with exactly the same name binds to these.
            Make(name, canvas.transform, typeof(Image));
        }
        // Set before Wire with 15 entries, so Wire's 4-entry blanks for Sprite[] fields do not
        // replace them.
        ui.superKeyBoxSprite = Blanks<Sprite>("superKeyBoxSprite", styles);
        ui.martialSprite = Blanks<Sprite>("martialSprite", styles);
        SceneChange(canvas.transform);
        Popup(canvas.transform, "exitPanel", "exitPopUp", "exitYesButton", "exitNoButton");
        GameObject gameOver = Make("gameOverPanel", canvas.transform, typeof(Image));
        gameOver.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        Buttons(gameOver.transform, "videoButton", "goTitleButton", "creditButton");
        Make("creditPanel", gameOver.transform, typeof(Image));
        Make("infinityClearForceText", gameOver.transform, typeof(Text));
        Make("gameOverBestText", gameOver.transform, typeof(Image)).transform.localScale = Vector3.zero;
        Wire(ui, canvas.transform, SettingVar.keyBoxCount);
        // falseImage and superMartialObject come from Wire, so these lines must follow it.
        ui.falseImage.transform.localScale = Vector3.zero;
        ui.superMartialObject.gameObject.SetActive(false);
    }
}
