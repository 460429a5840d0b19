// Stand-in for the string decoder that an obfuscator put into the original build (Form2 asks it
// for its font face name). The obfuscator's runtime is not rebuilt: this decodes nothing and
// returns an empty string, so the font falls back to the default face.
namespace btFy13pd5uf4WC4h18
{
    internal static class kgbOBx7BanbFa22Hp9
    {
        internal static string ol99ukmDA(int id)
        {
            return "";
        }
    }
}
