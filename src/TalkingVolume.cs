/// <summary>
/// The band of the volume slider, as SliderController sorts it.
/// </summary>
public enum TalkingVolume { Quiet, Whisper, Scream };
