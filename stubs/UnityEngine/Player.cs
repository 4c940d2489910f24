// Stand-in for Unity's player, its touch input and its renderer: it holds the scene and the network
// switch, runs frames, finds objects by a path of names, taps buttons as NGUI would on a touch, types
// into inputs and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace UnityPlayer
{
    public static class Player
    {
        /// <summary>Starts a new session with its saved data in the given folder.</summary>
        public static void Start(string dataPath)
        {
            System.IO.Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
        }

        /// <summary>What Application.internetReachability answers.</summary>
        public static bool Network
        {
            get { return Application.s_network; }
            set { Application.s_network = value; }
        }

        public static void Frame()
        {
            Time.Advance();
            Scene.Tick();
        }

        public static void Frames(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / Time.FrameLength - 1e-4));
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// A root object's name followed by child names; a name may skip levels. Active objects are
        /// preferred where names repeat.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            List<Transform> current = Scene.Roots.Where(r => r.name == parts[0]).Select(r => r.transform).ToList();
            foreach (string part in parts.Skip(1))
            {
                current = current.SelectMany(t => t.Descendants(false)).Where(t => t.name == part).ToList();
            }
            Transform found = current.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? current.FirstOrDefault();
            return found == null ? null : found.gameObject;
        }

        public static string Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                return "no object " + path;
            }
            UIButton button = go.GetComponents<UIButton>().FirstOrDefault();
            if (button == null)
            {
                return path + " has no button: not tapped";
            }
            if (!go.activeInHierarchy)
            {
                return path + " is hidden: not tapped";
            }
            if (!Touchable(button))
            {
                return path + " is disabled: not tapped";
            }
            UIButton.current = button;
            try
            {
                EventDelegate.Execute(button.onClick);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                UIButton.current = null;
            }
            return "tapped " + path;
        }

        public static string Type(string path, string text)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                return "no object " + path;
            }
            UIInput input = go.GetComponent<UIInput>();
            if (input == null)
            {
                return path + " has no input";
            }
            input.value = text;
            return "typed into " + path;
        }

        /// <summary>Each active object under the active roots (or under one root), indented by depth.</summary>
        public static string Show(string root = null)
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Scene.Roots.ToList())
            {
                if (go.activeSelf && (root == null || go.name == root) && (go.hideFlags & HideFlags.HideInHierarchy) == 0)
                {
                    Print(sb, go.transform, 0);
                }
            }
            return sb.ToString();
        }

        static bool Touchable(UIButton button)
        {
            Collider collider = button.gameObject.GetComponents<Collider>().FirstOrDefault();
            return button.isEnabled && (collider == null || collider.enabled);
        }

        static void Print(StringBuilder sb, Transform t, int depth)
        {
            GameObject go = t.gameObject;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case UILabel label:
                        sb.Append(" \"").Append(label.text).Append('"');
                        break;
                    case UISprite sprite when !string.IsNullOrEmpty(sprite.spriteName):
                        sb.Append(" sprite=").Append(sprite.spriteName);
                        break;
                    case UIButton button:
                        sb.Append(Touchable(button) ? " [button]" : " [button disabled]");
                        break;
                    case UIInput input:
                        sb.Append(" input=\"").Append(input.value).Append('"');
                        break;
                    case UISlider slider:
                        sb.Append(" slider=").Append(slider.value.ToString("0.##"));
                        break;
                }
            }
            sb.Append('\n');
            foreach (Transform child in t.m_children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Print(sb, child, depth + 1);
                }
            }
        }
    }
}
