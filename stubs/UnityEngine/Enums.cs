// Stand-in for Unity's enums used by the scripts and the host: KeyCode (names as Unity's, for
// Enum.Parse), FilterMode, TextureFormat, TextureWrapMode, LightShadows and MeshTopology.
namespace UnityEngine {
    /// <summary>
    /// Only the keys listed here exist, with Unity's numbers. Enum.Parse of any other Unity key
    /// name, such as F1, throws instead of parsing.
    /// </summary>
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        RightCommand = 309, LeftCommand,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
        JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum LightShadows { None, Hard, Soft }
    public enum MeshTopology { Triangles = 0, Lines = 3, Points = 5 }
}
