/*
 * Pressing Space tweens the background to red on top and blue below over three seconds.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class EffectDebug : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                BGColorTool.S.SetBGColor(Color.red, Color.blue, 3);
            }
        }
    }
}
