// Stands in for TextMeshPro (TMPro): text components hold their text and settings; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Left = 4 }

    public class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        Vector4 m_margin;
        Material m_fontMaterial;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public float outlineWidth { get; set; }
        public bool enableWordWrapping { get; set; } = true;

        /// <summary>This text's own material instance, made on first use.</summary>
        public virtual Material fontMaterial
        {
            get => m_fontMaterial ??= new Material { name = "TMP Font Material (Instance)" };
            set => m_fontMaterial = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class ShaderUtilities
    {
        public static int ID_FaceDilate = Shader.PropertyToID("_FaceDilate");
    }
}
