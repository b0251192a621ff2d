/*
 * Plays named sound effects through five AudioSources that Awake adds to this object, looking up
 * clips by their asset name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SEManager : MonoBehaviour
{
  [SerializeField]
  string soundName;

  [SerializeField]
  List<AudioClip> sounds;

  AudioSource[] sources = new AudioSource[5];

  Dictionary<string, AudioClip> nameToSoundMap = new Dictionary<string, AudioClip>();

  public void Awake ()
  {
    for (int i = 0; i < sources.Length; i++) {
      sources [i] = gameObject.AddComponent<AudioSource> ();
      sources [i].playOnAwake = false;
    }

    foreach (AudioClip clip in sounds) {
      if (nameToSoundMap.ContainsKey (clip.name)) {
        continue;
      }
      // For duplicate clip names the first clip wins; the map is built only here, so clips added
      // or cleared later never reach it.
      nameToSoundMap.Add (clip.name, clip);
    }
  }

  public void ClearSound ()
  {
    sounds.Clear ();
  }

  public void AddSound (AudioClip clip)
  {
    sounds.Add (clip);
  }

  [ContextMenu ("playSE")]
  public void PlaySoundEffect (string soundName)
  {
    AudioSource se = null;

    foreach (AudioSource source in sources) {
      se = source;

      // A name missing from the map throws KeyNotFoundException.
      se.clip = nameToSoundMap [soundName];
      se.Play ();
      break;
    }
  }
}
