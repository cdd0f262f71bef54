public static class LocalizeStringExtensions
{
    /// <summary>
    /// The text is a term key, which a leading '$' marks: it becomes the term's text in the current
    /// language, or stays as it is (without the '$') where no term is found. The arguments fill {0},
    /// {1}, ...
    /// </summary>
    public static string Localize(this string text, params object[] args)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        string key = text[0] == '$' ? text.Substring(1) : text;
        text = LocalizeManager.Instance.GetTerm(key) ?? key;
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }

    /// <summary>A dialog-box text: localized as Localize does, with no arguments.</summary>
    public static string DB(this string text)
    {
        return text.Localize();
    }
}
