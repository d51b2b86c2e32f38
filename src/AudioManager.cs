/*
 * Plays named sounds on every client. Awake gives each Sound its own AudioSource, and Play
 * broadcasts an RPC so each client looks up the sound by name and starts it.
 */
using UnityEngine;
using System;
using Photon.Pun;

[System.Serializable]
public class Sound
{
    public string name;

    public AudioClip clip;

    [Range(0f, 1f)] 
    public float volume = 1f;
    [Range(.1f, 3f)] 
    public float pitch = 1f;

    public bool loop;

    [HideInInspector] 
    public AudioSource source;
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    [Space(10)]
	public Sound[] sounds; 

    PhotonView pv;

	void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        pv = GetComponent<PhotonView>();

        foreach (Sound s in sounds)
		{
			// Each Sound gets its own AudioSource, so sounds can play at once and keep their own
			// volume, pitch and loop settings.
			s.source = gameObject.AddComponent<AudioSource>();
			s.source.playOnAwake = false;

			s.source.clip = s.clip;
			s.source.volume = s.volume;
			s.source.pitch = s.pitch;
            s.source.loop = s.loop;
		}
	}

    public void Play(string name)
    {
        pv.RPC("RPC_Play", RpcTarget.All, name);
    }

    [PunRPC]
    void RPC_Play(string name)
    {
		// The first entry with a matching name wins, and no match leaves s null.
		Sound s = Array.Find(sounds, sound => sound.name == name);

        s.source.Play();
	}
}
