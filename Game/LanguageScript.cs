/*
 * Translates UI text using key/value pairs from a "Language-<code>" text resource. The pairs are
 * parsed lazily into a static dictionary that all instances share. The code comes from the
 * "Language1" preference, or from the system language when none is stored. Each component's Reload
 * writes translated text into its sprites: keys come from names[j] or else the object's name, the
 * font is switched to "typewriter", and the text is shrunk to one line. Setting defaultLanguage to
 * a different code discards the dictionary, and OnEnable reloads a component whose last applied
 * code differs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageScript : MonoBehaviour
{
    /// <summary>
    /// Code last applied by Reload; OnEnable compares it with the stored language to detect a
    /// change.
    /// </summary>
    private string currentLanguage = "en";
    /// <summary>
    /// Cached by Instance after the first lookup of the "GameManager" object.
    /// </summary>
    private static LanguageScript instance;
    
    public MonoBehaviour[] sprites;
    
    // when sprites dont have gameobject name or sprite controlbase name from native language file we must change it
    public string[] names;
    // language file dictionary
    public static Dictionary<string, string> lang = null;

    public static string getDefaultLanguage
    {
        get
        {
            // "un" acts as the marker for no stored choice.
            string defLang = PlayerPrefs.GetString("Language1", "un");
            if(defLang == "un")
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        return "en";
                    case SystemLanguage.Spanish:
                        return "es";
                    case SystemLanguage.German:
                        return "de";
                    case SystemLanguage.French:
                        return "fr";
                    case SystemLanguage.Dutch:
                        return "nl";
                    case SystemLanguage.Portuguese:
                        return "pt";
                    case SystemLanguage.Japanese:
                        return "jp";
                    case SystemLanguage.Italian:
                        return "it";
                    case SystemLanguage.Russian:
                        return "ru";
                    case SystemLanguage.Korean:
                        return "kr";
                    case SystemLanguage.Chinese:
                        return "zh";
                }
                // System languages without a mapping fall back to English.
                return "en";
            }
            return defLang;
        }
    }

    public string defaultLanguage
    {
        get
        {
            return getDefaultLanguage;
        }
        set
        {
            // A different code is saved immediately. Clearing and nulling the dictionary forces a
            // reparse on the next lookup.
            if (value != defaultLanguage)
            {
                PlayerPrefs.SetString("Language1", value);
                PlayerPrefs.Save();
                if (lang != null)
                    lang.Clear();
                lang = null;
            }
            else
            {
                // Choosing the current (possibly system-derived) code still stores it when nothing
                // was saved yet.
                if (!PlayerPrefs.HasKey("Language1"))
                {
                    PlayerPrefs.SetString("Language1", value);
                    PlayerPrefs.Save();
                }
            }
        }
    }
    
    public static LanguageScript Instance
    {
        get
        {
        	if (instance == null)
            {
            	instance = GameObject.Find("GameManager").GetComponent<LanguageScript>();
            }
            return instance;
        }
    }

    public void Reload()
    {
        // if the sprites listened for this language are null put on its place current gameObject
        if (sprites == null || sprites.Length == 0)
        {
            sprites = new MonoBehaviour[1];
            AutoSpriteControlBase resSprite = GetComponent<AutoSpriteControlBase>();
            if (resSprite != null)
            {
                sprites[0] = resSprite;
            }
            else
            {
                sprites[0] = GetComponent<SpriteText>();
            }
        }
        
        for (int j = 0; j < sprites.Length; j++)
        {
            // Unity's object truth test skips null or destroyed entries.
            if (sprites[j])
            {
                // names is matched by index; entries past its end use the game object's name as
                // the key.
                if (names != null && j < names.Length)
                {
                    if (sprites[j] is AutoSpriteControlBase)
                    {
                        AutoSpriteControlBase asprite = (AutoSpriteControlBase)sprites[j];
                        string spriteLang = getLanguage(names[j]);

                        // Nothing is changed when the text already matches, which avoids resetting
                        // fonts and sizes.
                        if (!spriteLang.Equals(asprite.Text))
                        {
                            if (!(asprite is UIStateToggleBtn))
                            {
                                // An unset maxWidth becomes the control width minus 20, so text
                                // wraps inside it; a width of 200 gives 180.
                                if (asprite.spriteText.maxWidth == 0)
                                {
                                    asprite.spriteText.maxWidth = asprite.width - 20;
                                }
                            }
                            else
                            {
                                // Toggle buttons carry a label per state, so the same text is set
                                // for states 0 through 3.
                                for (int i = 0; i < 4; i++)
                                {
                                    ((UIStateToggleBtn)asprite).SetStateLabel(i, spriteLang);
                                }
                            }
                            if (asprite.spriteText.font.name != "typewriter")
                            {
                                asprite.spriteText.SetFont((TextAsset)Resources.Load("typewriter"), (Material)Resources.Load("typewritermat"));
                            }

                            asprite.Text = spriteLang;

                            // The text shrinks by 0.1 per step until it fits on one line, unless
                            // it has an explicit newline. For example, size 1.0 wrapping to two
                            // lines tries 0.9, then 0.8, and so on.
                            while (!asprite.Text.Contains("\n") && asprite.spriteText.GetDisplayLineCount() > 1)
                            {
                                asprite.spriteText.SetCharacterSize(asprite.spriteText.characterSize - 0.1f);
                            }
                        }
                    }
                    else
                    {
                        // Any entry that is not an AutoSpriteControlBase is cast to SpriteText, so
                        // other component types would throw here.
                        SpriteText actsprite = (SpriteText)sprites[j];
                        string spriteLang = getLanguage(names[j]);
                        if (!spriteLang.Equals(actsprite.Text))
                        {
                            if (actsprite.font.name != "typewriter")
                            {
                                actsprite.SetFont((TextAsset)Resources.Load("typewriter"), (Material)Resources.Load("typewritermat"));
                            }

                            actsprite.Text = spriteLang;
                            while (!actsprite.Text.Contains("\n") && actsprite.GetDisplayLineCount() > 1)
                            {
                                actsprite.SetCharacterSize(actsprite.characterSize - 0.1f);
                            }
                        }
                    }
                }
                else
                {
                    string key = sprites[j].gameObject.name;
                    if (sprites[j] is AutoSpriteControlBase)
                    {
                        AutoSpriteControlBase asprite = (AutoSpriteControlBase)sprites[j];
                        string spriteLang = getLanguage(key);

                        if (!spriteLang.Equals(asprite.Text))
                        {
                            if (!(asprite is UIStateToggleBtn))
                            {
                                if (asprite.spriteText.maxWidth == 0)
                                {
                                    asprite.spriteText.maxWidth = asprite.width - 20;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    ((UIStateToggleBtn)asprite).SetStateLabel(i, spriteLang);
                                }
                            }
                            if (asprite.spriteText.font.name != "typewriter")
                            {
                                asprite.spriteText.SetFont((TextAsset)Resources.Load("typewriter"), (Material)Resources.Load("typewritermat"));
                            }

                            asprite.Text = spriteLang;

                            while (!asprite.Text.Contains("\n") && asprite.spriteText.GetDisplayLineCount() > 1)
                            {
                                asprite.spriteText.SetCharacterSize(asprite.spriteText.characterSize - 0.1f);
                            }
                        }
                    }
                    else
                    {
                        SpriteText actsprite = (SpriteText)sprites[j];
                        string spriteLang = getLanguage(key);

                        if (!spriteLang.Equals(actsprite.Text))
                        {
                            if (actsprite.font.name != "typewriter")
                            {
                                actsprite.SetFont((TextAsset)Resources.Load("typewriter"), (Material)Resources.Load("typewritermat"));
                            }

                            actsprite.Text = spriteLang;
                            while (!actsprite.Text.Contains("\n") && actsprite.GetDisplayLineCount() > 1)
                            {
                                actsprite.SetCharacterSize(actsprite.characterSize - 0.1f);
                            }
                        }
                    }
                }
            }
        }

        // Recorded so OnEnable can detect a language change.
        currentLanguage = defaultLanguage;
    }

    bool initialized = false;

    /// <summary>
    /// Unity runs OnEnable before Start, so Start only reloads if OnEnable had not already.
    /// </summary>
    void Start()
    {
        if (!initialized)
        {
            initialized = true;
            Reload();
        }
    }
    void OnEnable()
    {
        // Reloads on first enable, after the dictionary was discarded, or when the language
        // changed while disabled.
        if (lang == null || !initialized || currentLanguage != Instance.defaultLanguage)
        {
            initialized = true;
            Reload();
        }
    }

    public string getLanguage(string key, SpriteText t)
    {
        return getLanguage(key);
    }

    public string getLanguage(string key)
    {
        try
        {
            if (lang == null)
            {
                lang = new Dictionary<string, string>();
                TextAsset txt;
                txt = (TextAsset)Resources.Load("Language-" + Instance.defaultLanguage);
                // Each non-empty line splits at its first space into key and value, and lines
                // without a space are skipped. A later duplicate key overwrites an earlier one.
                // Literal \n becomes a newline and \b a space, so "LbHi Hello\\bthere" maps LbHi
                // to "Hello there".
                string[] lines = txt.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    string[] split = line.Split(new string[] { " " }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length < 2) continue;
                    lang[split[0]] = split[1].Replace("\\n", "\n").Replace("\\b", " ");
                }
            }

            // Devices without vibration look up "SoundOnly" instead of "Sound".
            if (key == "Sound" && !InputManager.supportsVibration())
            {
                key = "SoundOnly";
            }

            // An unknown key is returned unchanged, so untranslated labels show their key.
            if (!lang.ContainsKey(key))
            {
                return key;
            }

            return lang[key];
        }
        catch (Exception e)
        {
            SmartFoxManager.LogError(e.ToString());
        }
        return string.Empty;
    }
}
