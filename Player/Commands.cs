/*
 * Turns one typed line into an action in the running scene. show prints visible texts, wait runs
 * the engine longer, type fills an InputField, and any other word is read as Script.Method and
 * invoked by reflection. Click and Type both locate their script through Find, which scans
 * Engine.Objects in order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The player's taps: one command a line, then the game runs one simulated second.</summary>
    public static class Commands
    {
        /// <summary>Returns false once the player quits or the game ends itself.</summary>
        public static bool Run(string line)
        {
            // The line splits into at most two parts, so "type LoginSystem.inputFild_NickName Bob
            // Smith" gives the command and everything after it as arg.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : null;
            switch (words[0])
            {
                case "":
                    // A blank line returns at once without advancing the engine.
                    return true;
                case "quit":
                    return false;
                case "show":
                    Show();
                    break;
                case "wait":
                    // The invariant culture makes "2.5" parse the same on every locale. A missing
                    // or malformed number throws out of Run, and the one-second run below still
                    // follows a valid wait.
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "type":
                    // The argument splits into field name and text, so "Bob Smith" stays whole,
                    // and a missing text becomes empty.
                    string[] target = (arg ?? string.Empty).Split(new[] { ' ' }, 2);
                    Type(target[0], target.Length > 1 ? target[1] : string.Empty);
                    break;
                default:
                    Click(words[0], arg);
                    break;
            }
            // Every command other than blank and quit advances one second, even after an error
            // message.
            Engine.Run(1f);
            return !Engine.QuitRequested;
        }

        public static MonoBehaviour Find(string script)
        {
            // Inactive objects are skipped, the class name is matched without namespace, and the
            // first match wins. The result is null when nothing matches.
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>())
                .FirstOrDefault(b => b.GetType().Name == script);
        }

        /// <summary>Clicks the button wired to Script.Method: calls that public method of that script in the scene.</summary>
        public static void Click(string handler, string arg)
        {
            string[] parts = handler.Split('.');
            MonoBehaviour script = parts.Length == 2 ? Find(parts[0]) : null;
            // The method needs zero parameters without an argument and exactly one with it. A
            // handler without exactly one dot finds nothing.
            MethodInfo method = script == null ? null : script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                Engine.Output("No " + handler + (arg == null ? string.Empty : " with an argument") + " in this scene.");
                return;
            }
            try
            {
                // Only FormatException from conversion is caught below, so other conversion errors
                // leave Click.
                object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
                object result = method.Invoke(script, args);
                if (result is IEnumerator)
                {
                    // Invoking a coroutine method only creates the enumerator, so it has to be
                    // started on the script to run.
                    script.StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps the method's own exception, so the inner one is logged and play
                // continues.
                Engine.LogException(e.InnerException);
            }
            catch (FormatException e)
            {
                Engine.Output(e.Message);
            }
        }

        static object Convert(string arg, System.Type type)
        {
            // Enums parse by member name, and other types go through ChangeType with the invariant
            // culture.
            return type.IsEnum ? Enum.Parse(type, arg) : System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Types the text into the InputField held by Script.field.</summary>
        public static void Type(string field, string text)
        {
            string[] parts = field.Split('.');
            MonoBehaviour script = parts.Length == 2 ? Find(parts[0]) : null;
            // GetField with no flags sees only public fields, and the value must be an InputField
            // or the field counts as absent.
            FieldInfo info = script == null ? null : script.GetType().GetField(parts[1]);
            var input = info == null ? null : info.GetValue(script) as InputField;
            if (input == null)
            {
                Engine.Output("No input field " + field + " in this scene.");
                return;
            }
            input.text = text;
        }

        /// <summary>Prints the screen: each active, non-empty Text as its path and text.</summary>
        public static void Show()
        {
            foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
            {
                foreach (Text t in o.GetComponents<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
                {
                    // Newlines become " | " so each Text stays on one output line.
                    Engine.Output(Engine.PathOf(o) + ": " + t.text.Replace("\n", " | "));
                }
            }
        }
    }
}
