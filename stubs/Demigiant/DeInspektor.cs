// Stands in for DeInspektor (Demigiant): the inspector attributes, which have no effect at run time.
using System;
using UnityEngine;

namespace DG.DeInspektor
{
    internal static class DeInspektorNamespace { }
}

namespace DG.DeInspektor.Attributes
{
    public enum DePosition { Left }

    /// <summary>
    /// These constructors discard every argument, whereas DeInspektor's attributes keep them in
    /// fields for its inspector drawing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DeEmptyAlertAttribute : Attribute
    {
        public DeEmptyAlertAttribute(bool alsoMarkIfOk = true) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class DeHeaderAttribute : Attribute
    {
        public DeHeaderAttribute(string text, string textColor = null, string bgColor = null, FontStyle fontStyle = FontStyle.Bold, int size = 11) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeRangeAttribute : Attribute
    {
        public DeRangeAttribute(float min, float max, string label = null) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeToggleButtonAttribute : Attribute
    {
        public DeToggleButtonAttribute() { }

        public DeToggleButtonAttribute(DePosition position) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DeMethodButtonAttribute : Attribute
    {
        public DeMethodButtonAttribute(string buttonText = null, int order = 0, params object[] parameters) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DeColoredLabelAttribute : Attribute
    {
        public DeColoredLabelAttribute(string textColor, string bgColor = null, string customText = null) { }
    }
}
