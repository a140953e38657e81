// The host's part of the example: the scene Unity would load, built in code, with its wiring, and
// the typed commands that stand for a user's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scene
{
    public static void Build(bool playerMode, string dataPath, string persistentDataPath)
    {
        Engine.Reset();
        Application.dataPath = dataPath;
        Application.persistentDataPath = persistentDataPath;
        var main = new GameObject("Main");
        main.AddComponent<Storage>().bPlayerMode = playerMode;
        var pool = main.AddComponent<ElementsPool>();
        pool.sprites = Sprites("e", 10);
        pool.artSprites = Sprites("a", 9);
        pool.unknownSprite = new Sprite { name = "?" };
        var sw = main.AddComponent<ScreenSwichter>();
        sw.scScheme = Screen("scScheme");
        sw.scSchMenu = Screen("scSchMenu");
        sw.ElementsMenu = Screen("ElementsMenu");
        sw.Login = Screen("Login");

        var sc = sw.scScheme;
        sc.AddComponent<Canvas>();
        var sr = sc.AddComponent<ScreenRender>();
        sr.cell = Control<Image>("cell", sc);
        Button("bCheck", sc, sr.OnCheck);
        Button("Gen", sc, sr.OnGenerate, true);
        Button("bPrev", sc, () => sr.OnNext(false), true);
        Button("bOrig", sc, sr.OnOrig, true);
        Button("bNext", sc, () => sr.OnNext(true), true);
        Button("bSetPlayer", sc, sr.OnSetPlayer, true);
        Button("bSetCorrect", sc, sr.OnSetCorrect, true);
        Button("bLoadCorrect", sc, sr.OnLoadCorrect, true);
        var name = Control<InputField>("iSchemeName", sc, null, true);
        name.onEndEdit.AddListener(s => sr.OnEndName(name));
        var level = Control<Dropdown>("dLevel", sc, null, true);
        level.AddOptions(new List<string> { "1", "2", "3", "4", "5" });
        level.onValueChanged.AddListener(v => sr.OnSetLevel(level));
        Button("bSave", sc, sr.OnSave, true);
        Button("bElements", sc, () => sw.SwitchTo(sw.ElementsMenu));
        Button("bMenu", sc, () => sw.SwitchTo(sw.scSchMenu));
        Button("dScreenShot", sc, sr.OnScreenshot, true);
        Button("bArtifact", sc, sr.OnbArtifact, true);
        Control<Text>("tMessages", sc);
        Control<Image>("pMessage", sc, "");

        var menu = sw.scSchMenu.AddComponent<SchemesMenu>();
        menu.dSchemes = Control<Dropdown>("dSchemes", sw.scSchMenu);
        Button("bOpen", sw.scSchMenu, menu.OnOpen);
        menu.masterPart = Control<Image>("pNew", sw.scSchMenu).gameObject;
        menu.iNewName = Control<InputField>("iNewName", menu.masterPart);
        Button("bNewScheme", menu.masterPart, () => menu.OnNew(false));
        Button("bNewArtifact", menu.masterPart, () => menu.OnNew(true));

        var elements = sw.ElementsMenu.AddComponent<ElementsMenu>();
        elements.toggles = pool.sprites.Select(s => Control<Toggle>(s.name, sw.ElementsMenu)).ToArray();
        Button("bBack", sw.ElementsMenu, () => sw.SwitchTo(sw.scScheme));

        Button("bLogin", sw.Login, () => sw.SwitchTo(sw.scSchMenu));
    }

    private static Sprite[] Sprites(string prefix, int count)
    {
        return Enumerable.Range(1, count).Select(i => new Sprite { name = prefix + i }).ToArray();
    }

    private static GameObject Screen(string name)
    {
        var go = new GameObject(name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(900, 1000);
        go.SetActive(false);
        return go;
    }

    /*an object with T under parent; a label gives it a Text child*/
    private static T Control<T>(string name, GameObject parent, string label = null, bool master = false) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        ((RectTransform)go.transform).sizeDelta = new Vector2(56, 40);
        if (master) go.tag = "Master";
        if (label != null)
        {
            var text = new GameObject(name + ".label");
            text.transform.parent = go.transform;
            text.AddComponent<Text>().text = label;
        }
        return go.AddComponent<T>();
    }

    private static void Button(string name, GameObject parent, Action onClick, bool master = false)
    {
        Control<Button>(name, parent, name, master).onClick.AddListener(() => onClick());
    }

    /*one typed command, then one frame*/
    public static void Do(string command)
    {
        var w = command.Trim().Split(' ', 3);
        try
        {
            switch (w[0])
            {
                case "click": Find<Button>($"cell{w[1]}_{w[2]}").onClick.Invoke(); break;
                case "press": Find<Button>(w[1]).onClick.Invoke(); break;
                case "type":
                    var field = Find<InputField>(w[1]);
                    field.text = w.Length > 2 ? w[2] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "pick": Find<Dropdown>(w[1]).value = int.Parse(w[2]); break;
                case "toggle": Find<Toggle>(w[1]).isOn = w[2] == "on"; break;
                case "gui": GUI.pressed.Add(string.Join(" ", w.Skip(1))); break;
                case "frames":
                    for (int i = 0; i < int.Parse(w[1]); i++) Engine.Frame();
                    break;
                default: Console.WriteLine($"unknown command: {command}"); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        Engine.Frame();
    }

    private static T Find<T>(string name) where T : class
    {
        var go = GameObject.Find(name);
        if (go == null) throw new ArgumentException($"no active object {name}");
        return go.GetComponent<T>();
    }

    /*the active screen: board, controls' values, message box*/
    public static string Show()
    {
        var sb = new StringBuilder();
        bool board = GameObject.Find("cell0_0") != null;
        for (int y = 0; board && y < 9; y++)
            sb.AppendLine(string.Join(" ", Enumerable.Range(0, 9).Select(x =>
                (GameObject.Find($"cell{x}_{y}").GetComponent<Image>().sprite?.name ?? ".").PadRight(3))));
        foreach (var t in Object.FindObjectsOfType<Text>()) sb.AppendLine($"{t.name}: {t.text}");
        foreach (var f in Object.FindObjectsOfType<InputField>()) sb.AppendLine($"{f.name}: {f.text}");
        foreach (var d in Object.FindObjectsOfType<Dropdown>())
            sb.AppendLine($"{d.name}: {(d.value < d.options.Count ? d.options[d.value].text : "")}");
        foreach (var t in Object.FindObjectsOfType<Toggle>()) sb.AppendLine($"{t.name}: {(t.isOn ? "on" : "off")}");
        if (!string.IsNullOrEmpty(GUI.shown)) sb.AppendLine("message box:\n" + GUI.shown);
        return sb.ToString();
    }
}
