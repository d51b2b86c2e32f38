// Stand-ins for Unity's sound, sprites, lines and particles (UnityEngine), its UI (UnityEngine.UI) and
// TextMeshPro (TMPro). Not Unity: they keep what the scripts set and draw or play nothing; sprites and
// clips are blank placeholders with a name. AudioSource.Play records the clip's name in
// AudioSource.played, which the host shows.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();

        public AudioClip clip;
        public bool playOnAwake = true, loop;
        public float volume = 1, pitch = 1;

        public void Play() => played.Add(clip.name);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class LineRenderer : Component
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class ParticleSystem : Component
    {
        Color color = Color.white;

        public MainModule main => new MainModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor { get => system.color; set => system.color = value; }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;

        // Nothing is laid out here.
        public void SetNativeSize() { }
    }

    public class Slider : MonoBehaviour
    {
        float current, max = 1;

        public Transform fillRect;

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        // Kept within 0 and maxValue.
        public float value { get => current; set => current = Mathf.Clamp(value, 0, max); }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        // -1: nothing selected, the placeholder shows.
        public int value;
    }
}
