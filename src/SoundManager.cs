/*
 * Holds one AudioSource for background music and one for sound effects, plus the clip arrays that
 * the screen scripts pick from by index. bgmPlay replaces the music clip and takes its loop
 * setting from bgmloopf at the same index, while sePlay layers one-shot effects on the second
 * source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    //AudioSource参照用
    public    AudioSource bgmSource;
    public    AudioSource seSource;

    //AudioClip参照用
    public    AudioClip[] bgmtrack = new AudioClip[13];
    public    AudioClip[] setrack = new AudioClip[14];

    //BGMのループフラグ
    public    bool[] bgmloopf = new bool[]{true,true,true,true,true,true,true,true,true,true,false,false,true};

    // Start is called before the first frame update
    void Start()
    {
    }

    public void bgmPlay(int track, float vol)
    {
        bgmSource.clip = bgmtrack[track];   //BGMの再生トラック指定
        bgmSource.volume = vol;             //BGM音量
        // bgmloopf needs an entry for every BGM index; with the shown values, indices 10 and 11
        // play once and stop, after which bgmCheck reports false.
        bgmSource.loop = bgmloopf[track];   //BGMループ指定
        bgmSource.Play();                   //BGM再生開始
    }

    public void bgmVolC(float vol)
    {
        bgmSource.volume = vol;             //BGM音量
    }

    public void bgmStop()
    {
        bgmSource.Stop();                   //BGM再生終了
    }

    public bool bgmCheck()
    {
        return bgmSource.isPlaying;         //BGM再生中？？
    }

    public void sePlay(int track, float vol)
    {
        // PlayOneShot leaves seSource.clip unchanged and lets effects overlap; vol scales this
        // shot only.
        seSource.PlayOneShot(setrack[track], vol);
    }
}
