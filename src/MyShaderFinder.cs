/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class MyShaderFinder : MonoBehaviour
    {
    }
}
