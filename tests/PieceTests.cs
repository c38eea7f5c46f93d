/*
 * Tests of the falling piece under touch input: dragging and its limits, tap to rotate with its
 * push back from the wall and its undoing, the ghost, landing into the grid, and the floor.
 * Touches are sent through Run as screen positions, and the results are checked through the
 * rounded cells of the piece.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PieceTests : GameTest
{
    static GameObject Ghost => GameObject.FindGameObjectWithTag("currentGhost");

    [Fact]
    public void DragMovesThePieceInsideTheFieldAndReleaseOverBlocksDropsItAtTheGhostNotIntoAHole()
    {
        Tetronimo piece = Play(2);
        // Rows 0, 1, 4 and 5 are full but for column 9, while rows 2 and 3 stay empty, which
        // leaves a hole under the stack that the drop must not reach.
        Rows(0, 1, 9);
        Rows(4, 5, 9);
        Run("touch began 5 20", "touch moved 9 20");
        Assert.Equal(new float[] { 5, 6, 7, 8 }, Cells(piece).Select(c => c.x));

        Run("touch moved 20 20");
        // Dragged farther right, the piece stops with its last cell in column 9.
        Assert.Equal(9, Cells(piece).Max(c => c.x));

        Run("touch moved 20 -10");
        Assert.True(piece.OnOtherTetronimo());
        var ghost = Cells(Ghost.transform);
        // Released over the blocks, the piece lands where the ghost showed, at row 6 on top of row
        // 5.
        Run("touch ended 20 -10");
        Assert.False(piece.enabled);
        Assert.Equal(ghost, Cells(piece));
        Assert.All(Cells(piece), c => Assert.Equal(6, c.y));
    }

    [Fact]
    public void TapRotatesThePiece()
    {
        Tetronimo piece = Play(2);
        Run("touch began 5 20", "touch ended 5 20");
        Assert.Equal(90, piece.transform.rotation.eulerAngles.z);
        // A tap turns this flat piece upright into one column.
        Assert.Single(Cells(piece).Select(c => c.x).Distinct());
    }

    [Fact]
    public void TapByTheWallPushesTheTurnedPieceBackIn()
    {
        Tetronimo piece = Play(7);
        Run("touch began 5 20", "touch moved 0 20", "touch ended 0 20");
        Assert.All(Cells(piece), c => Assert.Equal(0, c.x));
        Wait(0.5f);

        // Turning back by the wall would leave the field, so the piece is pushed in to columns 0
        // to 3.
        Run("touch began 0 20", "touch ended 0 20");
        Assert.Equal(0, piece.transform.rotation.eulerAngles.z);
        Assert.Equal(new float[] { 0, 1, 2, 3 }, Cells(piece).Select(c => c.x));
    }

    [Fact]
    public void TapIsUndoneWhenTheTurnedPieceWouldOverlapLandedBlocks()
    {
        Tetronimo piece = Play(2);
        Run("touch began 5 20", "touch moved 5 15", "touch ended 5 15");
        int y = (int)piece.transform.position.y;
        // This cube fills cells that the turned piece would need.
        Block("TetronimoCube", 2, y + 2);
        Wait(0.5f);

        Run("touch began 5 20", "touch ended 5 20");
        Assert.Equal(0, piece.transform.rotation.eulerAngles.z);
        Assert.Equal(new float[] { 1, 2, 3, 4 }, Cells(piece).Select(c => c.x));
    }

    [Fact]
    public void TapThatTurnsThePieceThroughTheFloorIsUndoneAndLandsItOnce()
    {
        Tetronimo piece = Play(2);
        int y = (int)Mathf.Round(21 - piece.transform.position.y);
        Run("touch began 5 20", "touch moved 5 " + y, "touch ended 5 " + y);
        // The drag leaves the piece at 0.95, just above row 0, so turning it would go through the
        // floor.
        Assert.Equal(0.95f, piece.transform.position.y, 3);

        Run("touch began 5 20", "touch ended 5 20");
        Wait(1);
        Assert.False(piece.enabled);
        // The score of 10 shows that the piece landed only once, unturned, in row 0.
        Assert.Equal(10, Globals.currentScore);
        Assert.All(piece.transform.Cast<Transform>(), m => Assert.Equal(0, m.rotation.eulerAngles.z));
        Assert.All(piece.transform.Cast<Transform>(), m => Assert.Same(m, Game.grid[(int)m.position.x, 0]));
    }

    [Fact]
    public void ADragBroughtBackToWhereItBeganDropsThePieceAndItFallsOn()
    {
        Tetronimo piece = Play(2);
        Run("touch began 5 20", "touch moved 7 20", "touch moved 5 20", "touch ended 5 20");
        float y = piece.transform.position.y;
        Wait(1);
        Assert.True(piece.transform.position.y < y);
    }

    [Fact]
    public void GhostRestsOnTheLowestFreePlaceAndFollowsThePiece()
    {
        Tetronimo piece = Play(2);
        // Rows 0 to 2 fill columns 4 to 9, so over them the ghost rests at row 3, and over columns
        // 0 to 3 it rests at row 0.
        Rows(0, 2, 0, 1, 2, 3);
        Run("touch began 5 20", "touch moved 6 20");
        Assert.Equal(Cells(piece).Select(c => c.x), Cells(Ghost.transform).Select(c => c.x));
        Assert.All(Cells(Ghost.transform), c => Assert.Equal(3, c.y));

        Run("touch moved 4 20");
        Assert.Equal(new float[] { 0, 1, 2, 3 }, Cells(Ghost.transform).Select(c => c.x));
        Assert.All(Cells(Ghost.transform), c => Assert.Equal(0, c.y));
    }

    [Fact]
    public void LandingWritesThePieceIntoTheGridScoresAndAfterThreeATrioIsOffered()
    {
        Tetronimo piece = Play(2);
        WaitUntil(() => !piece.enabled);
        Assert.All(piece.transform.Cast<Transform>(), m => Assert.Same(m, Game.grid[(int)m.position.x, (int)m.position.y]));
        Assert.All(Cells(piece), c => Assert.Equal(0, c.y));
        Assert.Equal(10, Globals.currentScore);

        WaitUntil(() => Globals.currentScore == 30);
        // Each landing gives 10, so 30 means three landings, after which a new trio of three
        // appears.
        WaitUntil(() => Pieces().Count(p => p.tag == "Tetronimo") == 3, 2);
    }

    [Fact]
    public void ALandingInsideBlocksIsLiftedOutOfThem()
    {
        Tetronimo piece = Play(2);
        WaitUntil(() => piece.transform.position.y < 15);
        // The piece is already below row 15 when rows up to 17 fill, and it is lifted out to land
        // at row 18.
        Rows(0, 17, 0);
        WaitUntil(() => !piece.enabled, 1);
        Assert.All(Cells(piece), c => Assert.Equal(18, c.y));
    }

    [Fact]
    public void APieceHeldWhileTheFloorRisesUnderItLandsOnTheFloor()
    {
        Tetronimo piece = Play(2);
        Run("touch began 5 20", "touch moved 5 -30");
        // The piece is held at the floor while the floor rises to 2, then lands on it.
        WaitUntil(() => Globals.FloorY == 2, 40);
        Run("touch ended 5 -30");
        Assert.False(piece.enabled);
        Assert.All(Cells(piece), c => Assert.Equal(2, c.y));
    }

    [Fact]
    public void ADragBelowTheFloorIsHeldAtItAndLandsThere()
    {
        Tetronimo piece = Play(2);
        Run("touch began 5 20", "touch moved 5 -30");
        Assert.All(Cells(piece), c => Assert.Equal(0, c.y));
        Run("touch moved 5 80");
        // Dragged high, the piece stops at position 22.
        Assert.Equal(22, piece.transform.position.y);
        Run("touch moved 5 -30", "touch ended 5 -30");
        Assert.False(piece.enabled);
        Assert.All(Cells(piece), c => Assert.Equal(0, c.y));
    }
}
