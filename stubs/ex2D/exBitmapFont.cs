// Stand-in for the ex2D plugin's exBitmapFont asset: the glyph advances and kerning pairs that
// the game's text measuring reads.
using System.Collections.Generic;

public class exBitmapFont : UnityEngine.Object
{
    public class CharInfo
    {
        public int id;
        public int xadvance;
    }

    public class KerningInfo
    {
        public int first;
        public int second;
        public int amount;
    }

    public List<CharInfo> charInfos = new List<CharInfo>();
    public List<KerningInfo> kernings = new List<KerningInfo>();

    // A character without a glyph gives null.
    public CharInfo GetCharInfo(int id)
    {
        return charInfos.Find(c => c.id == id);
    }
}
