/*
 * Tests the quoted CSV parsing behind localization and how LocalizationRouter names tabs from
 * loaded terms. It also tests how LocalizeFont swaps fonts when the language changes and restores
 * them when switching back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : SceneTest
    {
        [Fact]
        public void ParserSplitsQuotedFieldsKeepingCommasNewLinesAndDoubledQuotes()
        {
            // The input mixes a CRLF line end with a quoted field holding a comma, doubled quotes
            // and a bare newline. It must yield three rows, with the doubled quotes collapsed to
            // single ones.
            List<string[]> rows = LocalizeExtensions.SpecialParserForSolbeRa("\"Key\",\"English\"\r\n\"A\",\"x, \"\"y\"\"\nz\"\n\"B\",\"b\"");
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "Key", "English" }, rows[0]);
            Assert.Equal(new[] { "A", "x, \"y\"\nz" }, rows[1]);
            Assert.Equal(new[] { "B", "b" }, rows[2]);
        }

        [Fact]
        public void ParserEndsUnquotedFieldsAtCommasOnly()
        {
            // An unquoted field runs on through new lines: a row ends only after a closing quote.
            List<string[]> rows = LocalizeExtensions.SpecialParserForSolbeRa("a,b\nc,\"d\"\n\"e\",");
            // Here "b\nc" stays one field because no quote closes the first row before it. The
            // trailing comma after "e" adds no empty field.
            Assert.Equal(new[] { "a", "b\nc", "d" }, rows[0]);
            Assert.Equal(new[] { "e" }, rows[1]);
            Assert.Equal(new[] { "a", "b" }, LocalizeExtensions.SpecialParserForSolbeRa("a,b")[0]);
        }

        [Fact]
        public void RouterNamesTabsFromLocalizedTerms()
        {
            // The tab name "My Items" resolves to the key "Tabs.MyItems", so the space is dropped.
            // "Tribe" has no term and falls back to its key "Tabs.Tribe".
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"Tabs.MyItems\",\"My things\"\n");
            var go = new GameObject("Tabs");
            go.SetActive(false);
            var tabs = go.AddComponent<UIWidgets.Tabs>();
            tabs.TabObjects = new[] { new UIWidgets.Tab { Name = "My Items" }, new UIWidgets.Tab { Name = "Tribe" } };
            var router = go.AddComponent<LocalizationRouter>();
            router.LocalizationPrefix = "Tabs.";
            router.Tab = tabs;
            go.SetActive(true);
            Assert.Equal(new[] { "My things", "Tabs.Tribe" }, tabs.ButtonNames);
        }

        [Fact]
        public void FontsAreSwappedPerLanguageAndRestored()
        {
            Font latin = new Font(), cjk = new Font();
            var root = new GameObject("Root");
            root.SetActive(false);
            var text = Make<Text>("Label", root.transform);
            text.font = latin;
            var tmp = Make<TextMeshProUGUI>("Title", root.transform);
            var localizeFont = root.AddComponent<LocalizeFont>();
            // The original fonts are recorded before any language is set, which is what lets
            // switching back to English restore the latin font.
            localizeFont.GetRootFonts();
            LocalizeManager.Instance.LanguageFonts["Japanese"] = cjk;
            LocalizeManager.Instance.CurrentLanguage = "Japanese";
            root.SetActive(true);
            Assert.Same(cjk, text.font);
            // Exactly one TextMeshPro entry is tracked, for the single TextMeshProUGUI under the
            // root.
            Assert.Single(localizeFont.TextMeshProData);
            LocalizeManager.Instance.SetLanguage("English");
            Assert.Same(latin, text.font);
        }
    }
}
