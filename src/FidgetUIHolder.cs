using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The play scene's shared parts, for the scripts that reach them through Instance.
/// </summary>
public class FidgetUIHolder : MonoBehaviour
{
    private static FidgetUIHolder instance;
    public static FidgetUIHolder Instance { get { return instance; } }

    public EffectHandler Effect;
    public FidgetHandler Fidget;
    public SettingHandler Setting;
    public AudioSource FidgetAudio;
    public Image FidgetImage;

    void Awake()
    {
        instance = this;
    }
}
