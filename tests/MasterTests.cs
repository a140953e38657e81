/*
 * Drives the master-mode scene through typed commands and checks what it shows and stores: the
 * start screen, opening records and new artifacts, how clicks cycle cells, the background
 * generator's results, artifact symbols and the screenshot's shifted controls. Each test builds a
 * fresh scene in its own temp folder, and Start(false) followed by Open re-reads what a save
 * wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MasterTests : SceneTest
{
    [Theory]
    [InlineData(false, "scSchMenu")]
    [InlineData(true, "Login")]
    public void StartShowsOnlyTheScreenOfTheMode(bool player, string screen)
    {
        Start(player);
        // Where(Shown) keeps only names whose GameObject exists, so the assertion also proves the
        // other three screens are absent.
        Assert.Equal(new[] { screen }, new[] { "scScheme", "scSchMenu", "ElementsMenu", "Login" }.Where(Shown));
    }

    [Fact]
    public void MenuOpensARecordOrStartsANewArtifact()
    {
        Start(false, Record("saved", 'C', Puzzle(), Board(V)));
        Do("type iNewName New one", "press bNewArtifact");
        var now = Storage.getInst().now;
        Assert.Equal(("New one", 'A'), (now.name, now.type.type));
        Assert.Equal(new[] { "scScheme" }, new[] { "scScheme", "scSchMenu" }.Where(Shown));
        Open("saved");
        // Same instance, not just equal contents: opening sets now to the record object held in
        // records.
        Assert.Same(Storage.getInst().records["saved"], Storage.getInst().now);
        Assert.True(Shown("scScheme"));
    }

    [Fact]
    public void ClicksSkipElementsOfTheLineRowAndBlockAndCheckJudges()
    {
        // In single only the corner is empty and its line, row and block already hold 2 to 9, so 1
        // is its only choice; broken puts a 2 there, beside the 2 at (1,0).
        var single = Board((x, y) => x + y == 0 ? 0 : V(x, y));
        var broken = Board((x, y) => x + y == 0 ? 2 : V(x, y));
        Start(false, Record("single", 'C', single, Board(V)), Record("broken", 'C', broken, Board(V)));
        // On the new empty board the first click gives e1; each later cell shares the row, the
        // line or the block with (0,0), so 1 is skipped and it lands on e2.
        Do("press bNewScheme", "click 0 0", "click 4 0", "click 0 4", "click 1 1", "press bCheck");
        Assert.Equal(new[] { "e1", "e2", "e2", "e2" }, new[] { Cell(0, 0), Cell(4, 0), Cell(0, 4), Cell(1, 1) });
        Assert.Equal("ok", Label("bCheck"));
        Open("single");
        Click(0, 0);
        Assert.Equal("e1", Cell(0, 0));
        // Every other element is already near the corner, so a second click finds none allowed and
        // empties the cell.
        Click(0, 0);
        Assert.Null(Cell(0, 0));
        Open("broken");
        Do("press bCheck");
        Assert.Equal("invalid", Label("bCheck"));
    }

    [Fact]
    public void GeneratedBoardsBecomeThePlayerAndCorrectSchemesAndAreSaved()
    {
        Start(false, Record("puzzle", 'C', Puzzle(), Board(V)));
        Do("press bNewScheme", "press bSave");
        // A new board saved untouched adds no Noname record.
        Assert.False(Storage.getInst().records.ContainsKey("Noname"));
        // A second Gen press while the search runs cancels it.
        Do("press Gen", "press Gen");
        Assert.Equal("Canceled", Label("Gen"));

        Open("puzzle");
        Do("press Gen");
        // Frames run until the generator thread gets there, for at most 5 seconds.
        void WaitUntil(Func<bool> done)
        {
            // On timeout the loop just ends and the assertion after the wait reports the failure;
            // a frame runs after each sleep so the labels can change.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(10);
                Do("frames 1");
            }
        }
        WaitUntil(() => Label("Gen") == "Done");
        // Two completions found, and the scheme number reads -1 until bNext is pressed.
        Assert.StartsWith("Найдено:2 ", Label("tMessages"));
        Assert.EndsWith("Номер схемы -1", Label("tMessages"));
        // The first bNext shows found board 0 (V) and makes it the player; the second shows board
        // 1, V with 1 and 2 swapped, and makes it the correct one, hence e2 in the corner.
        Do("press bNext", "press bSetPlayer", "press bNext", "press bSetCorrect");
        Assert.Equal("e2", Cell(0, 0));
        Do("press bNext");
        Assert.Equal("e1", Cell(0, 0));
        Do("press bPrev");
        Assert.Equal("e2", Cell(0, 0));
        // bOrig returns to the puzzle, whose corner is empty; bLoadCorrect shows the stored
        // correct board.
        Do("press bOrig");
        Assert.Null(Cell(0, 0));
        Do("press bLoadCorrect");
        Assert.Equal("e2", Cell(0, 0));
        Do("press bOrig");
        Assert.Null(Cell(0, 0));

        // Dropdown index 2 is stored as level 3.
        Do("type iSchemeName Solved", "pick dLevel 2", "press bSave");
        Start(false);
        Open("Solved");
        Assert.Equal("e1", Cell(0, 0));
        Assert.Equal("Solved", GameObject.Find("iSchemeName").GetComponent<InputField>().text);
        Assert.Equal(3, Storage.getInst().now.level);
        Assert.Equal(2, Storage.getInst().now.correct.cells[0]);

        // A new search is stepped through from its own original board, not from the last index.
        int Found() => int.Parse(Label("tMessages").Split(':', ' ')[1]);
        Do("press bMenu", "press bNewScheme", "press Gen");
        // Found splits the message at ':' and ' ', so for the word, a colon and 2 it parses piece
        // [1] as 2.
        WaitUntil(() => Found() >= 2);
        Do("press bNext", "press bNext", "press Gen", "press bMenu", "press bNewScheme", "press Gen");
        WaitUntil(() => Found() >= 2);
        // bSetPlayer before any bNext takes the new search's own empty board, so every player cell
        // stays 0; the last Gen cancels the search still running.
        Do("press bSetPlayer", "press Gen");
        Assert.All(Storage.getInst().now.player.cells, c => Assert.Equal(0, c));
    }

    [Fact]
    public void ArtifactSymbolsCycleOnEveryCellOfABaseAndAreSaved()
    {
        Start(false, Record("art", 'A', new ArtifactScheme(Board(V))));
        Open("art");
        Assert.Equal("Артефакт", Label("bArtifact"));
        // Two clicks on a base cell give the symbol a2 to all nine cells where V is 1.
        Click(0, 0, 2);
        Assert.All(CellsOf(1), c => Assert.Equal("a2", c));
        Do("press bArtifact");
        // bArtifact switches to the scheme view, where the same cell shows its element.
        Assert.Equal(("Схема", "e1"), (Label("bArtifact"), Cell(0, 0)));
        Do("press bArtifact", "press bSetPlayer", "press bSave");

        Start(false);
        Open("art");
        Assert.All(CellsOf(1), c => Assert.Equal("a2", c));
        // Two saved clicks plus seven reach a9; one more wraps to the plain element e1.
        Click(0, 0, 7);
        Assert.Equal("a9", Cell(0, 0));
        Click(0, 0);
        Assert.Equal("e1", Cell(0, 0));
    }

    [Fact]
    public void ScreenshotMovesTheControlsAwayForTwoFrames()
    {
        Start(false);
        Do("press bNewScheme", "type iSchemeName shot test");
        var moved = new[] { "bCheck", "tMessages" }.Select(n => (RectTransform)GameObject.Find(n).transform).ToList();
        var y = moved.Select(t => t.anchoredPosition.y).ToList();
        Do("press dScreenShot");
        // Both controls are raised by 1000 and the image is named after the scheme name with
        // _player.
        Assert.Equal(y.Select(v => v + 1000), moved.Select(t => t.anchoredPosition.y));
        Assert.True(File.Exists("screenshots/shot test_player.png"));
        File.Delete("screenshots/shot test_player.png");
        // One more frame puts them back.
        Engine.Frame();
        Assert.Equal(y, moved.Select(t => t.anchoredPosition.y));
    }

}
