using UnityEngine;

public class BoulderExplodeVFX : MonoBehaviour
{
    public ParticleSystem oBigRocks;
    public ParticleSystem oSmallRocks;
    public ParticleSystem oSmallerRocks;

    public static Color Tint;

	public void RefreshRockColors()
    {
        ParticleSystem.MainModule m;
        ParticleSystem.MinMaxGradient x;
        // Each factor darkens the shared tint; alpha is reset to 1 because scaling would also
        // scale it.
        Color rocksBackColor = Tint * 0.78f;
        Color smallColor = Tint * 0.5f;
        Color rocksFrontColor = Tint * 0.36f;
        rocksBackColor.a = 1.0f;
        smallColor.a = 1.0f;
        rocksFrontColor.a = 1.0f;
         
        m = oBigRocks.main;
        x = m.startColor;
        x.colorMin = rocksBackColor;
        x.colorMax = rocksFrontColor;
        // MainModule and the gradient are structs, so the changed copy has to be assigned back.
        m.startColor = x;
         
        m = oSmallRocks.main;
        x = m.startColor;
        x.colorMin = rocksBackColor;
        x.colorMax = rocksFrontColor;
        m.startColor = x;
         
        m = oSmallerRocks.main;
        x = m.startColor;
        x.colorMin = smallColor;
        x.colorMax = rocksFrontColor;
        m.startColor = x;
    }
}
