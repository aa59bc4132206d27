using R2API;

namespace GrimmMod.Modules
{
    public static class Language
    {
        // The English text of a token.
        public static void Add(string token, string text) => LanguageAPI.Add(token, text);
    }
}
