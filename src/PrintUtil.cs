/*
 * Turns an attribute dictionary into lines in the dictionary's order, with + before zero or
 * positive values, so 0 shows as +0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Util {
    public static class PrintUtil {
        // A line per attribute, such as "Attack +2".
        public static string StatsToString (Dictionary<string, int> attributes) {
            return string.Join("\n", attributes.Select(attribute => attribute.Key + " " + (attribute.Value >= 0 ? "+" : "") + attribute.Value));
        }
    }
}
