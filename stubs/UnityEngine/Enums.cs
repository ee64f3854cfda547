// Stands in for Unity's enums (KeyCode, SystemLanguage, RuntimePlatform, ScreenOrientation, FontStyle, HideFlags, LogType).
namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's key set: Keypad1 to Keypad9 and F2 onward, among others, are absent
    /// from this stub.
    /// </summary>
    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1 = 282,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34,
        ChineseSimplified = 40, ChineseTraditional,
    }

    public enum RuntimePlatform
    {
        /// <summary>
        /// Unlike Unity, no WindowsPlayer or LinuxPlayer member exists here.
        /// </summary>
        OSXEditor, OSXPlayer, WindowsEditor = 3, IPhonePlayer, Android, LinuxEditor = 7, WebGLPlayer, PS4,
        XboxOne = 11, Switch,
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }

    public enum FontStyle { Bold = 1 }

    [System.Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public enum LogType { Error, Warning = 2, Log, Exception }
}
