/*
 * Drives the puzzle board: a grid of Cell objects whose element ids change on clicks, are
 * snapshotted into Scheme objects and are redrawn from them. Clicked routes each click by mode:
 * player play of an artifact, normal element placement (checked against line, row and block in
 * master mode), or choosing artifact replacements. OrigScheme holds the base board that the
 * replacement modes draw over. repelaces maps a base element id to an artifact element index, and
 * PlayerRepl maps that index to the element id the player chose. UpdateReplaces redraws every cell
 * from these maps, so each replacement click ends by calling it. Element ids are 1-based with 0
 * meaning empty, hence the recurring get(id - 1).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/* 
   класс реализующий головоломку
 */
public class Field : FieldBase
{
    private Rect vScreenSize;
    /// <summary>
    /// Indexed by cfg.getXYpos, and GetScheme and SetSchme walk it in the same order as
    /// Scheme.cells, so cells[i] and a scheme's cells[i] describe one square.
    /// </summary>
    private Cell[] cells;
    private ElementsPool elements;
    private Storage stor;
    private FieldConfig cfg;
    public bool bReplaceMode;
    private Scheme OrigScheme;
    /// <summary>
    /// Key is a base element id from OrigScheme; value is an artifact element index, cycled from 0
    /// up to getArtelCount() - 1.
    /// </summary>
    private Dictionary<int, int> repelaces;
    /// <summary>
    /// Created only by SetArtScheme in player mode; until then it is null and checkArtifactReplaces
    /// reports 99.
    /// </summary>
    private Dictionary<int, int> PlayerRepl;
    /// <summary>
    /// Positions that were filled when Lock ran; null until then, which leaves every cell
    /// clickable.
    /// </summary>
    private HashSet<int> locked;
    public bool bInputBlocked; /*used to lock input*/
    public Field(Image orig, Rect scrsize)
    {
        stor = Storage.getInst();
        cfg = stor.filedCfg;
        this.vScreenSize   = scrsize;
        this.cells = new Cell[cfg.numCells];
        this.repelaces = new Dictionary<int, int>();
        elements = ElementsPool.getInstance();
        // Each cell gets an equal share of the rect, e.g. a 900 by 900 area on a 9 by 9 config
        // gives 100 by 100 cells.
        Vector3 vCellSize = new Vector3(scrsize.width / cfg.Width, scrsize.height / cfg.Heihgt);
        for (int i = 0; i < cfg.Width; i++)
            for (int j = 0; j < cfg.Heihgt; j++)
            {
                // Cells are stored by position index, not loop order, so later lookups through
                // getXYpos find the right cell.
                cells[cfg.getXYpos(i, j)] = Cell.Setup(orig, this, new Vector2Int(i, j), vCellSize, scrsize.size / 2);
            }
    }

    /// <summary>
    /// Checks run in order: blocked input drops the click, artifact records in player mode go to
    /// play, then bReplaceMode picks between placing a base element and choosing its replacement.
    /// </summary>
    public override void Clicked(Cell c)
    {
        if (bInputBlocked) return;
        if (stor.bPlayerMode && stor.now.type.IsArtifact())
        {
            _Clicked_play_artefact(c);
            return;
        }
        if (bReplaceMode == false)
        {
            /*first select base element*/
            _Clicked_scheme(c);
            return;
        }
        /*select in replaced in artefact*/
        _Clicked_artefact(c);
    }

    private void _Clicked_play_artefact(Cell c)
    {
        var cid = cfg.getXYpos(c);
        var baseid = OrigScheme.cells[cid];
        // Throws if the base element has no replacement; this path needs SetArtScheme to have
        // loaded OrigScheme and the map and created PlayerRepl.
        var replid = repelaces[baseid]; /*element used in artefact*/
        var usedelid = 0;                 /*starting from 0 if it is first element*/
        if (PlayerRepl.ContainsKey(replid))
            usedelid = PlayerRepl[replid];
        /*then go forward looking for disbled element*/
        usedelid = elements.getNextActive(usedelid);
        // getNextActive returning 0 means the cycle ran past the last active element, so the
        // choice is dropped and the cell falls back to showing the artifact element.
        if (usedelid == 0)
            PlayerRepl.Remove(replid);
        else
            PlayerRepl[replid] = usedelid;
        UpdateReplaces();
    }

    private void _Clicked_artefact(Cell c)
    {
        /*select replacing element. It used to if schem not loaded*/
        int baseId;
        // Without a stored base board the cell's current element is the base id; with one, the
        // base id comes from OrigScheme, so cells already showing a replacement still map to their
        // original element.
        if (OrigScheme == null)
        {
            /*no rules*/
            baseId = c.getElementId();
        }
        else
        {
            var id = cfg.getXYpos(c);
            baseId = OrigScheme.cells[id];
        }
        int repl = 0;
        if (repelaces.ContainsKey(baseId))
        {
            repl = repelaces[baseId];
            repl++;
        }
        // Cycles the index: a missing entry starts at 0, each click adds 1, and reaching
        // getArtelCount removes the entry. With 3 artifact elements a cell goes 0, 1, 2, then back
        // to no replacement.
        if (repl >= elements.getArtelCount())
            repelaces.Remove(baseId);
        else
            repelaces[baseId] = repl;
        UpdateReplaces();
    }

    public void UpdateReplaces()
    {
        /*
           if sceheme is not in rules mode then not update.
           better to save scheme
        */
        if (OrigScheme == null)
        {
            // The base board is captured only once every cell is filled; while any cell is empty
            // nothing is redrawn.
            if (hasZeros()) return;
            OrigScheme = GetScheme();
        }
        /*may be call just after switch backto replace mode*/
        /*cells may not filled by ? emojy */
        for (int i = 0; i < cfg.numCells; i++)
        {
            var baseid = OrigScheme.cells[i];
            /*update all to let viewer see replacms*/
            if (stor.bPlayerMode)
            {
                // In player mode every base element must have a replacement; a gap throws with the
                // element id and record name.
                if (!repelaces.ContainsKey(baseid))
                    throw new
                        UnityException(string.Format("replace not found for {0} in artefact {1}",
                                    baseid, stor.now.name));
                var artid = repelaces[baseid];
                Element el;
                /*PlayerRepl[artid] set to next elemen relative to artefact*/
                if (PlayerRepl.ContainsKey(artid))
                {
                    var usedelid = PlayerRepl[artid];
                    // PlayerRepl holds 1-based element ids, so 1 is subtracted for the pool index.
                    el = elements.get(usedelid - 1);
                }
                else
                {
                    el = elements.getArtel(artid);
                }
                cells[i].Set(el);
                continue;
            }
            // Outside player mode replacements show only while bReplaceMode is on; otherwise the
            // base element is drawn.
            if (repelaces.ContainsKey(baseid) && bReplaceMode)
            {
                var artid = repelaces[baseid];
                var el = elements.getArtel(artid);
                cells[i].Set(el);
                continue;
            }
            {
                var el = elements.get(baseid - 1);
                cells[i].Set(el);
                continue;
            }
        }
    }

    private void _Clicked_scheme(Cell c)
    {
        /*normal mode when we set element manualy*/
        /* don't click to locked cells*/
        if (locked != null && locked.Contains(cfg.getXYpos(c)))
        {
            return;
        }
        /*next active element. or nul if no next*/
        int id = c.getElementId();
        // getNextActive(0) gives the first active element and 0 after the last, so repeated clicks
        // cycle through the active elements and then empty.
        id = elements.getNextActive(id);
        /*if not player mode then cannpt put element in wrong place*/
        if (stor.bPlayerMode == false)
        {
            HashSet<int> line, row, block;
            // The line, row and block sets come from the current board, which still holds this
            // cell's old element.
            Scheme s = GetScheme();
            line = s.GetSetByList(cfg.lines[c.px]);
            row = s.GetSetByList(cfg.rows[c.py]);
            block = s.GetSetByList(cfg.GetBlockByCell(cfg.getXYpos(c.px, c.py)));
            /*skip all used elements*/
            do
            {
                // Stops at the first id found in none of the three sets, or when the cycle reaches
                // 0, which empties the cell.
                if (!line.Contains(id) && !row.Contains(id) && !block.Contains(id))
                    break;
                id = elements.getNextActive(id);
            } while (id != 0);
        }
        if (id == 0)
            c.Set(null);
        else
            c.Set(elements.get(id - 1));
    }
    public Scheme GetScheme()
    {
        // The snapshot holds the element id of every cell in position order, with 0 for empty
        // cells.
        var sc = new Scheme(cfg);
        foreach (var ce in cells)
            sc.cells.Add(ce.getElementId());
        return sc;
    }
    public ArtifactScheme GetArtScheme()
    {
        /*returns scheme with replmacements*/
        if (OrigScheme == null) OrigScheme = GetScheme();
        // With no stored base board the current board becomes it, so the result is the visible
        // scheme plus the replacement map.
        var artif = new ArtifactScheme(OrigScheme);
        foreach (var kv in repelaces)
        {
            artif.replacment[kv.Key] = kv.Value;
        }
        return artif;
    }

    public void SetSchme(Scheme s)
    {
        for (int i = 0; i < cfg.numCells; i++)
        {
            int el = s.cells[i];
            Element E=null;
            // 0 stays an empty cell. In player mode, elements the user has not gathered are drawn
            // as the unknown element; hElementGathered holds 0-based pool indices, hence el - 1.
            if (el != 0)
            {
                /*we can see in player mode only chosen elements*/
                if (stor.bPlayerMode == false || stor.hElementGathered.Contains(el - 1))
                    E = elements.get(el - 1);
                else
                    E = elements.GetUnknown();
            }
            cells[i].Set(E);

        }
    }
    public void SetArtScheme(ArtifactScheme art)
    {
        // Both the base board and the map are rebuilt from the record, discarding whatever the
        // previous scheme left.
        OrigScheme = new Scheme(art);
        repelaces = new Dictionary<int, int>();
        foreach (var kv in art.replacment)
        {
            repelaces[kv.Key] = kv.Value;
        }
        if (stor.bPlayerMode)
        {
            // Player choices restart empty on every load.
            PlayerRepl = new Dictionary<int, int>();
        }
        UpdateReplaces();

    }

    public void ClearScheme()
    {
        for (int i = 0; i < cfg.numCells; i++)
        {
            cells[i].Set(null);
        }
        repelaces.Clear();
        // Clearing OrigScheme makes the next UpdateReplaces capture a fresh base board from the
        // cells.
        OrigScheme = null;
    }
    public bool hasZeros() /*empty crossings*/
    {
        foreach (var c in cells)
            if (c.getElementId() == 0) return true;
        return false;
    }
    public void Lock()
    {
        // Replaces any earlier set: cells empty now stay editable, and filled ones stop responding
        // in _Clicked_scheme.
        locked = new HashSet<int>();
        foreach (var c in cells)
            if (c.getElementId() != 0)
                locked.Add(cfg.getXYpos(c));
    }

    public int checkArtifactReplaces()
    {
        /*calculate number of non replaced elements*/
        var noreplaced = 0;
        // 99 is returned before SetArtScheme has created the player map, and callers treat it like
        // any other count above zero.
        if (PlayerRepl == null) return 99;
        // Counts per base element: with replacements {3:0, 5:0, 7:1} and PlayerRepl {0:4}, only
        // element 7 is unmatched and the result is 1.
        foreach (var artid in repelaces.Values)
        {
            if (!PlayerRepl.ContainsKey(artid))
                noreplaced++;
        }
        return noreplaced;
    }
}

/// <summary>
/// Progress record passed to Scheme.Generate. ScreenRender prints it every frame and sets run to
/// false to stop a search.
/// </summary>
public class GeneratorStatistic
{
    public int correct;
    public int wrong;
    public long optline;
    public long optrow;
    public long optblock;
    public int depth;
    public bool run = true;
    public string GetAsStr()
    {
        return string.Format(
            "Найдено:{0} Неверно:{1} Оптимизированно:{2} {3} {4} Теукщая глубина {5}",
            correct, wrong, optline, optrow, optblock, depth
        );
    }
};
