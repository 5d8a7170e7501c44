/*
 * Sets the start-colour range of three rock particle systems to shades of the shared static Tint.
 */
using UnityEngine;

public class BoulderExplodeVFX : MonoBehaviour
{
    public ParticleSystem oBigRocks;
    public ParticleSystem oSmallRocks;
    public ParticleSystem oSmallerRocks;

    /// <summary>
    /// Static, so one tint is shared by every instance; set it before calling RefreshRockColors.
    /// </summary>
    public static Color Tint;

	public void RefreshRockColors()
    {
        ParticleSystem.MainModule main;
        ParticleSystem.MinMaxGradient gradient;
        // Example: Tint (1, 0.5, 0) gives back (0.78, 0.39, 0), small (0.5, 0.25, 0) and front
        // (0.36, 0.18, 0), and each alpha is then forced to 1.
        Color rocksBackColor = Tint * 0.78f;
        Color smallColor = Tint * 0.5f;
        Color rocksFrontColor = Tint * 0.36f;
        rocksBackColor.a = 1.0f;
        smallColor.a = 1.0f;
        rocksFrontColor.a = 1.0f;
         
        // MainModule and MinMaxGradient are structs, so the edited gradient has to be assigned
        // back to startColor to take effect.
        main = oBigRocks.main;
        gradient = main.startColor;
        gradient.colorMin = rocksBackColor;
        gradient.colorMax = rocksFrontColor;
        main.startColor = gradient;
         
        main = oSmallRocks.main;
        gradient = main.startColor;
        gradient.colorMin = rocksBackColor;
        gradient.colorMax = rocksFrontColor;
        main.startColor = gradient;
         
        // The smallest rocks use the 0.5 shade as their lower colour instead of the 0.78 shade.
        main = oSmallerRocks.main;
        gradient = main.startColor;
        gradient.colorMin = smallColor;
        gradient.colorMax = rocksFrontColor;
        main.startColor = gradient;
    }
}
