/*
 * Asset of shared UI tuning values: a desktop scale factor, fade durations, text pacing and a
 * named colour palette.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{
    public class GlobalUISettings : ScriptableObject
    {
        [DeHeader("Desktop / Mobile", "000000FF", "C8931DFF", FontStyle.Bold)]
        public float    DesktopReduceBy;
        
        [DeHeader("Fades", "000000FF", "C8931DFF", FontStyle.Bold)]
        public float    FadeFast;
        public float    FadeMedium;
        public float    FadeButton;
        public float    FadeSlow;

        [DeHeader("Text", "000000FF", "C8931DFF", FontStyle.Bold)]
        public float    TextCharWriteSpeedFast;
        public float    TextCharWriteSpeedSlow;
        public float    TextCharInducedPause;

        [DeHeader("Palette colors", "000000FF", "C8931DFF", FontStyle.Bold)]
        public Color    Dark;
        public Color    Yellowish;
        public Color    Yellow;
        public Color    Brownish;
        public Color    Blueish;
        public Color    PaleBlueish;
        public Color    Reddish;
        public Color    PaleReddish;
        public Color    Greenish;
        public Color    PaleGreenish;
        public Color    Napoli;
        public Color    Firebrick;
        public Color    Teal;
        public Color    DarkRed;
        public Color    DarkBlue;
    }
}
