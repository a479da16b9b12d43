/*
 * Turns a UI Image into a tinted silhouette using a material loaded by name through the given
 * ResLoader.
 */
using UnityEngine;
using UnityEngine.UI;
using Qarth;

public class SpriteSilhouetteHelper
{
    public static void SetSilhouetteWithColor(Color32 color, ref Image image, ResLoader loader)
    {
        image.material = loader.LoadSync("Spirite_Silhouette_mat") as Material;
        image.material.shader = Shader.Find(image.material.shader.name);
        image.color = color;
    }
}
