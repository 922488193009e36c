/*
 * Checks CSVReader, BGParent and CharParent on their own. The grid and the label come from the
 * result scene, and the tests read what they show through Play.Shows.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The rules of the project's own classes that every scene rests on.
public class ClassTests
{
    [Fact]
    public void OneReaderKeepsOnlyTheLastFilesRowsAndNoEmptyRow()
    {
        CSVReader reader = new CSVReader();
        reader.CSVRead("Stages/f1");
        reader.CSVRead("Stages/m2");

        // Expects one row for each line of m2.csv, none left over from f1, and three fields in
        // every row.
        Assert.Equal(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Stages/m2.csv")).Length, reader.csvDatas.Count);
        Assert.All(reader.csvDatas, row => Assert.Equal(3, row.Length));
    }

    [Fact]
    public void AChipShowsItsTileFromTheBottomLeftAndMovesWithTheGrid()
    {
        Play.Begin("result");
        BGParent grid = GameObject.Find("BGParent_Podium").GetComponent<BGParent>();
        grid.ChangeScr(3, 2);
        grid.SetChip(0, 0, 1, 1.0f, 1.0f, 1.0f);
        grid.SetChip(2, 1, 1 * 32 + 2, 1.0f, 1.0f, 1.0f);
        grid.OfsBG(new Vector3(0.50f, -0.50f, 0.0f));

        // The top row prints first. Chip (2,1) holds tile 1 x 32 + 2 = 34, chip (0,0) holds tile
        // 1, and the other chips have no sprite, shown as -.
        Assert.Equal("\n- - 34\n1 - -", Play.Shows("BGParent_Podium"));
        GameObject chip = GameObject.all.Find(o => o.GetComponent<SpriteRenderer>()?.sprite?.name == "34");
        // Chip (2,1) sits at local (0.32,0.16); adding the grid's offset of (0.50,-0.50) gives
        // (0.82,-0.34).
        Assert.Equal(0.82f, chip.transform.position.x, 3);
        Assert.Equal(-0.34f, chip.transform.position.y, 3);
    }

    [Fact]
    public void TextIsReplacedInItsColourAndCleared()
    {
        Play.Begin("result");
        CharParent text = GameObject.Find("CharParent_ResultNC").GetComponent<CharParent>();

        text.SetText("GAME SET", 0.5f, 0.25f, 1.0f);
        Assert.Equal("\"GAME SET\" (0.5,0.25,1,1)", Play.Shows("CharParent_ResultNC"));
        text.SetText("ｺﾞｰﾙ!", 1.0f, 1.0f, 1.0f);
        // White text prints without a colour, and ClrText leaves nothing shown.
        Assert.Equal("\"ｺﾞｰﾙ!\"", Play.Shows("CharParent_ResultNC"));
        text.ClrText();
        Assert.Null(Play.Shows("CharParent_ResultNC"));
    }
}
