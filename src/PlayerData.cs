/*
 * Keeps player settings and unlock flags in PlayerPrefs as strings, and returns a default when a
 * key is absent. Each setter writes the text form and calls PlayerPrefs.Save at once. The three
 * float settings then raise their change event with the new value, even if it equals the stored
 * one; termsRead and ex1Unlocked raise no event.
 */
using System;
using UnityEngine;

public static class PlayerData
{
    public static float settingsSensitivity
    {
        get
        {
            if (PlayerPrefs.HasKey("settingsSensitivity"))
            {
                // The value is written with float.ToString and read with float.Parse, both in the
                // current culture's number format, so it reads back as written only while that
                // format stays the same; text that is not a number throws FormatException.
                return float.Parse(PlayerPrefs.GetString("settingsSensitivity"));
            }
            else
            {
                return 1f; // Default sensitivity
            }
        }

        set
        {
            PlayerPrefs.SetString("settingsSensitivity", value.ToString());
            PlayerPrefs.Save();

            // Listeners run after the save, so a handler that reads the property sees the new
            // value.
            if (OnSensitivityChanged != null)
                OnSensitivityChanged(value);
        }
    }

    public static float settingsSoundVolume
    {
        get
        {
            if (PlayerPrefs.HasKey("settingsSoundVolume"))
            {
                return float.Parse(PlayerPrefs.GetString("settingsSoundVolume"));
            }
            else
            {
                return 1f; // Default sound
            }
        }

        set
        {
            PlayerPrefs.SetString("settingsSoundVolume", value.ToString());
            PlayerPrefs.Save();

            if (OnSoundVolumeChanged != null)
                OnSoundVolumeChanged(value);
        }
    }

    public static float settingsMusicVolume
    {
        get
        {
            if (PlayerPrefs.HasKey("settingsMusicVolume"))
            {
                return float.Parse(PlayerPrefs.GetString("settingsMusicVolume"));
            }
            else
            {
                return 1f; // Default music
            }
        }

        set
        {
            PlayerPrefs.SetString("settingsMusicVolume", value.ToString());
            PlayerPrefs.Save();

            if (OnMusicVolumeChanged != null)
                OnMusicVolumeChanged(value);
        }
    }

    public static bool termsRead
    {
        get
        {
            if (PlayerPrefs.HasKey("termsRead"))
                return bool.Parse(PlayerPrefs.GetString("termsRead"));
            else
                return false;    // Default terms not read yet
        }

        set
        {
            PlayerPrefs.SetString("termsRead", value.ToString());
            PlayerPrefs.Save();
        }
    }

    public static bool ex1Unlocked
    {
        get
        {
            if (PlayerPrefs.HasKey("ex1"))
                return bool.Parse(PlayerPrefs.GetString("ex1"));
            else
                return false;    // Default not unlocked
        }

        set
        {
            // The stored key is "ex1", not the property name; bool.Parse reads back the "True" or
            // "False" that bool.ToString writes.
            PlayerPrefs.SetString("ex1", value.ToString());
            PlayerPrefs.Save();
        }
    }

    public static event Action<float> OnSoundVolumeChanged;
    public static event Action<float> OnMusicVolumeChanged;
    public static event Action<float> OnSensitivityChanged;
}
