// Stand-in for the Unity engine's plain types and services: vectors, colours, maths, the log,
// input, cursor, camera, audio and rect transforms. Cursor and audio record what was asked.
using System.Linq;

namespace UnityEngine {
    public struct Vector2 {
        public static Vector2 zero = new Vector2(0f, 0f);
        public float x, y;

        public Vector2 (float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2 (Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3 (float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator - (Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public struct Color {
        public float r, g, b;

        public Color (float r, float g, float b) {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Mathf {
        public static int RoundToInt (float f) {
            return (int) System.Math.Round(f);
        }

        public static int FloorToInt (float f) {
            return (int) System.Math.Floor(f);
        }
    }

    public static class Debug {
        public static void Log (object message) {
            System.Console.WriteLine(message);
        }
    }

    // The host sets the pointer and holds the button down or up for one frame.
    public static class Input {
        public static Vector3 mousePosition;
        public static bool buttonDown, buttonUp;

        /// <summary>
        /// Ignores which button is asked about; Unity reports each button separately.
        /// </summary>
        public static bool GetMouseButtonDown (int button) {
            return buttonDown;
        }

        public static bool GetMouseButtonUp (int button) {
            return buttonUp;
        }
    }

    public enum CursorMode {
        Auto
    }

    public class Texture2D : Object {
    }

    public static class Cursor {
        public static Texture2D texture;

        public static void SetCursor (Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
            Cursor.texture = texture;
        }
    }

    // Screen points are world points; the viewport spans world (0, 0) to (10, 10).
    public class Camera : Component {
        /// <summary>
        /// Returns the first Camera found, tagged or not; Unity gives the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main {
            get { return Engine.objects.Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
        }

        public Vector3 ScreenToWorldPoint (Vector3 position) {
            return position;
        }

        public Vector3 WorldToViewportPoint (Vector3 position) {
            return new Vector3(position.x / 10f, position.y / 10f, position.z);
        }
    }

    /// <summary>
    /// Not a Transform here, so it sits beside the object's Transform; in Unity, RectTransform
    /// derives from Transform and replaces it.
    /// </summary>
    public class RectTransform : Component {
        public Vector2 sizeDelta, anchoredPosition;
    }

    public class AudioSource : Component {
        public bool isPlaying;

        public void Play () {
            this.isPlaying = true;
        }
    }
}
