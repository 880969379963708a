// The host's part that Unity plays in the real game: it builds the scenes, runs the frames and
// passes on touches, button clicks and keys from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    // A fresh game: nothing of the last one is left, the scenes are registered and Intro loads.
    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("Intro");
    }

    public static void Wait(float seconds)
    {
        float end = Time.time + seconds - Time.frameSeconds * 0.5f;
        for (int frame = 0; Time.time < end && !Engine.quit && frame < 100000; frame++)
        {
            Engine.RunFrame();
        }
    }

    // Runs one command line and returns what it prints.
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string result = "";
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "click":
                result = Click(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "tap":
                result = Tap(words[1]);
                break;
            case "press":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "show":
                return Show(string.Join(" ", words, 1, words.Length - 1));
            default:
                return "unknown command: " + words[0] + "\n";
        }
        if (!Engine.quit) Engine.RunFrame();
        return result;
    }

    // The panels that lie over the play area, lowest first: each takes every touch and click that
    // does not reach something on it or on a panel above it.
    private static readonly string[] panels = { "gameControlPanel", "gameOverPanel", "openPanel", "ratePanel", "exitPanel" };

    // The button that carries each method whose button the scripts show, hide, scale, slide or
    // turn off, by method or by method and argument; {0} is the argument and {1} the chosen
    // stage group, whose start button starts the practice. Any one of several will do. The first
    // three have a button that the scripts never hide: only the panels stop them.
    private static readonly Dictionary<string, string[]> buttonOf = new Dictionary<string, string[]>
    {
        { "ClickHamButton", new string[0] },
        { "ClickPage 3", new string[0] },
        { "ClickAnimationTitle", new string[0] },
        { "ClickPage 0", new[] { "titleInfinityButton" } },
        { "ClickPage 1", new[] { "titleButton", "martialPanelBackButton" } },
        { "ClickPage 2", new[] { "titlePracticeButton", "levelPanelBackButton" } },
        { "ClickMute", new[] { "muteButton" } },
        { "ClickLeaderBoard", new[] { "leaderBoardButton" } },
        { "ClickAcheivement", new[] { "achievementButton" } },
        { "ClickFaceBook", new[] { "facebookButton" } },
        { "ClickRate", new[] { "rateButton" } },
        { "ClickBuyNoAds", new[] { "noAdsButton" } },
        { "ClickRestore", new[] { "restoreButton" } },
        { "ClickShare", new[] { "shareButton" } },
        { "ClickUpgrade", new[] { "upgradeButton" } },
        { "ClickStartInfinity", new[] { "infinityStartButton" } },
        { "ClickSelectMartial", new[] { "martial{0}" } },
        { "ClickOpenMartialYes", new[] { "openForceImage" } },
        { "ClickOpenMartialYesInApp", new[] { "openMoneyImage" } },
        { "ClickOpenMartialNo", new[] { "openNoButton" } },
        { "ClickSelectFirstLevel", new[] { "practiceStart{0}" } },
        { "ClickSelectSecondLevel", new[] { "level0_{0}", "level1_{0}", "level2_{0}", "level3_{0}", "level4_{0}" } },
        { "ClickStartPractice", new[] { "practiceStart{1}" } },
        { "ClickExitYes", new[] { "exitYesButton" } },
        { "ClickExitNo", new[] { "exitNoButton" } },
        { "ClickRateYes", new[] { "rateYesButton" } },
        { "ClickRateNo", new[] { "rateNoButton" } },
        { "ClickVideo", new[] { "videoButton" } },
        { "ClickGoTitle", new[] { "goTitleButton" } },
        { "ClickCreditActive True", new[] { "creditButton" } },
        { "ClickCreditActive False", new[] { "creditPanel" } },
    };

    // The panel that takes a touch or click on this object (null: none lies over it).
    private static string Cover(GameObject target)
    {
        int layer = -1;
        for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
        {
            layer = Math.Max(layer, Array.IndexOf(panels, t.gameObject.name));
        }
        for (int i = panels.Length - 1; i > layer; i--)
        {
            if (GameObject.Find(panels[i]) != null) return panels[i];
        }
        return null;
    }

    // Why a player cannot press the button of that name now, or null when it can be pressed.
    private static string CannotPress(string name)
    {
        GameObject button = GameObject.Find(name);
        if (button == null) return name + " is not active";
        for (Transform t = button.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0 || t.localScale.y == 0) return name + " is scaled to 0";
        }
        if (!OnScreen(button)) return name + " is off screen";
        Button part = button.GetComponent<Button>();
        if (part != null && !part.interactable) return name + " is not interactable";
        string panel = Cover(button);
        return panel == null ? null : name + " lies under " + panel;
    }

    private static bool OnScreen(GameObject go)
    {
        Vector3 at = go.transform.position;
        return at.x >= 0 && at.x <= Screen.width && at.y >= 0 && at.y <= Screen.height;
    }

    // Whether a button carries the method, with some argument or none.
    private static bool Carried(string method)
    {
        foreach (string key in buttonOf.Keys)
        {
            if (key == method || key.StartsWith(method + " ")) return true;
        }
        return false;
    }

    // The argument as the method takes it, or null when it is missing or of another type.
    private static object Argument(Type type, string argument)
    {
        int number;
        bool flag;
        if (type == typeof(int) && int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return number;
        if (type == typeof(bool) && bool.TryParse(argument, out flag)) return flag;
        return null;
    }

    // A UI button: the scene's own components first, then the kept managers. The click goes
    // through the method's button, and only while a player could press it.
    private static string Click(string method, string argument)
    {
        string call = argument == null ? method : method + " " + argument, none = "no button does " + call + "\n";
        if (!Carried(method)) return none;
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy || Engine.IsKept(go) != (pass == 1)) continue;
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                    if (m == null) continue;
                    ParameterInfo[] parameters = m.GetParameters();
                    if (parameters.Length > 1) return none;
                    object[] args = null;
                    if (parameters.Length == 1)
                    {
                        Type type = parameters[0].ParameterType;
                        object value = Argument(type, argument);
                        if (value == null) return method + " takes " + (type == typeof(bool) ? "true or false" : type == typeof(int) ? "a whole number" : "a " + type.Name) + "\n";
                        args = new[] { value };
                    }
                    string[] buttons;
                    if (!buttonOf.TryGetValue(args == null ? method : method + " " + args[0], out buttons) && !buttonOf.TryGetValue(method, out buttons)) return none;
                    // Why each of the scene's buttons for it can't be pressed (null: it can).
                    List<string> reasons = new List<string>();
                    foreach (string format in buttons)
                    {
                        string name = string.Format(format, args == null ? null : args[0], M_GameManager.Instance == null ? 0 : M_GameManager.Instance.nowFirstLevel);
                        if (Named(name) != null) reasons.Add(CannotPress(name));
                    }
                    if (buttons.Length == 0) reasons.Add(Cover(null) == null ? null : call + ": its button lies under " + Cover(null));
                    if (reasons.Count == 0) return none;
                    if (!reasons.Contains(null)) return string.Join("; ", reasons) + "\n";
                    m.Invoke(mb, args);
                    return "";
                }
            }
        }
        return none;
    }

    // A touch goes to the nearest enabled pointer-down handler on the object or its parents,
    // unless a panel lies over it or the object is off screen.
    private static string Tap(string name)
    {
        bool found = false;
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name != name || !go.activeInHierarchy) continue;
            found = true;
            string panel = Cover(go);
            if (panel != null) return panel + " takes the touch\n";
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (IPointerDownHandler handler in t.gameObject.GetComponents<IPointerDownHandler>())
                {
                    if (!((Behaviour)handler).enabled) continue;
                    if (!OnScreen(go)) return name + " is off screen\n";
                    PointerEventData data = new PointerEventData();
                    data.position = go.transform.position;
                    handler.OnPointerDown(data);
                    return "";
                }
            }
        }
        return found ? "nothing takes a touch on " + name + "\n" : "no active " + name + "\n";
    }

    // The object of that name, active or not, or null.
    private static GameObject Named(string name)
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name == name) return go;
        }
        return null;
    }

    // The screen's stand-in: what the player sees of one object.
    public static string Show(string name)
    {
        GameObject shown = GameObject.Find(name) ?? Named(name);
        if (shown == null) return "no " + name + "\n";
        StringBuilder sb = new StringBuilder();
        sb.Append(name).Append(" active=").Append(shown.activeInHierarchy);
        sb.Append(" position=").Append(shown.transform.position).Append(" scale=").Append(shown.transform.localScale);
        Text text = shown.GetComponent<Text>();
        if (text != null) sb.Append(" text=\"").Append(text.text).Append('"');
        Image image = shown.GetComponent<Image>();
        if (image != null)
        {
            sb.Append(" sprite=").Append(image.sprite == null ? "none" : image.sprite.name);
            sb.Append(" fill=").Append(image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
        }
        Graphic graphic = shown.GetComponent<Graphic>();
        if (graphic != null && !graphic.enabled) sb.Append(" hidden");
        if (graphic != null) sb.Append(" alpha=").Append(graphic.color.a.ToString("0.###", CultureInfo.InvariantCulture));
        SpriteRenderer renderer = shown.GetComponent<SpriteRenderer>();
        if (renderer != null) sb.Append(" sprite=").Append(renderer.sprite == null ? "none" : renderer.sprite.name).Append(" alpha=").Append(renderer.color.a.ToString("0.###", CultureInfo.InvariantCulture));
        Button button = shown.GetComponent<Button>();
        if (button != null) sb.Append(" interactable=").Append(button.interactable);
        return sb.Append('\n').ToString();
    }

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Run(line));
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("error: " + inner);
            }
        }
    }
}
