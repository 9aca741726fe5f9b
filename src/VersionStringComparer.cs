/*
 * Compares dotted version strings ("1.2.3") down to a chosen depth; missing parts count as "0".
 */
public static class VersionStringComparer
{
    public enum Level
    {
        Major = 1,
        Minor = 2,
        Patch = 3,
    }

    // 例: "1.2.3" と "1.2.0" は Minor までなら同じ、Patch までなら違う。nullは常に違う
    public static bool Equals(string a, string b, Level level)
    {
        if (a == null || b == null)
        {
            return false;
        }
        string[] x = a.Split('.');
        string[] y = b.Split('.');
        for (int i = 0; i < (int)level; i++)
        {
            if (Part(x, i) != Part(y, i))
            {
                return false;
            }
        }
        return true;
    }

    static string Part(string[] parts, int i)
    {
        return i < parts.Length ? parts[i].Trim() : "0";
    }
}
