/*
 * Turns the microphone level into a volume slider, a talking level and game effects. ReportVolume
 * stores the target level. Each frame, Update eases the slider toward it, classifies it as Quiet,
 * Whisper or Scream with a matching colour, and then acts on the game manager. Whispering while
 * the grass is Growing raises growthFactor, and screaming during Panic adds fear through the
 * spawner. Game manager events show one instruction image at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;


public class SliderController : MonoBehaviour
{
    public TalkingVolume currentVolume;
    public Slider volumeSlider;

    public Slider micSensitivitySlider;

    //inputs 
    //quiet = < 0.1
    //whisper = inbetween
    //scream = > 0.7
    public float quietMax = 0.1f, whisperMax = 0.7f;

    public float talkingScale = 0.5f;

    public Image handleSprite, fillSprite;

    public Image screamInstr, talkInstr, shutUpInstr;

    private Color quietColor = new Color(1f, 0.9882353f, 0.7137255f), whisperColor = Color.green, screamColor = Color.red;

    private float targetValue = 0;
    private float lerpSpeed = 0.4f;

    /// <summary>
    /// Seconds the slider holds its value after the level drops before it starts to fall.
    /// </summary>
    private float counter = waitValue;
    private const float waitValue = 0.5f;

    void Start()
    {        
        DisableAllImages();

        SingletonBehaviour<Systems.GameManager>.Instance.OnGrassGrowing += setTalkInstr;
        SingletonBehaviour<Systems.GameManager>.Instance.OnGrassPanic += setScreamInstr;
        SingletonBehaviour<Systems.GameManager>.Instance.OnGrassCalm += setShutUpInstr;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateValue();
        UpdateState();
        ReportValue();
    }

    void DisableAllImages()
    {
        // Every instruction switch also zeroes growthFactor, so growth restarts from nothing after
        // each state change.
        SingletonBehaviour<Systems.GameManager>.Instance.growthFactor = 0;
        screamInstr.gameObject.SetActive(false);
        talkInstr.gameObject.SetActive(false);
        shutUpInstr.gameObject.SetActive(false);
    }

    void setScreamInstr()
    {
        DisableAllImages();
        screamInstr.gameObject.SetActive(true);
    }

    void setTalkInstr()
    {
        DisableAllImages();
        talkInstr.gameObject.SetActive(true);
    }

    void setShutUpInstr()
    {
        DisableAllImages();
        shutUpInstr.gameObject.SetActive(true);
    }

    void ReportValue()
    {
        switch (SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState)
        {
            case Systems.GameManager.GrassState.Growing:
                if (currentVolume == TalkingVolume.Whisper)
                {
                    // Ramps up by talkingScale per second, capped at 1, so with 0.5 two seconds of
                    // steady whispering reach full growth, and any other level resets it at once.
                    SingletonBehaviour<Systems.GameManager>.Instance.growthFactor = Mathf.Min(1, SingletonBehaviour<Systems.GameManager>.Instance.growthFactor + Time.deltaTime * talkingScale);
                }
                else
                {
                    SingletonBehaviour<Systems.GameManager>.Instance.growthFactor = 0f;
                }
                break;
            case Systems.GameManager.GrassState.Panic:
                if (currentVolume == TalkingVolume.Scream)
                {
                    PredatorSpawnerScript.instance.IncreaseFear(Time.deltaTime);
                }
                break;
            default:
                break;
        }
    }



    //Sets the colors and the enum variable for easier access
    void UpdateState()
    {
        // The thresholds are exclusive, so exactly 0.7 counts as Whisper and exactly 0.1 as Quiet.
        if (volumeSlider.value > whisperMax)
        {
            currentVolume = TalkingVolume.Scream;
        }

        else if (volumeSlider.value > quietMax)
        {
            currentVolume = TalkingVolume.Whisper;

        }
        else
        {
            currentVolume = TalkingVolume.Quiet;
        }

        UpdateColor();
    }

    void UpdateColor()
    {
        switch (currentVolume)
        {
            case TalkingVolume.Quiet:
                fillSprite.color = quietColor;
                handleSprite.color = quietColor;
                break;
            case TalkingVolume.Whisper:
                fillSprite.color = whisperColor;
                handleSprite.color = whisperColor;
                break;
            case TalkingVolume.Scream:
                fillSprite.color = screamColor;
                handleSprite.color = screamColor;
                break;
        }
    }


    public void ReportVolume(float _vol)
    {
        // Readings below 0.05 are treated as silence.
        if (_vol < 0.05f)
        {
            _vol = 0;
        }
        targetValue = _vol;
    }

    
    void UpdateValue()
    {
        

        float toValue = volumeSlider.value;
        // Rises jump straight to the target. Falls wait 0.5 s, then sink at lerpSpeed per second,
        // so dropping from 1 to 0 takes 0.5 s plus 2.5 s, and overshooting below the target is
        // corrected to the target on the next frame.
        if (targetValue < volumeSlider.value)
        {
            counter -= Time.deltaTime;
            if (counter <= 0)
            {
                toValue = volumeSlider.value - Time.deltaTime * lerpSpeed;
            }
        }
        else
        {
            counter = waitValue;
            toValue = targetValue;
        }
        volumeSlider.value = toValue;
                             
    }
}
