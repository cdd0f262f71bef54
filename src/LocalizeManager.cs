using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds the terms of the current language and the fonts it needs. Terms are read from the
/// localization CSV (first row: "Key" and the language names). Text components registered through
/// LocalizeFont get the language's font, or their own default font where the language has none.
/// </summary>
public class LocalizeManager
{
    public static LocalizeManager Instance = new LocalizeManager();

    public string CurrentLanguage = "English";
    public Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>();
    public Dictionary<string, Font> LanguageFonts = new Dictionary<string, Font>();
    public Dictionary<string, TMP_FontAsset> LanguageTMPFonts = new Dictionary<string, TMP_FontAsset>();
    private readonly List<LocalizeFont> fonts = new List<LocalizeFont>();

    public void LoadCsv(string csv)
    {
        List<string[]> rows = LocalizeExtensions.SpecialParserForSolbeRa(csv);
        if (rows.Count == 0)
        {
            return;
        }
        string[] header = rows[0];
        for (int r = 1; r < rows.Count; r++)
        {
            for (int c = 1; c < rows[r].Length && c < header.Length; c++)
            {
                if (!Terms.TryGetValue(header[c], out var terms))
                {
                    Terms[header[c]] = terms = new Dictionary<string, string>();
                }
                terms[rows[r][0]] = rows[r][c];
            }
        }
    }

    /// <summary>The term's text in the current language, or null when it has none.</summary>
    public string GetTerm(string key)
    {
        if (Terms.TryGetValue(CurrentLanguage, out var terms) && terms.TryGetValue(key, out var text))
        {
            return text;
        }
        return null;
    }

    public void SetLanguage(string language)
    {
        CurrentLanguage = language;
        foreach (LocalizeFont font in fonts)
        {
            UpdateFonts(font);
        }
    }

    public void AddLocalizeFont(LocalizeFont font)
    {
        if (!fonts.Contains(font))
        {
            fonts.Add(font);
        }
    }

    public void RemoveLocalizeFont(LocalizeFont font)
    {
        fonts.Remove(font);
    }

    public void UpdateFonts(LocalizeFont font)
    {
        LanguageFonts.TryGetValue(CurrentLanguage, out Font f);
        LanguageTMPFonts.TryGetValue(CurrentLanguage, out TMP_FontAsset tmp);
        foreach (var data in font.TextData)
        {
            if (f != null) data.SetFont(f); else data.SetDefault();
        }
        foreach (var data in font.TextMeshProData)
        {
            if (tmp != null) data.SetFont(tmp); else data.SetDefault();
        }
    }
}
