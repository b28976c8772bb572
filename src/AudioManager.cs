/*
 * Holds a sound on/off flag that is saved under "IsOn" and applied to Unity's global AudioListener
 * volume.
 */
using System.Collections.Generic;

public class AudioManager : IPlistSerializable
{
    private bool _isOn = true;

    public AudioManager()
    { }

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            _isOn = value;
            // Turning sound off sets the global listener volume to 0, which silences all audio; on
            // sets it to 1.
            UnityEngine.AudioListener.volume = value ? 1f : 0f;
        }
    }

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("IsOn", IsOn);
        return data;
    }

    public void Deserialize(Dictionary<string, object> data)
    {
        if (data.ContainsKey("IsOn"))
        {
            // Loading goes through the property, so restoring a save applies the volume too; if
            // the key is absent, the current value stays.
            IsOn = (bool)data["IsOn"];
        }
    }
}
