/*
 * Declares an empty ScriptableObject type that holds no fields or methods.
 */
using UnityEngine;

namespace FootballDrama
{
    public class OpponentAIConfig : ScriptableObject
    {
    }
}
