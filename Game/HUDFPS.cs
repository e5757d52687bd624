/*
 * Shows a frame-rate readout and adjusts visual quality at runtime. Awake publishes the static
 * Instance, turns on the clouds, trees and light shadows that QualityManager allows, then frees
 * unused assets. Update counts frames over timeInterval seconds into fpsIn5Secs. Below 15 it
 * disables one feature per interval in a fixed order; above 25 it restores one. Separately, when
 * an enabled guiText is attached, it averages per-frame FPS every updateInterval and colours the
 * text by the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake is the one held.
    /// </summary>
    public static HUDFPS Instance = null;

    public TerrainManager terrainManager;
    private int framesIn5Secs = 0;
    /// <summary>
    /// Starts at 50 and appears in the AVG text until the first interval completes.
    /// </summary>
    public float fpsIn5Secs = 50;
    public SetScreen screenManager;
    private float timeIntervalLeft = 0;
    public float timeInterval = 5.0f;

    // Attach this to a GUIText to make a frames/second indicator.
    //
    // It calculates frames/second over each updateInterval,
    // so the display does not keep changing wildly.
    //
    // It is also fairly accurate at very low FPS counts (<10).
    // We do this not by simply counting frames per interval, but
    // by accumulating FPS for each frame. This way we end up with
    // correct overall FPS even if the interval renders something like
    // 5.5 frames.

    public float updateInterval = 0.5f;
    private float accum = 0;// FPS accumulated over the interval
    private int frames = 0;// Frames drawn over the interval
    private float timeleft; // Left time for current interval
    public GameObject clouds;

    public GameObject trees;
    public GameObject shadows;
    public Light[] lights;

    void Awake()
    {
        Instance = this;
        if (GameObject.Find("loadingmsg") != null)
            GameObject.Find("loadingmsg").SetActiveRecursively(false);
        SmartFoxManager.Log("Hudfps begin");
        if (QualityManager.Instance.qualityLevel.clouds && clouds != null)
        {
            clouds.SetActive(true);
            clouds.GetComponent<CloudC>().LoadWeather();
        }
        // Trees stay off on Super terrain, here and in every Update branch that toggles them.
        if (QualityManager.Instance.qualityLevel.trees && QualityManager.Instance.qualityLevel.terrain != QualityManager.TerrainType.Super && trees != null)
        {
            trees.SetActive(true);
        }
        // Only Hard and Soft change light shadows here; the Projector type is handled through the
        // shadows object in Update.
        if (QualityManager.Instance.qualityLevel.shadows != QualityManager.ShadowType.None && QualityManager.Instance.qualityLevel.shadows != QualityManager.ShadowType.Projector)
        {
            if (QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.Hard)
            {
                SetShadow(LightShadows.Hard);
            }
            else if (QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.Soft)
            {
                SetShadow(LightShadows.Soft);
            }
        }
        // Runs after the optional objects are activated, releasing assets no longer referenced.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void SetShadow(LightShadows shadow)
    {
        // Merges the assigned lights with terrainManager's lights, without duplicates, and stores
        // the result back into lights, so later calls start from the merged list; null entries are
        // skipped.
        List<Light> result = new List<Light>(lights);
        Light[] unistor_lights = terrainManager.getUniStormLights();
        for (int i = 0; i < unistor_lights.Length; i++)
        {
            if (!result.Contains(unistor_lights[i]))
            {
                result.Add(unistor_lights[i]);
            }
        }
        lights = result.ToArray();
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i] != null)
            {
                lights[i].shadows = shadow;
            }
        }
    }

    void Start()
    {
        SmartFoxManager.Log("hudfps starts");
        timeleft = updateInterval;
        timeIntervalLeft = timeInterval;
    }

    void Update()
    {
        timeIntervalLeft -= Time.deltaTime;
        framesIn5Secs++;
        if (timeIntervalLeft <= 0)
        {
            // Divides by the full interval length, not the measured elapsed time; e.g. 60 frames
            // in a 5 s interval gives 12, below 15, which triggers one downgrade.
            fpsIn5Secs = framesIn5Secs / timeInterval;
            framesIn5Secs = 0;
            timeIntervalLeft = timeInterval;
            // Only the first matching branch runs per interval, so quality drops one step at a
            // time: particles, projector shadows, trees, clouds, then snow.
            if (fpsIn5Secs < 15.0f)
            {
                if (QualityManager.Instance.qualityLevel.highQualityParticles)
                {
                    QualityManager.Instance.SetHighQualityParticles(false);
                }
                else if (QualityManager.Instance.qualityLevel.shadows == QualityManager.ShadowType.Projector && shadows != null && shadows.active)
                {
                    shadows.SetActiveRecursively(false);
                    SetShadow(LightShadows.None);
                }
                else if (QualityManager.Instance.qualityLevel.trees && QualityManager.Instance.qualityLevel.terrain != QualityManager.TerrainType.Super && trees != null && trees.active)
                {
                    trees.SetActive(false);
                }
                else if (QualityManager.Instance.qualityLevel.clouds && clouds != null && clouds.active)
                {
                    clouds.SetActive(false);
                }
                else if (SmartFoxManager.weather == WeatherType.Snow && QualityManager.Instance.qualityLevel.sky == QualityManager.SkyQuality.Good && screenManager != null)
                {
                    // Each low interval removes 3 from maxsnow, never going below 0.
                    screenManager.maxsnow = Mathf.Max(0, screenManager.maxsnow - 3);
                }
            }
            else if (fpsIn5Secs > 25.0f)
            {
                if (QualityManager.Instance.qualityLevel.clouds && clouds != null && !clouds.active)
                {
                    clouds.SetActive(true);
                    // The next measurement spans 10 s; since fpsIn5Secs divides by timeInterval,
                    // it still reads in frames per second.
                    timeInterval = 10.0f;
                    timeIntervalLeft = timeInterval;
                }
                else if (QualityManager.Instance.qualityLevel.trees && QualityManager.Instance.qualityLevel.terrain != QualityManager.TerrainType.Super && trees != null && !trees.active)
                {
                    trees.SetActive(true);
                    timeInterval = 10.0f;
                    timeIntervalLeft = timeInterval;
                }
                else if (!QualityManager.Instance.qualityLevel.highQualityParticles)
                {
                    QualityManager.Instance.SetHighQualityParticles(true);
                    // Restoring particles sets the interval back to 5 s.
                    timeInterval = 5.0f;
                    timeIntervalLeft = timeInterval;
                }
            }
        }
        if (guiText && guiText.enabled)
        {
            // HUD fps
            timeleft -= Time.deltaTime;
            // Accumulates each frame's instantaneous rate, scaled by timeScale; e.g. frames of
            // 0.02 s and 0.04 s add 50 and 25, averaging 37.5 below.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;
            // Interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                float fps = accum / frames;
                string text = string.Format("{0:F2} FPS {1:F2} AVG", fps, fpsIn5Secs);
                this.guiText.text = text;
                // Below 10 is red, 10 up to 30 yellow, 30 and above green.
                if (fps < 10)
                    this.guiText.material.color = Color.red;
                else if (fps < 30)
                    this.guiText.material.color = Color.yellow;
                else
                    this.guiText.material.color = Color.green;
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }
        }
    }
}
