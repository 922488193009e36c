using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads a CSV text resource (such as "Stages/f3") into rows of fields; each read replaces the
/// rows of the last, and blank lines make no row.
/// </summary>
public class CSVReader
{
    //読み込んだ行
    public    List<string[]> csvDatas = new List<string[]>();

    public void CSVRead(string path)
    {
        TextAsset csvFile = Resources.Load(path) as TextAsset;

        csvDatas.Clear();
        foreach(string line in csvFile.text.Split('\n')){
            if(line.Trim().Length > 0)
                csvDatas.Add(line.Trim().Split(','));
        }
    }
}
