/*
 * Turns plain text into a sequence of Runs and Hyperlinks, one Hyperlink for each URL the regex
 * finds, keeping the surrounding text in order between them. If anything throws, the partial
 * result is dropped and the whole text comes back as one Run.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ElviRix.Silverlight.Utility
{
    public class UrlParserHelper
    {
        public static IList<Inline> ParseContent(string content)
        {
            // Uses a fixed light-blue link brush and no text decorations.
            return ParseContent(content, new SolidColorBrush(Color.FromArgb(0xFF, 0x47, 0xB4, 0xE8)), null);
        }
        public static IList<Inline> ParseContent(string content, Brush hyperlinkForeground, TextDecorationCollection textDecoration)
        {
            IList<Inline> inlines = new List<Inline>();
            try
            {
                var matches =
                    Regex.Matches(content, @"(https?|ftp|file)://[-A-Z0-9+&@#/%?=~_|$!:.]*[A-Z0-9+&@#/%=~_|$]",
                        RegexOptions.IgnoreCase);
                // oldIndex is the position just past the previous match, where the next plain text
                // starts.
                int matchIndex = 0, oldIndex = 0;
                // Text without links, including an empty string, becomes a single Run.
                if (matches.Count == 0)
                {
                    var matchRun = new Run()
                                       {
                                           Text = content
                                       };
                    inlines.Add(matchRun);
                    return inlines;
                }
                while (matchIndex < matches.Count)
                {
                    var match = matches[matchIndex];
                    // Emits any plain text between the previous match and this one.
                    if (match.Index > oldIndex)
                    {
                        var right = new Run();
                        right.Text = content.Substring(oldIndex, match.Index - oldIndex);
                        inlines.Add(right);
                    }
                    var link = new Hyperlink()
                                   {
                                       TargetName = "_blank",
                                       NavigateUri = new System.Uri(content.Substring(match.Index, match.Length)),
                                       TextDecorations = textDecoration
                                   };
                    link.Inlines.Add(new Run()
                                         {
                                             Text = content.Substring(match.Index, match.Length),
                                             Foreground = hyperlinkForeground
                                         });
                    inlines.Add(link);
                    oldIndex = match.Index + match.Length;
                    if (matchIndex == matches.Count - 1 && oldIndex < content.Length)
                    {
                        var left = new Run();
                        left.Text = content.Substring(oldIndex, content.Length - oldIndex);
                        inlines.Add(left);
                    }
                    matchIndex++;
                }
            }
            catch
            {
                // Discards inlines built before the failure so that no partial sequence is
                // returned.
                inlines.Clear();
                var matchRun = new Run()
                                   {
                                       Text = content
                                   };
                inlines.Add(matchRun);
                return inlines;
            }
            return inlines;
        }
    }
}
