public static class LocalizeStringExtensions
{
    /// <summary>
    /// A text starting with '$' is a term key: it becomes the term's text in the current language
    /// (the key itself without '$' where no term is found). The arguments fill {0}, {1}, ...
    /// </summary>
    public static string Localize(this string text, params object[] args)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        if (text[0] == '$')
        {
            text = LocalizeManager.Instance.GetTerm(text.Substring(1)) ?? text.Substring(1);
        }
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }

    /// <summary>A dialog-box text: localized as Localize does, with no arguments.</summary>
    public static string DB(this string text)
    {
        return text.Localize();
    }
}
