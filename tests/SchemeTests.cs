/*
 * Tests Scheme's checks and generator and the Storage round trip directly. Boards come from V:
 * Puzzle has exactly two completions, which Generate must report in order, and Start with records
 * saves them and restarts so assertions read what was loaded back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class SchemeTests : SceneTest
{
    [Fact]
    public void CheckFindsRepeatsInLinesRowsAndBlocksAndEmptyCellsOnRequest()
    {
        Assert.True(Board(V).Check(false));
        Assert.True(Puzzle().Check(true));
        // Check(true) lets empty cells pass, Check(false) fails on them.
        Assert.False(Puzzle().Check(false));
        Assert.True(Puzzle().CheckStruct());
        // A Scheme with no cells fails CheckStruct.
        Assert.False(new Scheme(cfg).CheckStruct());
        // Two 1s in a line only, in a row only, in a block only.
        foreach (var (x, y) in new[] { (0, 8), (8, 0), (1, 1) })
        {
            // (0,8) shares x with (0,0), (8,0) shares y, (1,1) only the block; every other cell is
            // empty, so the repeat is the only fault.
            var twice = Board((cx, cy) => (cx, cy) == (0, 0) || (cx, cy) == (x, y) ? 1 : 0);
            Assert.False(twice.Check(true));
            Assert.False(twice.CheckStruct());
        }
    }

    [Fact]
    public void GenerateFindsEveryCompletionCountsDeadEndsAndStops()
    {
        Start(false);
        var pool = ElementsPool.getInstance();
        // Generate uses only the pool's active elements.
        pool.setActive(new HashSet<int>(Enumerable.Range(1, 9)));
        var found = new List<Scheme>();
        var stat = new GeneratorStatistic();
        Puzzle().Generate(found, stat);
        var swapped = Board((x, y) => V(x, y) <= 2 ? 3 - V(x, y) : V(x, y));
        // Order matters: V first, then the swap.
        Assert.Equal(new[] { Board(V).cells, swapped.cells }, found.Select(s => s.cells));
        Assert.Equal(2, stat.correct);

        found.Clear();
        Board(V).Generate(found, new GeneratorStatistic());
        // A full valid board comes back as its single completion.
        Assert.Equal(Board(V).cells, Assert.Single(found).cells);

        // Without element 1 the empty corner has no element left: a dead end.
        pool.setActive(new HashSet<int>(Enumerable.Range(2, 8)));
        stat = new GeneratorStatistic();
        found.Clear();
        Board((x, y) => x + y == 0 ? 0 : V(x, y)).Generate(found, stat);
        Assert.Empty(found);
        // Row 0 holds 2 to 9, so all 8 active elements fail at the corner: one dead end, optline
        // 8.
        Assert.Equal((1, 8L), (stat.wrong, stat.optline));

        Board((x, y) => x + y == 0 ? 2 : V(x, y)).Generate(found, new GeneratorStatistic());
        Puzzle().Generate(found, new GeneratorStatistic { run = false });
        // found is not cleared between these calls, so neither the invalid board nor run set false
        // may add anything.
        Assert.Empty(found);
    }

    [Fact]
    public void SavedRecordsComeBackWholeAfterARestart()
    {
        var art = new ArtifactScheme(Board(V));
        art.replacment[1] = 4;
        art.replacment[9] = 0;
        var plain = Record("My scheme", 'C', Puzzle(), Board(V));
        plain.level = 3;
        Start(false, plain, Record("art", 'A', art));
        var r = Storage.getInst().records;
        Assert.Equal(new[] { "My scheme", "art" }, r.Keys);
        Assert.Equal((3, 'C'), (r["My scheme"].level, r["My scheme"].type.type));
        Assert.Equal(Puzzle().cells, r["My scheme"].player.cells);
        Assert.Equal(Board(V).cells, r["My scheme"].correct.cells);
        Assert.Equal(art.replacment, Assert.IsType<ArtifactScheme>(r["art"].player).replacment);
        // The artifact record was saved without a correct board, yet it loads back with V and all
        // nine elements active.
        Assert.Equal(Board(V).cells, r["art"].correct.cells);
        Assert.Equal(Enumerable.Range(1, 9), r["art"].active.OrderBy(i => i));
        var plainHex = System.Convert.ToHexString(File.ReadAllBytes(Path.Combine(dir, "schemes.dat")));
        // The encrypted file's text must differ from the plain file's bytes written as hex.
        Assert.NotEqual(plainHex, File.ReadAllText(Path.Combine(dir, "schemes-enc.dat")));
    }

    [Fact]
    public void ElementNamesRoundTripAndTheHashIsTheStartOfSha1()
    {
        Start(false);
        Storage.getInst().SaveElements(new[] { "fire", " water " });
        // Names are trimmed on the round trip.
        Assert.Equal(new[] { "fire", "water" }, Storage.getInst().LoadElements());
        // The hash is the first six uppercase hex digits of SHA-1.
        Assert.Equal("A9993E", Storage.GetHash("abc"));
    }
}
