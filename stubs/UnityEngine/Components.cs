// Stand-in for Unity's built-in components and art assets. They hold what the scripts set; the
// art itself is not shipped, so assets are blanks named after their file or field.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString()
        {
            return text;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> clips = new List<AnimationClip>();

        public AnimationClip[] animationClips
        {
            get { return clips.ToArray(); }
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        RuntimeAnimatorController controller = new RuntimeAnimatorController();

        public string CurrentState { get; private set; }

        public string LastTrigger { get; private set; }

        /// <summary>The animation art is missing: each state played gets a blank clip one second long.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
        }

        public void Play(string stateName)
        {
            CurrentState = stateName;
            if (!controller.clips.Any(c => c.name == stateName))
            {
                controller.clips.Add(new AnimationClip { name = stateName });
            }
        }

        public void SetFloat(string parameter, float value)
        {
            floats[parameter] = value;
        }

        /// <summary>A parameter never set reads as 1, the controllers' default speed.</summary>
        public float GetFloat(string parameter)
        {
            float value;
            return floats.TryGetValue(parameter, out value) ? value : 1f;
        }

        public void SetTrigger(string trigger)
        {
            LastTrigger = trigger;
        }

        internal override Component CloneTo(GameObject target)
        {
            var copy = (Animator)base.CloneTo(target);
            copy.floats = new Dictionary<string, float>(floats);
            copy.controller = new RuntimeAnimatorController();
            copy.controller.clips.AddRange(controller.clips);
            return copy;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, because nothing ends the clip, unlike Unity,
        /// where it turns false once the clip finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 force;

        /// <summary>
        /// The force only adds up in a field that nothing clears and that moves nothing, unlike
        /// Unity, which applies it to the body in the physics step.
        /// </summary>
        public void AddForce(Vector2 added)
        {
            force = force + added;
        }
    }
}
