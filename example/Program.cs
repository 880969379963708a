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
                return Show(words[1]);
            default:
                return "unknown command: " + words[0] + "\n";
        }
        if (!Engine.quit) Engine.RunFrame();
        return result;
    }

    // Buttons the scripts turn on and off by force: a click does nothing while one is off.
    private static readonly Dictionary<string, string> buttonOf = new Dictionary<string, string>
    {
        { "ClickUpgrade", "upgradeButton" },
        { "ClickOpenMartialYes", "openForceImage" },
    };

    // A UI button: the scene's own components first, then the kept managers.
    private static string Click(string method, string argument)
    {
        string buttonName;
        if (buttonOf.TryGetValue(method, out buttonName))
        {
            GameObject button = GameObject.Find(buttonName);
            if (button != null && !button.GetComponent<Button>().interactable) return buttonName + " is not interactable\n";
        }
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
                    object[] args = parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
                    m.Invoke(mb, args);
                    return "";
                }
            }
        }
        return "no button does " + method + "\n";
    }

    // A touch goes to the nearest enabled pointer-down handler on the object or its parents.
    private static string Tap(string name)
    {
        bool found = false;
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name != name || !go.activeInHierarchy) continue;
            found = true;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (IPointerDownHandler handler in t.gameObject.GetComponents<IPointerDownHandler>())
                {
                    if (!((Behaviour)handler).enabled) continue;
                    PointerEventData data = new PointerEventData();
                    data.position = go.transform.position;
                    handler.OnPointerDown(data);
                    return "";
                }
            }
        }
        return found ? "nothing takes a touch on " + name + "\n" : "no active " + name + "\n";
    }

    // The screen's stand-in: what the player sees of one object.
    public static string Show(string name)
    {
        GameObject shown = GameObject.Find(name);
        if (shown == null)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name == name) { shown = go; break; }
            }
        }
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
