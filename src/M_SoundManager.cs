/*
 * Holds the game's audio sources and clips behind a single static instance. Awake keeps the first
 * instance and removes the component from any later object, and the Instance setter discards any
 * value. Hit sounds play one-shot on the huh source, picked from the clip arrays by martial
 * number. MuteControl switches either the music alone or every effect source.
 */
using UnityEngine;

public class M_SoundManager : MonoBehaviour
{
    private static M_SoundManager instance = null;

    public static M_SoundManager Instance
    {
        get { return instance; }
        set { return; }
    }

    public AudioSource huh;
    public AudioSource click;
    public AudioSource fault;
    public AudioSource gameOver;
    public AudioSource infinityHit;
    public AudioSource infinityDamage;
    public AudioSource shout;
    public AudioSource shout2;
    public AudioSource upgrade;
    public AudioSource open;
    public AudioSource BGM;
    public AudioSource fly;
    public AudioSource forceFinsish;

    public AudioClip[] fistsound;
    public AudioClip[] kicksound;
    public AudioClip[] supersound;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // DestroyImmediate on this removes only the duplicate component; its GameObject stays.
            DestroyImmediate(this);
        }
    }

    public void kick00(int tmpMartialNum)
    {
        // kicksound needs a clip for every martial number passed in. PlayOneShot layers the clip
        // over whatever huh is already playing.
        huh.PlayOneShot(kicksound[tmpMartialNum]);
    }

    public void fist00(int tmpMartialNum)
    {
        huh.PlayOneShot(fistsound[tmpMartialNum]);
    }

    public void super00(int tmpMartialNum)
    {
        huh.PlayOneShot(supersound[tmpMartialNum]);
    }

    // Start is called before the first frame update
    void Start()
    {
        // BGM is replaced here by the first AudioSource on this GameObject, overriding whatever
        // the inspector assigned.
        BGM = gameObject.GetComponent<AudioSource>();
    }
    public void BGMPlayControl(bool isPlay)
    {
        if (isPlay)
        {
            BGM.Play();
        }
        else if (!isPlay)
        {
            BGM.Stop();
        }
    }

    public void MuteControl(bool isBgm, bool isMute)
    {
        // isBgm picks the target: true touches only BGM, and false touches every other source.
        // isMute turns them all on or off.
        if (isMute)
        {
            if (isBgm)
            {
                BGM.mute = true;
            }
            if (!isBgm)
            {
                huh.mute = true;
                click.mute = true;
                fault.mute = true;
                gameOver.mute = true;
                infinityHit.mute = true;
                infinityDamage.mute = true;
                shout.mute = true;
                shout2.mute = true;
                upgrade.mute = true;
                open.mute = true;
                fly.mute = true;
                forceFinsish.mute = true;
            }
        }
        else if (!isMute)
        {
            if (isBgm)
            {
                BGM.mute = false;
            }
            if (!isBgm)
            {
                huh.mute = false;
                click.mute = false;
                fault.mute = false;
                gameOver.mute = false;
                infinityHit.mute = false;
                infinityDamage.mute = false;
                shout.mute = false;
                shout2.mute = false;
                upgrade.mute = false;
                open.mute = false;
                fly.mute = false;
                forceFinsish.mute = false;
            }
        }
    }

}
