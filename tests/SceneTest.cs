using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts keep static instances: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/*the example's scene in a folder of its own, driven by typed commands*/
public abstract class SceneTest : IDisposable
{
    protected readonly string dir = Directory.CreateTempSubdirectory().FullName;
    protected static readonly FieldConfig cfg = new FieldConfig(9, 9, 9);

    /*a full valid board of the elements 1 to 9*/
    protected static int V(int x, int y) => (x + 3 * (y % 3) + y / 3) % 9 + 1;

    /*V without its 1s and 2s: two completions, V and V with 1 and 2 swapped*/
    protected static Scheme Puzzle() => Board((x, y) => V(x, y) <= 2 ? 0 : V(x, y));

    protected static Scheme Board(Func<int, int, int> f)
    {
        var s = new Scheme(cfg);
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
                s.cells.Add(f(x, y));
        return s;
    }

    protected static SchemesRecord Record(string name, char type, Scheme player, Scheme correct = null)
    {
        return new SchemesRecord { name = name, type = new SchemeType(type), player = player, correct = correct };
    }

    /*starts the scene; records given are saved first, as a restart finds them*/
    protected void Start(bool player, params SchemesRecord[] records)
    {
        Scene.Build(player, dir, dir);
        Engine.Frame();
        if (records.Length == 0) return;
        foreach (var r in records) Storage.getInst().records[r.name] = r;
        Storage.getInst().Save();
        Start(player);
    }

    protected static void Do(params string[] commands)
    {
        foreach (var c in commands) Scene.Do(c);
    }

    protected static void Click(int x, int y, int times = 1)
    {
        for (int i = 0; i < times; i++) Scene.Do($"click {x} {y}");
    }

    /*opens a record through the scheme menu*/
    protected static void Open(string name)
    {
        foreach (var b in new[] { "bLogin", "bMenu" })
            if (GameObject.Find(b) != null) Do("press " + b);
        var d = GameObject.Find("dSchemes").GetComponent<Dropdown>();
        Do($"pick dSchemes {d.options.FindIndex(o => o.text == name)}", "press bOpen");
    }

    protected static string Cell(int x, int y) => GameObject.Find($"cell{x}_{y}").GetComponent<Image>().sprite?.name;

    protected static string Label(string name) => GameObject.Find(name).GetComponentInChildren<Text>().text;

    protected static string[] CellsOf(int v)
    {
        return Enumerable.Range(0, 81).Where(i => V(i % 9, i / 9) == v).Select(i => Cell(i % 9, i / 9)).ToArray();
    }

    protected static bool Shown(string name) => GameObject.Find(name) != null;

    public void Dispose() => Directory.Delete(dir, true);
}
