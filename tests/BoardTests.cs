/*
 * Tests of the board: line clears with their score and combo text, the floor that rises under the
 * stack, game over and revive, and the pool that emptied pieces return to. Stacks are built by the
 * GameTest helpers, which write blocks straight into Game.grid. Frames then run, and the grid, the
 * globals and the canvas are checked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BoardTests : GameTest
{
    [Theory]
    [InlineData(1, 100, "+100")]
    [InlineData(2, 300, "AWESOME! x2 \n +300")]
    [InlineData(3, 700, "CONBO! x3 \n +700")]
    [InlineData(4, 1500, "MASTER! x4 \n +1500")]
    public void FullRowsClearForTheirScoreAndTheRowsAboveMoveDown(int lines, int score, string combo)
    {
        Tetronimo piece = Play(7);
        // Rows 0 to lines-1 lack only column 5, and rows lines to 3 also lack column 4, so the
        // piece must fill column 5 and completes exactly lines rows; with 2, rows 0 and 1 clear
        // while rows 2 and 3 stay.
        Rows(0, lines - 1, 5);
        Rows(lines, 3, 4, 5);
        // This block in row 4 covers column 0 and drops by lines rows, to row 2 when lines is 2.
        Block("TetronimoLong", 1, 4);
        WaitUntil(() => !piece.enabled);
        Wait(1);

        // The landing adds 10 on top of the clear, so 2 lines give 310.
        Assert.Equal(10 + score, Globals.currentScore);
        Assert.True(Link.CanvasUI_.ComboText.activeSelf);
        Assert.Equal(combo, Link.CanvasUI_.ComboText.GetComponent<Text>().text);
        Assert.True(Filled(0, 4 - lines));
        Assert.False(Filled(0, 4));
        Assert.Equal(4 - lines, Game.grid[0, 4 - lines].position.y);
    }

    [Fact]
    public void TheFloorRisesTwoRowsWithTheStackAndAClearedLineLowersItByOne()
    {
        Tetronimo piece = Play(2);
        WaitUntil(() => !piece.enabled);
        // With no clear the floor reaches row 2, and the landed piece rides up with it to row 2 of
        // the grid.
        WaitUntil(() => Globals.FloorY == 2, 40);
        Assert.Equal(2, Link.Game_.Floor.transform.position.y);
        Assert.All(Cells(piece), c => Assert.Equal(2, c.y));
        Assert.All(Cells(piece), c => Assert.True(Filled((int)c.x, 2)));

        Transform ghost = GameObject.FindGameObjectWithTag("currentGhost").transform;
        int bottom = (int)Cells(ghost).Min(c => c.y);
        // Row bottom is filled everywhere but under the ghost's lowest cells, so the landing
        // completes it.
        Rows(bottom, bottom, Cells(ghost).Where(c => c.y == bottom).Select(c => (int)c.x).ToArray());
        WaitUntil(() => Globals.FloorY == 1, 20);
        Assert.Equal(1, Link.Game_.Floor.transform.position.y);
    }

    [Theory]
    [InlineData("", "10", "NEW RECORD!")]
    [InlineData("bestScore=1000", "1000", "10")]
    public void ALandingAboveRow20EndsTheGame(string prefs, string best, string current)
    {
        Restart(prefs);
        Tetronimo piece = Play(2);
        // Column 0 is open in rows 0 to 20, so this piece stops above row 20.
        Rows(0, 20, 0);
        WaitUntil(() => Link.CanvasUI_.GameOver.activeSelf);

        // With no saved best, the 10 becomes the best and NEW RECORD! shows; a saved 1000 stays
        // best. In both cases the best is written to the prefs.
        Assert.Equal(best, Link.CanvasUI_.GameOverTextBest.text);
        Assert.Equal(current, Link.CanvasUI_.GameOverTextCurrent.text);
        Assert.Contains("bestScore=" + best, Prefs);
        // Here the rewarded video is not offered, and the shop button shows greyed and opens
        // nothing.
        Assert.False(Link.CanvasUI_.RewardedVideoButton.activeSelf);
        Assert.True(Link.CanvasUI_.ShopButton.activeSelf);
        Assert.Equal("ButtonOff", Link.CanvasUI_.ShopButton.GetComponent<Image>().sprite.name);
        Run("press GameOverShop");
        Assert.False(Panel("Shop").activeSelf);

        Run("press GameOverMenu", "wait 1");
        Assert.True(Panel("Menu").activeSelf);
        Assert.True(Globals.OnMenu);
    }

    [Fact]
    public void ReviveAfterTheRewardedVideoBringsTheFloorDownAndPlayGoesOn()
    {
        Play(2);
        WaitUntil(() => Globals.FloorY == 2, 40);
        // Rows 2 to 20 sit on the risen floor; this time the video is offered instead of the shop.
        Rows(2, 20, 0);
        WaitUntil(() => Link.CanvasUI_.GameOver.activeSelf);
        Assert.True(Link.CanvasUI_.RewardedVideoButton.activeSelf);
        Assert.False(Link.CanvasUI_.ShopButton.activeSelf);

        Run("press Revive");
        Assert.Contains("ad shown: rewarded video", Printed.ToString());
        // The stack comes down with the floor, so the block in column 1 of row 2 is now in row 0.
        WaitUntil(() => Globals.FloorY == 0, 2);
        Assert.Equal(0, Link.Game_.Floor.transform.position.y);
        Assert.True(Filled(1, 0));
        Wait(0.5f);
        float y = Falling.transform.position.y;
        Wait(0.5f);
        Assert.True(Falling.transform.position.y < y);
    }

    [Fact]
    public void APieceWhoseMinosAreAllClearedGoesBackToThePool()
    {
        Tetronimo piece = Play(7);
        // The piece completes row 0, which holds the whole long block, so the emptied piece is
        // turned off with its minos switched back on and is then handed out again by the pool.
        Tetronimo cleared = Block("TetronimoLong", 1, 0);
        Rows(0, 0, 5);
        WaitUntil(() => !piece.enabled);
        WaitUntil(() => !cleared.gameObject.activeSelf, 2);
        Assert.All(cleared.transform.Cast<Transform>(), m => Assert.True(m.gameObject.activeSelf));
        Assert.Same(cleared.gameObject, PoolManager.GetObject("TetronimoLong", Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void WhenThePoolRunsOutANewPieceIsMadeFromThePrefabNotFromAUsedOne()
    {
        // Every piece of the shape in use, one mino cleared and one moved by the rows.
        Transform pool = SceneManager.GetActiveScene().GetRootGameObjects().First(r => r.name == "Pool").transform;
        // An active pooled piece counts as in use, so GetObject has to build a fresh one that
        // keeps the shape's own mino layout.
        foreach (Transform used in pool.Cast<Transform>().Where(p => p.name == "TetronimoLR"))
        {
            used.gameObject.SetActive(true);
            used.GetChild(0).gameObject.SetActive(false);
            used.GetChild(3).position += new Vector3(0, 3, 0);
        }

        Transform made = PoolManager.GetObject("TetronimoLR", new Vector3(4, 10), Quaternion.identity).transform;
        Assert.All(made.Cast<Transform>(), m => Assert.True(m.gameObject.activeSelf));
        Assert.Equal(new[] { (-1f, 0f), (0f, 0f), (1f, 0f), (1f, 1f) }, made.Cast<Transform>().Select(m => (m.localPosition.x, m.localPosition.y)));
    }

    [Fact]
    public void RowRules()
    {
        Game game = Link.Game_;
        Rows(0, 1);
        Rows(2, 2, 5);
        Assert.True(game.IsFullRowAt(1));
        Assert.False(game.IsFullRowAt(2));

        // Both full rows are taken out, and row 2, open at column 5, drops to row 0.
        game.DeleteRow();
        Assert.True(Filled(0, 0));
        Assert.False(Filled(5, 0));
        Assert.False(Filled(0, 1));
        Assert.Equal(0, Game.grid[0, 0].position.y);

        // That row is then lifted by two.
        game.MoveAllRowsUp();
        Assert.True(Filled(0, 2));
        Assert.False(Filled(0, 0));
        Assert.Equal(2, Game.grid[0, 2].position.y);

        Assert.False(game.CheckIsAboveGrid(Block("TetronimoLong", 1, 20)));
        Assert.True(game.CheckIsAboveGrid(Block("TetronimoCube", 5, 20)));
    }
}
