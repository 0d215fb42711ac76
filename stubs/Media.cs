// Stand-in for what Unity, TextMeshPro and LDtkUnity show and play, and for the LDtk fields of an entity,
// none of which can run here. Each visible or audible change writes one line to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        /// <summary>Pour l'hôte : la durée du clip de chaque état.</summary>
        public Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        public string currentState;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName;
            Engine.Log(gameObject, stateName);
        }

        public void SetTrigger(string name) => Engine.Log(gameObject, "trigger " + name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { length = clipLengths.TryGetValue(currentState ?? "", out var l) ? l : 0f };
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Engine.Log(gameObject, "played");
    }

    public class Renderer : Component
    {
        bool shown = true;

        public bool enabled
        {
            get => shown;
            set
            {
                if (shown != value) Engine.Log(gameObject, GetType().Name + (value ? " shown" : " hidden"));
                shown = value;
            }
        }
    }

    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;

        public void SetText(string sourceText)
        {
            text = sourceText;
            UnityEngine.Engine.Log(gameObject, "\"" + sourceText + "\"");
        }
    }
}

namespace LDtkUnity
{
    /// <summary>Les valeurs des champs d'une entité LDtk, par nom, comme l'importeur les range.</summary>
    public class LDtkFields : UnityEngine.Component
    {
        public Dictionary<string, object> values = new Dictionary<string, object>();

        object Get(string identifier) => values.TryGetValue(identifier, out var v) ? v
            : throw new ArgumentException("LDtk field '" + identifier + "' not found");

        public int GetInt(string identifier) => (int)Get(identifier);
        public string GetMultiline(string identifier) => (string)Get(identifier);
        public T GetEnum<T>(string identifier) where T : struct, Enum => Enum.Parse<T>((string)Get(identifier));
    }

    public interface ILDtkImportedFields
    {
        void OnLDtkImportFields(LDtkFields fields);
    }
}
