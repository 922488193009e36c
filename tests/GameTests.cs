/*
 * Drives the board game through the example player, with Game_Main's state set directly in static
 * fields. Game sets the stage and the player kinds before Begin builds the game scene, then runs
 * one frame with "wait 1" so the scene's scripts have had Start. Roll and Spin set player 0's
 * square and the turn fields, then wait with Play.Until for the turn or the effect to end. Whole
 * games are checked by what the labels show and what gets printed. Single rules are checked by the
 * square a player ends on. Every test sets the static state again before Begin, because nothing
 * else resets it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The board game: whole games through the example, then the rules of each square, the roulette
// and the die, on the stages' own boards.
public class GameTests
{
    // The game scene of a stage, its Start run, with four computer players or a human first.
    private static void Game(int stage, bool human = false)
    {
        Game_Main.stage = stage;
        // An entry of true marks a computer player, so only player 0 can be human.
        Game_Main.charap = new[] { !human, true, true, true };
        Play.Begin("game");
        Play.Do("wait 1");
    }

    // The first square after the start with this code.
    private static int Square(int code)
    {
        int i = 1;
        // Starts at 1 to pass over the start square, which the last test expects to have code 25
        // on every board; a code that no later square has runs past the board and throws.
        while (Game_Main.mapp[i, 2] != code)
            i++;
        return i;
    }

    // Player 0 on square from moves steps squares by the die; runs until the turn has passed.
    private static void Roll(int from, int steps)
    {
        Game_Main.charam[0] = from;
        Game_Main.turn = 0;
        // The die is stored as its face less one, so a roll of one step sets 0.
        Game_Main.dice = steps - 1;
        Game_Main.gamef = 1;
        Game_Main.gamec = 1;
        Play.Until(() => Game_Main.turn != 0);
    }

    // Player 0 on square from has the roulette stop at outcome n; runs until its effect is over.
    private static void Spin(int from, int n)
    {
        Game_Main.charam[0] = from;
        Game_Main.turn = 0;
        Game_Main.rultn = n;
        Game_Main.gamef = 4;
        Game_Main.gamec = 1;
        Play.Until(() => Game_Main.turn != 0 || Game_Main.gamef == 1);
    }

    [Fact]
    public void FourComputersPlayFromStageSelectToTheResult()
    {
        Game_Main.stage = 2;
        Game_Main.charap = new[] { true, true, true, true };
        Play.Begin("ssel");
        // Frames count from 0 after Begin, so "wait 1", the click frame and "wait 106" end on
        // frame 108. The game scene is printed at frame 107, when Button_Start's click led to
        // LoadLevel. Its music starts at 108, the frame after, when the new scripts get Start.
        Assert.EndsWith(" bgm stop\n107 scene game\n108 bgm bgm03\n", Play.Do("wait 1", "click 170 40", "wait 106"));
        Assert.Equal("\"000ﾏｽ\" (0.625,1,1,1)", Play.Shows("CharParent_MCount_0"));
        Assert.Equal("\"000ﾏｽ\" (1,0.625,1,1)", Play.Shows("CharParent_MCount_3"));

        string countdown = "";
        // A label stays shown over many frames, so each countdown text is added once; the loop
        // ends when the result scene's controller exists.
        Play.Until(() => {
            if (GameObject.Find("Result_ButtonCtrl") != null)
                return true;
            string shown = Play.Shows("CharParent_CountD") ?? "";
            if (shown != "" && !countdown.EndsWith(shown))
                countdown += shown;
            return false;
        });
        Assert.StartsWith("\"3\" (0.875,0.875,0.25,1)\"2\" (0.875,0.875,0.25,1)\"1\" (0.875,0.875,0.25,1)\"START!\"", countdown);
        Assert.EndsWith("\"GAME SET\" (0.875,0.875,0.25,1)", countdown);
        // Every rank from 1 to 4 is handed out exactly once.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Game_Main.charag.OrderBy(rank => rank));
    }

    [Fact]
    public void PauseHaltsTheGameResumeGoesOnAndQuitLeadsToTheTitle()
    {
        Game(0);
        Play.Do("wait 100");
        Assert.Null(GameObject.Find("Button_Resume"));

        Play.Do("click 212 16");
        int halted = Game_Main.gamec;
        Play.Do("wait 50");
        Assert.Equal(halted, Game_Main.gamec);
        Assert.Equal("Button_Quit", Play.Shows("Button_Quit"));
        // The click on Button_Resume and the five waits make six frames, and gamec is expected to
        // drop by six, one a frame.
        Play.Do("click 120 240", "wait 5");
        Assert.Equal(halted - 6, Game_Main.gamec);
        Assert.Null(GameObject.Find("Button_Quit"));

        // The Pause key halts the game as the button does; the click at (120,160) then hits
        // Button_Quit.
        Play.Do("press Pause");
        Assert.True(Game_Main.pausef);
        string printed = Play.Do("click 120 160", "wait 30");
        Assert.Contains(" se se02\n", printed);
        Assert.Contains(" bgm stop\n", printed);
        Assert.Contains(" scene title\n", printed);
        Assert.EndsWith(" bgm bgm00\n", printed);
    }

    [Fact]
    public void EachSquareActsOnThePlayerThatLandsThere()
    {
        Game(0);
        int advance = Square(2);
        Roll(advance - 1, 1);
        // A code-2 square reached with one step from the square before is expected to carry the
        // player two squares further, and the label reads the square in three digits.
        Assert.Equal(advance + 2, Game_Main.charam[0]);
        Assert.Equal("\"" + (advance + 2).ToString("D3") + "ﾏｽ\" (0.625,1,1,1)", Play.Shows("CharParent_MCount_0"));

        int back = Square(12);
        Roll(back - 2, 2);
        // A code-12 square reached with two steps is expected to leave the player back on the
        // square it rolled from.
        Assert.Equal(back - 2, Game_Main.charam[0]);

        int stop = Square(25);
        Roll(stop - 2, 6);
        // A roll of six from two squares before a code-25 square is expected to stop on that
        // square.
        Assert.Equal(stop, Game_Main.charam[0]);

        // With player 1 already ranked 1, a roll of three from two squares before the end
        // overshoots by one. The player is expected to stop on the last square with rank 2, and
        // the turn goes to player 2.
        Game_Main.charag[1] = 1;
        Roll(Game_Main.mapl - 2, 3);
        Assert.Equal(Game_Main.mapl - 1, Game_Main.charam[0]);
        Assert.Equal(2, Game_Main.charag[0]);
        Assert.Equal(2, Game_Main.turn);
        Assert.Equal("\"ｺﾞｰﾙ!\" (0.625,1,1,1)", Play.Shows("CharParent_MCount_0"));
        Assert.Equal(GameObject.Find("Chara_0").transform.position.y, GameObject.Find("Flag_1").transform.position.y);
    }

    [Fact]
    public void ARestSquareTakesThatPlayersNextTurns()
    {
        Game(0);
        int rest = Square(22);
        Roll(rest - 1, 1);
        Assert.Equal(2, Game_Main.charaw[0]);
        Assert.Equal("chara0_2", Play.Shows("Chara_0"));

        int rested = 0;
        Play.Until(() => {
            // Each time player 0's turn reaches this state counts as one rested turn; two are
            // expected for charaw 2 before player 0 rolls again.
            if (Game_Main.turn == 0 && Game_Main.gamef == 2 && Game_Main.gamec == 3 * 10 + 2)
                rested++;
            return Game_Main.turn == 0 && Game_Main.gamef == 1;
        });
        Assert.Equal(2, rested);
        Assert.Equal("chara0_0", Play.Shows("Chara_0"));
    }

    [Fact]
    public void TheRouletteAdvancesSendsBackRestsRollsAgainSwapsAndSendsToTheStart()
    {
        Game(0);
        int from = 3;
        // Expected roulette outcomes from square 3: 0 moves 3 on, 1 moves 3 back, 2 gives one
        // rest, 3 keeps the turn and the square, 4 moves 10 on, 7 swaps squares with player 2, and
        // 9 sends the player to square 0.
        Spin(from, 0);
        Assert.Equal(from + 3, Game_Main.charam[0]);
        Spin(from, 1);
        Assert.Equal(from - 3, Game_Main.charam[0]);
        Spin(from, 2);
        Assert.Equal(1, Game_Main.charaw[0]);
        Game_Main.charaw[0] = 0;
        Spin(from, 3);
        Assert.Equal(0, Game_Main.turn);
        Assert.Equal(from, Game_Main.charam[0]);
        Spin(from, 4);
        Assert.Equal(from + 10, Game_Main.charam[0]);
        Game_Main.charam[2] = 5;
        Spin(from, 5 + 2);
        Assert.Equal(5, Game_Main.charam[0]);
        Assert.Equal(from, Game_Main.charam[2]);
        Spin(Square(25), 9);
        Assert.Equal(0, Game_Main.charam[0]);
    }

    [Fact]
    public void AHumansDieRollsUntilATapOnNoButtonOrTheStopKey()
    {
        Game(0, true);
        Game_Main.gamef = 1;
        // Here gamec starts at 3 x 25 + 3 = 78. After 300 frames and two taps on the pause button
        // it is expected at 76; a tap on bare screen at (120,300) then plays se01 and brings it to
        // 75.
        Game_Main.gamec = 3 * 25 + 3;
        Play.Do("wait 300", "click 212 16", "click 212 16");
        Assert.Equal(3 * 25 + 1, Game_Main.gamec);
        Assert.EndsWith(" se se01\n", Play.Do("click 120 300"));
        Assert.Equal(3 * 25, Game_Main.gamec);

        Game_Main.gamec = 3 * 25 + 1;
        // The Stop key is expected to end the roll from 76 just as the tap does.
        Play.Do("wait 300", "press Stop");
        Assert.Equal(3 * 25, Game_Main.gamec);
    }

    [Fact]
    public void EveryStagesBoardStartsOnAStopSquareAndEndsOnTheGoal()
    {
        for (int stage = 0; stage < 8; stage++) {
            Game(stage);
            int[] codes = Enumerable.Range(0, Game_Main.mapl).Select(i => Game_Main.mapp[i, 2]).ToArray();
            Assert.Equal(25, codes[0]);
            Assert.Equal(26, codes[codes.Length - 1]);
            Assert.Equal(1, codes.Count(code => code == 26));
            // Each kind of code must appear on some square after the start: 0, 1 to 10, 11 to 20,
            // 21 to 23, 24 and 25.
            Assert.All(new Func<int, bool>[] { c => c == 0, c => 1 <= c && c < 11, c => 11 <= c && c < 21, c => 21 <= c && c < 24, c => c == 24, c => c == 25 },
                kind => Assert.Contains(codes.Skip(1), code => kind(code)));
            Assert.True(Game_Main.fldw >= 15 && Game_Main.fldh >= 25);
            // The shown grid starts with a newline and prints its top row first, so board row y is
            // rows[fldh - 1 - y].
            string[] rows = Play.Shows("BGParent_Main").Substring(1).Split('\n');
            for (int i = 0; i < Game_Main.mapl; i++) {
                int x = Game_Main.mapp[i, 0], y = Game_Main.mapp[i, 1];
                Assert.InRange(x, 0, Game_Main.fldw - 1);
                Assert.InRange(y, 0, Game_Main.fldh - 1);
                if (i > 0)
                    Assert.Equal(1, Math.Abs(x - Game_Main.mapp[i - 1, 0]) + Math.Abs(y - Game_Main.mapp[i - 1, 1]));
                if (codes[i] < 25)
                    Assert.NotEqual(rows[Game_Main.fldh - 1 - y].Split(' ')[x], Game_Main.fld[y * Game_Main.fldw + x].ToString());
            }
        }
    }
}
