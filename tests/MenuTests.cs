/*
 * Plays the example's menu scenes frame by frame through Play, whose Do runs "wait" and "click"
 * commands and returns the printed lines, each starting with its frame number. Shows reads what a
 * named object draws. Some tests set Game_Main's static fields before Begin, and others check them
 * afterwards.
 */
using System;
using UnityEngine;
using Xunit;

// The logo, the title, the sound test, stage and character select, and the result, played
// through the example with taps at the buttons' places.
public class MenuTests
{
    [Fact]
    public void TheLogoFadesInAndOutThenGivesWayToTheTitle()
    {
        Play.Begin("logo");
        Play.Do("wait 40");
        Assert.False(FadeChange.isFadeIn);
        Assert.Equal("fade (0,0,0,0)", Play.Shows("FadeChange"));

        // Begin, 40 frames and 199 more reach frame 239 with no scene change, so the two further
        // frames are 240 and 241.
        Assert.DoesNotContain("scene", Play.Do("wait 199"));
        Assert.False(FadeChange.isFadeOut);
        Assert.Equal("fade (0,0,0,1)", Play.Shows("FadeChange"));
        Assert.Equal("240 scene title\n241 bgm bgm00\n", Play.Do("wait 2"));
        // The expected year comes from the clock, so the test keeps passing in later years.
        Assert.Equal("\"(C) Sample Studio 2018-" + DateTime.Now.Year + "\"", Play.Shows("Copyright"));
    }

    [Fact]
    public void TitleStartLeadsToStageSelectWithTheMusicKept()
    {
        Play.Begin("title");
        Play.Do("wait 1");
        // This tap and 200 frames print nothing, so the later output comes only from the start
        // tap.
        Assert.Equal("", Play.Do("click 120 300", "wait 200"));

        string printed = Play.Do("click 120 140", "wait 110");
        Assert.Contains(" se se01\n", printed);
        Assert.Contains(" scene ssel\n", printed);
        // No bgm line between the title and stage select means the title music keeps playing.
        Assert.DoesNotContain("bgm", printed);
    }

    [Fact]
    public void SoundTestLeadsThereWithTheMusicStopped()
    {
        Play.Begin("title");
        Play.Do("wait 1");

        string printed = Play.Do("click 120 90", "wait 106");
        // The sound test prints a second stop one frame after its scene starts.
        Assert.EndsWith(" se se01\n107 bgm stop\n107 scene stest\n108 bgm stop\n", printed);
        Assert.Equal("\"SOUND TEST\"", Play.Shows("CharParent_STestNC"));
        Assert.Equal("\"BGM\" (0.5,0.5,0.75,1)", Play.Shows("CharParent_BGMNC"));
        Assert.Equal("\"SE\" (0.75,0.5,0.5,1)", Play.Shows("CharParent_SENC"));
        Assert.Equal("\"00\"", Play.Shows("CharParent_BGMTrack"));
        Assert.Equal("\"00\"", Play.Shows("CharParent_SETrack"));
    }

    [Fact]
    public void SoundTestStepsBothWaysWithWrapRoundPlaysAndLeadsBack()
    {
        Play.Begin("stest");
        Play.Do("wait 1");

        // Stepping left from 00 wraps to 13.
        Assert.Equal("", Play.Do("click 48 260"));
        Assert.Equal("\"13\"", Play.Shows("CharParent_BGMTrack"));
        // Track 13 plays bgm12, 00 plays nothing, and 01 plays bgm00: displayed n plays bgm n-1.
        Assert.EndsWith(" bgm bgm12\n", Play.Do("click 120 260"));
        Play.Do("click 192 260");
        Assert.Equal("\"00\"", Play.Shows("CharParent_BGMTrack"));
        Assert.EndsWith(" bgm stop\n", Play.Do("click 120 260"));
        Play.Do("click 192 260");
        Assert.EndsWith(" bgm bgm00\n", Play.Do("click 120 260"));

        Play.Do("click 48 160");
        Assert.Equal("\"13\"", Play.Shows("CharParent_SETrack"));
        // The SE number plays unshifted: 13 plays se13.
        Assert.EndsWith(" se se13\n", Play.Do("click 120 160"));
        Play.Do("click 192 160");
        Assert.Equal("\"00\"", Play.Shows("CharParent_SETrack"));

        string printed = Play.Do("click 120 40", "wait 106");
        // The absolute frame depends on everything before it, so the expected numbers come from
        // Time.frameCount. The scene change is on the second-to-last frame and the music on the
        // last.
        Assert.EndsWith(" bgm stop\n" + (Time.frameCount - 1) + " scene title\n" + Time.frameCount + " bgm bgm00\n", printed);
    }

    [Fact]
    public void StageSelectStepsTheStagesAndKeepsTheCharacterChoice()
    {
        // The engine's state is static and shared between tests, so the stage and characters are
        // reset before the scene starts.
        Game_Main.stage = 0;
        Game_Main.charap = new bool[4];
        Play.Begin("ssel");
        Play.Do("wait 1");
        Assert.Equal("\"STAGE\"", Play.Shows("CharParent_StageNC"));
        Assert.Equal("\"CHARACTER\"", Play.Shows("CharParent_CharaNC"));
        Assert.StartsWith("\n33 33 33 33 33 33 33 33 33 33 0 0 0 0 0 34 34", Play.Shows("BGParent_StageSel"));
        Transform strip = GameObject.Find("BGParent_StageSel").transform;
        // Each stage moves the strip 2.4 left. Stage 7 sits at -0.80 - 7 × 2.4 = -17.60, and stage
        // 1 at -3.20.
        Assert.Equal(-0.80f, strip.position.x, 3);

        Play.Do("click 20 280");
        Assert.Equal(7, Game_Main.stage);
        Assert.Equal(-17.60f, strip.position.x, 3);
        Play.Do("click 220 280");
        Assert.Equal(0, Game_Main.stage);
        Assert.Equal(-0.80f, strip.position.x, 3);
        Play.Do("click 220 280");
        Assert.Equal(-3.20f, strip.position.x, 3);

        // Left, right, left on this row leaves only slot 3 set.
        Play.Do("click 30 170", "click 210 170", "click 30 170");
        Assert.Equal(new[] { false, false, false, true }, Game_Main.charap);
        Assert.Equal("human", Play.Shows("CharaP_0"));
        Assert.Equal("computer", Play.Shows("CharaP_3"));

        // Going to the title and back keeps stage 1 and the character choice, and no music line is
        // printed.
        string printed = Play.Do("click 70 40", "wait 110", "click 120 140", "wait 110");
        Assert.DoesNotContain("bgm", printed);
        Assert.Contains(" scene title\n", printed);
        Assert.EndsWith(" scene ssel\n", printed);
        Assert.Equal("computer", Play.Shows("CharaP_3"));
        Assert.Equal("human", Play.Shows("CharaP_2"));
        Assert.Equal(1, Game_Main.stage);
    }

    [Fact]
    public void TheResultPutsEachRankOnItsRendererAndLeadsToTheTitle()
    {
        Game_Main.charag = new[] { 2, 4, 1, 3 };
        Play.Begin("result");
        Assert.EndsWith(" bgm bgm12\n", Play.Do("wait 1"));
        Assert.Equal("\"RESULT\"", Play.Shows("CharParent_ResultNC"));
        Assert.Equal("\n0 0 0 65 65 65 0 0 0\n66 66 66 65 65 65 0 0 0\n66 66 66 65 65 65 67 67 67\n66 66 66 65 65 65 67 67 67", Play.Shows("BGParent_Podium"));
        // A character ranked r goes on Chara_(r-1). Character 2 is ranked 1, so it shows on
        // Chara_0. Last place, character 1, shows frame 2.
        Assert.Equal(new[] { "chara2_0", "chara0_0", "chara3_0", "chara1_2" }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => Play.Shows("Chara_" + i)));

        Play.Do("wait 29");
        // After 29 frames, every renderer except last place moves to frame 1.
        Assert.Equal(new[] { "chara2_1", "chara0_1", "chara3_1", "chara1_2" }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => Play.Shows("Chara_" + i)));
        Play.Do("wait 14");
        // Fourteen frames later Chara_0 is 15 steps of 0.03 above its base. Sixteen frames after
        // that it is back at base on frame 0.
        Assert.Equal(-0.08f + 15 * 0.03f, GameObject.Find("Chara_0").transform.position.y, 3);
        Play.Do("wait 16");
        Assert.Equal(-0.08f, GameObject.Find("Chara_0").transform.position.y, 3);
        Assert.Equal("chara2_0", Play.Shows("Chara_0"));

        string printed = Play.Do("click 120 40", "wait 106");
        Assert.Contains(" se se02\n", printed);
        Assert.EndsWith(" bgm stop\n" + (Time.frameCount - 1) + " scene title\n" + Time.frameCount + " bgm bgm00\n", printed);
    }
}
