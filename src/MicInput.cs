/*
 * Records the first microphone into a looping clip. Each frame it turns the newest samples into a
 * loudness value, stores it in the static MicLoudness and passes it to the SliderController on the
 * same object. The mic starts in OnEnable and stops in OnDisable. The sensitivity slider sets
 * signalScale, which multiplies every reading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MicInput : MonoBehaviour
{

    public float testSound;

    public float signalScale = 1.5f;

    public static float MicLoudness;
    private string _device;
    private AudioClip _clipRecord = new AudioClip();
    /// <summary>
    /// Number of the most recent samples examined each frame.
    /// </summary>
    private int _sampleWindow = 128;
    private bool _isInitialized;

    private SliderController _mySliderController;
    public Slider micSensitivitySlider;

    void Start()
    {
        _mySliderController = GetComponent<SliderController>();
    }

    //mic initialization
    void InitMic()
    {
        if (_device == null)
        {
            _device = Microphone.devices[0];
            Debug.Log("Device name: " + _device);
            // A 999-second looping clip at 22050 Hz, so recording wraps round and overwrites from
            // the start.
            _clipRecord = Microphone.Start(_device, true, 999, 22050);
            Debug.Log(_clipRecord);
        }
    }
    void StopMicrophone()
    {
        Microphone.End(_device);
        // So that OnEnable starts it again.
        _device = null;
    }


    //get data from microphone into audioclip
    float LevelMax()
    {
        float[] waveData = new float[_sampleWindow];
        // Starting the window 129 samples behind the write position reads only samples already
        // recorded.
        int micPosition = Microphone.GetPosition(null) - (_sampleWindow + 1); // null means the first microphone
        // Just after recording starts or wraps round, the position is too small and loudness reads
        // 0.
        if (micPosition < 0)
            return 0;
        _clipRecord.GetData(waveData, micPosition);
        ArrayList arrayList = new ArrayList();
        foreach (float oneSample in waveData)
        {
            // Samples keep their sign, so sorting puts the loudest positive swings at the top, and
            // the percentile pick ignores a few extreme spikes.
            float wavePeak = oneSample * 2;
            arrayList.Add(wavePeak);
        }
        arrayList.Sort();
        // Takes the element nine tenths of the way up the sorted window, index 115 of 128.
        float ninetyPercentile = (float)arrayList[_sampleWindow * 9 / 10];
        return ninetyPercentile * signalScale;
    }

    void Update()
    {
        MicLoudness = LevelMax();
        testSound = MicLoudness;
        _mySliderController.ReportVolume(testSound);
    }

    void OnEnable()
    {
        InitMic();
        _isInitialized = true;
    }

    void OnDisable()
    {
        StopMicrophone();
    }

    void OnDestory()
    {
        StopMicrophone();
    }

    void OnApplicationFocus(bool focus)
    {
    }

    /// <summary>
    /// Copies the sensitivity slider's value straight into the multiplier LevelMax applies.
    /// </summary>
    public void SliderChanges()
    {
        signalScale = micSensitivitySlider.value;
    }
}
