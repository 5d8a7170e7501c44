/*
 * Applies a level's look when its scene object wakes: skybox, fog and environment colours as
 * global shader values, dust colour, and the currency icon and prefab handed to the UI and
 * GameLogic. On destroy it sets the fog and environment colours back to white. The UI and
 * GameLogic steps are skipped when those singletons do not exist yet.
 */
using UnityEngine;

using System;

public class LevelData : MonoBehaviour
{
    public Material Skybox;
    public SectionInfo[] Sections;

    public float FogDistance = 0.01f;
    public Color FogColor = Color.white;
    public Color EnvironmentColor = Color.white;
    public Color EnvironmentMistColor = Color.white;
    public Color DustColor = Color.gray;

    public string CurrencyIcon = "currency_warpstone";
    public string CurrencyPrefab = "Warpstone";

    /// <summary>
    /// Serializable so the entries can be edited in the Unity inspector.
    /// </summary>
    [Serializable]
    public class SectionInfo
    {
        public Material Skybox;
        public float FogDistance = 0.01f;
        public Color FogColor = Color.white;
        public Color EnvironmentColor = Color.white;
        public Color EnvironmentMistColor = Color.white;
    }

    private void Awake()
    {
        // The skybox is replaced only when the main camera has a Skybox component.
        if (Camera.main.GetComponent<Skybox>() != null)
        {
            Camera.main.GetComponent<Skybox>().material = Skybox;
        }

        RenderSettings.fogColor = FogColor;
        Shader.SetGlobalFloat("_FogDistance", FogDistance);
        Shader.SetGlobalColor("_FogColor", FogColor);
        Shader.SetGlobalColor("_EnvironmentColor", EnvironmentColor);
        Shader.SetGlobalColor("_EnvironmentMistColor", EnvironmentMistColor);

        if (UIController.GetInstance() != null)
        {
            UIController.GetInstance().GetDoomwheel().SetDustColor(DustColor);

            if (UIController.GetInstance().HUD != null)
            {
                UIController.GetInstance().HUD.SetCurrencyIcon( CurrencyIcon );
            }
        }

        if (GameLogic.GetInstance() != null)
        {
            GameLogic.GetInstance().CurrencyType = CurrencyPrefab;
        }

        // A static tint, so it stays in effect for explosions until another level sets it.
        BoulderExplodeVFX.Tint = DustColor;
    }
    
    private void OnDestroy()
    {
        RenderSettings.fogColor = Color.white;
        // Fog distance is set to this level's own value rather than to a default.
        Shader.SetGlobalFloat("_FogDistance", FogDistance);
        Shader.SetGlobalColor("_FogColor", Color.white);
        Shader.SetGlobalColor("_EnvironmentColor", Color.white);
        Shader.SetGlobalColor("_EnvironmentMistColor", Color.white);
    }
};
