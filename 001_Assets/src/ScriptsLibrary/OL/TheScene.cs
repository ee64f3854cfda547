/*
 * Empty abstract MonoBehaviour base that scene components can share as a type.
 */
using UnityEngine;

namespace OL
{
    public abstract class TheScene : MonoBehaviour
    {
    }
}
