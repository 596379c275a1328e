/*
 * Turns plain text into HTML line breaks, while capping how many consecutive blank lines become
 * breaks.
 */
using System.IO;
using System.Text;
using System.Web.UI;
using DotNetNuke.Common.Utilities;

namespace DotNetNuke.Modules.ActiveSocialMigrator.Utilities
{
    public class Text
    {
        internal static string InsertLineBreaks(string s)
        {
            // Uses a default cap of 20 consecutive blank lines.
            return InsertLineBreaks(s, 20);
        }

        /// <summary>
        /// Each line gets &lt;br /&gt; until a run of blank lines reaches MaxBlankLines. With a cap
        /// of 2, the lines a, empty, empty, empty, b become a&lt;br /&gt;&lt;br /&gt;b&lt;br /&gt;.
        /// An empty string returns empty.
        /// </summary>
        internal static string InsertLineBreaks(string s, int MaxBlankLines)
        {
            var newS = new StringBuilder();
            var BlankLines = 0;
            using (var sr = new StringReader(s))
            {
                while (sr.Peek() >= 0)
                {
                    var line = sr.ReadLine();
                    if (line.Length == 0)
                    {
                        BlankLines++;
                    }
                    else
                    {
                        BlankLines = 0;
                    }
                    if (BlankLines < MaxBlankLines)
                    {
                        newS.Append(line + "<br />");
                    }
                    else
                    {
                        newS.Append(line);
                    }
                }
            }
            return newS.ToString();
        }
    }
}//end namespace
