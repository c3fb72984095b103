/*
 * TryParse splits at the first comma past the start, for example "Last, First". Otherwise it
 * splits at the last space of the trimmed name, so "First Middle Last" gives FirstName "First
 * Middle". Blank input, a single word, or an empty part such as in "Last," returns false with
 * null.
 */
using System;

namespace Tallerel
{
    /// <summary>A display name split as "Last, First" or "First [Middle] Last".</summary>
    public class PersonName
    {
        public string FirstName { get; private set; }
        public string LastName { get; private set; }

        public static bool TryParse(string name, out PersonName personName)
        {
            personName = null;
            if (string.IsNullOrWhiteSpace(name))
                return false;
            var comma = name.IndexOf(',');
            if (comma > 0)
                personName = new PersonName { LastName = name.Substring(0, comma).Trim(), FirstName = name.Substring(comma + 1).Trim() };
            else
            {
                var space = name.Trim().LastIndexOf(' ');
                if (space > 0)
                    personName = new PersonName { FirstName = name.Trim().Substring(0, space).Trim(), LastName = name.Trim().Substring(space + 1) };
            }
            if (personName != null && (personName.FirstName.Length == 0 || personName.LastName.Length == 0))
                personName = null;
            return personName != null;
        }
    }
}
