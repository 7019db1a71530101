// Stand-in for the Unity engine, not the engine: time, the controller axes, and the sound,
// animation and rendering parts, which only keep what they are told so that it can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The fixed time step of every frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 0.02f; }
        }

        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        /// <summary>
        /// Where the controller is read from: the value GetAxis gives until it is set again.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    /// <summary>
    /// The speaker is standard output.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine($"sound {clip.name} from {name}");
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The state the animator was last told to cross-fade to.
        /// </summary>
        public string state { get; private set; }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out var value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            state = stateName;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Texture mainTexture;

        public Color GetColor(string name)
        {
            return colors[name];
        }

        public void SetColor(string name, Color color)
        {
            colors[name] = color;
        }

        internal Material Copy()
        {
            var copy = new Material {mainTexture = mainTexture};
            foreach (var color in colors)
                copy.colors[color.Key] = color.Value;
            return copy;
        }
    }

    /// <summary>
    /// Each renderer, copies included, has its own material.
    /// </summary>
    public class MeshRenderer : Component
    {
        public Material material = new Material();

        internal override Component Clone()
        {
            var copy = (MeshRenderer) base.Clone();
            copy.material = material.Copy();
            return copy;
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public float startWidth { get; private set; }
        public float endWidth { get; private set; }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetPositions(Vector3[] positions)
        {
            this.positions = positions;
        }
    }
}
