using System;
using System.Collections.Generic;
using System.Linq;

/*contents of the board: element ids in FieldConfig.getXYpos order, 0 for an empty cell*/
public class Scheme
{
    public List<int> cells;
    protected FieldConfig cfg;
    public Scheme(FieldConfig cfg)
    {
        this.cfg = cfg;
        cells = new List<int>();
    }
    public Scheme(Scheme s)
    {
        cfg = s.cfg;
        cells = new List<int>(s.cells);
    }
    public HashSet<int> GetSetByList(List<int> list)
    {
        var res = new HashSet<int>();
        foreach (var i in list)
            if (cells[i] != 0) res.Add(cells[i]);
        return res;
    }
    public virtual string getAsString()
    {
        return string.Join(" ", cells);
    }
    /*reads back a line of getAsString: replacements after ';' make an ArtifactScheme*/
    public static Scheme FromString(FieldConfig cfg, string line)
    {
        var parts = line.Split(';');
        var s = new Scheme(cfg);
        s.cells.AddRange(parts[0].Split(' ').Select(int.Parse));
        if (parts.Length == 1) return s;
        var art = new ArtifactScheme(s);
        foreach (var kv in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = kv.Split(':');
            art.replacment[int.Parse(p[0])] = int.Parse(p[1]);
        }
        return art;
    }
    /*no element twice in a line, row or block; empty cells pass only when allowed*/
    public bool Check(bool allowEmpty)
    {
        if (!allowEmpty && cells.Contains(0)) return false;
        for (int x = 0; x < cfg.Width; x++)
            for (int y = 0; y < cfg.Heihgt; y++)
                if (!Unique(cfg.lines[x]) || !Unique(cfg.rows[y]) || !Unique(cfg.GetBlockByCell(cfg.getXYpos(x, y))))
                    return false;
        return true;
    }
    public bool CheckStruct()
    {
        return cells.Count == cfg.numCells && Check(true);
    }
    private bool Unique(List<int> list)
    {
        var seen = new HashSet<int>();
        foreach (var i in list)
            if (cells[i] != 0 && !seen.Add(cells[i])) return false;
        return true;
    }
    public HashSet<int> getActive()
    {
        return new HashSet<int>(cells.Where(c => c != 0));
    }
    public int Compare(Scheme s) /*number of differing cells*/
    {
        return cells.Where((c, i) => c != s.cells[i]).Count();
    }
    public void ZerofyDisabled()
    {
        var ep = ElementsPool.getInstance();
        for (int i = 0; i < cells.Count; i++)
            // An id is active when it is the next active one after id - 1.
            if (cells[i] != 0 && ep.getNextActive(cells[i] - 1) != cells[i])
                cells[i] = 0;
    }
    /*every completion of the empty cells with active elements goes into found*/
    public void Generate(List<Scheme> found, GeneratorStatistic stat)
    {
        if (!CheckStruct()) return;
        var empty = new List<int[]>();
        for (int y = 0; y < cfg.Heihgt; y++)
            for (int x = 0; x < cfg.Width; x++)
                if (cells[cfg.getXYpos(x, y)] == 0) empty.Add(new[] { x, y });
        // The search fills a copy: the main thread may show this scheme meanwhile.
        new Scheme(this).Fill(empty, 0, found, stat, ElementsPool.getInstance());
    }
    private void Fill(List<int[]> empty, int k, List<Scheme> found, GeneratorStatistic stat, ElementsPool ep)
    {
        stat.depth = k;
        if (k == empty.Count)
        {
            found.Add(new Scheme(this));
            stat.correct++;
            return;
        }
        int x = empty[k][0], y = empty[k][1], c = cfg.getXYpos(x, y);
        var line = GetSetByList(cfg.lines[x]);
        var row = GetSetByList(cfg.rows[y]);
        var block = GetSetByList(cfg.GetBlockByCell(c));
        bool fits = false;
        for (int id = ep.getNextActive(0); id != 0 && stat.run; id = ep.getNextActive(id))
        {
            if (line.Contains(id)) stat.optline++;
            else if (row.Contains(id)) stat.optrow++;
            else if (block.Contains(id)) stat.optblock++;
            else
            {
                fits = true;
                cells[c] = id;
                Fill(empty, k + 1, found, stat, ep);
            }
        }
        cells[c] = 0;
        if (!fits) stat.wrong++; /*dead end*/
    }
}

/*scheme whose base elements are shown as artifact symbols*/
public class ArtifactScheme : Scheme
{
    public Dictionary<int, int> replacment = new Dictionary<int, int>(); /*base id to artifact index*/
    public ArtifactScheme(Scheme s) : base(s)
    {
    }
    public override string getAsString()
    {
        return base.getAsString() + ";" + string.Join(" ", replacment.Select(kv => $"{kv.Key}:{kv.Value}"));
    }
}

public class SchemeType
{
    public char type; /*'C' with a correct scheme, 'A' artifact*/
    public SchemeType(char type)
    {
        this.type = type;
    }
    public bool IsArtifact()
    {
        return type == 'A';
    }
}
