/*
 * Runs the scene in player mode and checks that only gathered elements can be shown or placed,
 * what bCheck reports for wrong, misplaced, unreplaced or solved boards, and how artifact bases
 * take gathered elements.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void GatheredElementsReplaceTheUnknownAndGivenCellsStayLocked()
    {
        Start(true, Record("puzzle", 'C', Puzzle(), Board(V)));
        Do("press bLogin");
        // Player mode hides the scheme creation and generator controls.
        Assert.False(Shown("bNewScheme"));
        Open("puzzle");
        Assert.False(Shown("Gen"));
        Click(2, 0);
        Click(0, 0);
        // A given cell shows ? while its element is not gathered, and the empty corner takes
        // nothing while no element is.
        Assert.Equal(("?", null), (Cell(2, 0), Cell(0, 0)));
        Do("press bElements", "toggle e3 on", "press bBack");
        Click(2, 0);
        Click(0, 0);
        // With e3 gathered the given cell shows it, and the corner accepts 3 although its row
        // holds 3: player clicks do not skip as the master's do.
        Assert.Equal(("e3", "e3"), (Cell(2, 0), Cell(0, 0)));
        Click(0, 0);
        Assert.Null(Cell(0, 0));
    }

    [Fact]
    public void CheckReportsMisplacedWrongOrDisplacedElementsOrTheSolution()
    {
        Start(true, Record("puzzle", 'C', Puzzle(), Board(V)));
        Open("puzzle");
        Do("press bElements");
        // All ten elements are gathered, including e10, which no cell of V uses.
        for (int i = 1; i <= 10; i++) Do($"toggle e{i} on");
        Do("press bBack", "press bCheck");
        Assert.StartsWith("Элементы расставлены неправильно", GUI.shown);
        Click(0, 0);
        // While the message is shown, a click leaves the cell unchanged.
        Assert.Null(Cell(0, 0));
        Do("gui Закрыть");
        Fill(true);
        Do("press bCheck");
        // Swapping 1s and 2s misplaces every cell that held them: 9 + 9 = 18.
        Assert.Contains("18 элементов не на своих местах", GUI.shown);
        Do("gui Закрыть", "press bElements", "press bBack");
        Fill(false);
        Do("press bCheck");
        Assert.Contains("ПОЗДРАВЛЯЕМ", GUI.shown);
        Do("gui Закрыть");
        // Eight clicks move (1,0) off its solved element 2.
        Click(1, 0, 8);
        Do("press bCheck");
        Assert.Contains("1 лишних 0 недостает", GUI.shown);
    }

    [Fact]
    public void ArtifactSymbolsAreReplacedByGatheredElementsBeforeTheBoardIsJudged()
    {
        var art = new ArtifactScheme(Board(V));
        for (int b = 1; b <= 9; b++) art.replacment[b] = b - 1;
        Start(true, Record("art", 'A', art));
        Open("art");
        Do("press bElements", "toggle e1 on", "toggle e2 on", "press bBack");
        // Before any click the base-1 cells show its symbol a1.
        Assert.Equal("a1", Cell(0, 0));
        Click(0, 0, 2);
        Assert.All(CellsOf(1), c => Assert.Equal("e2", c));
        Click(0, 0, 2);
        // Two more clicks bring the base to e1, while base 2 at (1,0) keeps a2.
        Assert.Equal(("e1", "a2"), (Cell(0, 0), Cell(1, 0)));
        Do("press bCheck");
        // Bases 2 to 9 still show symbols: 8 unreplaced.
        Assert.Contains("осталось 8 незаменных", GUI.shown);
        Do("gui Закрыть");
        // One click on each remaining base, (1,0) to (8,0), leaves no symbol, so the check judges
        // the elements instead.
        for (int x = 1; x < 9; x++) Click(x, 0);
        Do("press bCheck");
        Assert.Contains("Элементы расставлены неправильно", GUI.shown);
    }

    /*clicks the puzzle's empty cells to V's elements, or to 1 and 2 swapped*/
    private static void Fill(bool swapped)
    {
        // V <= 2 picks exactly the cells Puzzle empties; clicks count up from empty, and 3 - v
        // turns 1 into 2 and 2 into 1.
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
                if (V(x, y) <= 2) Click(x, y, swapped ? 3 - V(x, y) : V(x, y));
    }
}
