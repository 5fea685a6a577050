// Stand-in for Unity's UI, scene management and event system namespaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            internal List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            public void RemoveAllListeners()
            {
                listeners.Clear();
            }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    call();
                }
            }
        }

        internal override Component CloneTo(GameObject target)
        {
            var copy = (Button)base.CloneTo(target);
            // Listeners added with AddListener are copied to the clone here, unlike Unity, where
            // Instantiate carries over only listeners set up in the editor.
            copy.onClick = new ButtonClickedEvent { listeners = new List<Action>(onClick.listeners) };
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene registered under that name is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }
}
