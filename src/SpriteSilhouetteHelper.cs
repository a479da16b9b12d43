using UnityEngine;
using UnityEngine.UI;
using Qarth;

public class SpriteSilhouetteHelper
{
    /// <summary>
    /// Loads the silhouette material, reassigns its shader by name, then tints the image.
    /// </summary>
    public static void SetSilhouetteWithColor(Color32 color, ref Image image, ResLoader loader)
    {
        image.material = loader.LoadSync("Spirite_Silhouette_mat") as Material;
        string tName = image.material.shader.name;
        image.material.shader = Shader.Find(tName);
        image.color = color;
    }
}
