/*
 * Finds, among a list of family URLs, the one that best matches a lost-children URL.
 * GetClosestFamilyUrl rewrites the input into a default family URL, then tries three matches in
 * turn: a full prefix match, a prefix match on the parts before '?', and the longest list entry
 * contained in that path. It returns null when all three fail. GetClosestFamilyUrlIndex turns that
 * result into a list position.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElneRex.Helpers
{
    public class GnbHelper
    {
        public GnbHelper()
        {
        }

        public static string GetClosestFamilyUrl(List<string> familyUrls, string lostChildrenUrl)
        {

            // Rewrites the lost-children URL into the family form; a null input throws here.
            var defaultFamilyUrl = lostChildrenUrl
                                           .Replace("gameinfo", "gnb")
                                           .Replace("gameinfo-alias-2", "gnb")
                                           .Replace("gameinfo-alias-3", "gnb")
                                           .Replace("gameinfo-alias-4", "gnb")
                                           .Replace("gameinfo-alias-5", "gnb")
                                           .Replace("gameinfo-alias-6", "gnb")
                                           .Replace("gameinfo-alias-7", "gnb")
                                           .Replace(".aspx", ".php")
                                           .Replace(".aspx-alias-2", ".php")
                                           .Replace(".aspx-alias-3", ".php")
                                           .Replace(".aspx-alias-4", ".php")
                                           .Replace(".aspx-alias-5", ".php")
                                           .Replace(".aspx-alias-6", ".php")
                                           .Replace(".aspx-alias-7", ".php")
                                           .Replace("family-query", "?familyid=116&luakorean=true");

            // First pass: the first entry that begins with the whole rewritten URL, query
            // included.
            var nextFamilyUrl = familyUrls.FirstOrDefault(d => d.IndexOf(defaultFamilyUrl) == 0);

            if (string.IsNullOrEmpty(nextFamilyUrl))
            {
                var keyPath = defaultFamilyUrl.Split('?')[0];
                // Query strings are stripped in order, so positions still line up with familyUrls.
                var withoutParamsFamilyUrls = familyUrls.Select(d => d.Split('?')[0]).ToList();

                nextFamilyUrl = withoutParamsFamilyUrls.FirstOrDefault(d => d.IndexOf(keyPath) == 0);
                
                if (!string.IsNullOrEmpty(nextFamilyUrl))
                {
                    int index = withoutParamsFamilyUrls.IndexOf(nextFamilyUrl);
                    // Returns the original entry with its query string, not the stripped copy.
                    return familyUrls[index];
                } 

                // Last pass: entries wholly contained in keyPath, closest in length first; for a
                // 20-character keyPath, a 16-character entry beats a 10-character one.
                nextFamilyUrl = familyUrls
                                           .Where(d => keyPath.Contains(d))
                                           .OrderBy(d => keyPath.Length - d.Length)
                                           .FirstOrDefault();

                if (!string.IsNullOrEmpty(nextFamilyUrl))
                {
                    return nextFamilyUrl;
                }                 

                return null;               
            }
            else
            {
                return nextFamilyUrl;
            }
        }


        public static int GetClosestFamilyUrlIndex(List<string> familyUrls, string lostChildrenUrl)
        {
            var closestFamilyUrl = GetClosestFamilyUrl(familyUrls, lostChildrenUrl);
            if (string.IsNullOrEmpty(closestFamilyUrl))
            {
                // -1 means no match; otherwise IndexOf gives the first position, so duplicates
                // yield the earliest index.
                return -1;
            }

            return familyUrls.IndexOf(closestFamilyUrl);
        }
    }
}
