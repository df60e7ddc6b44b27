// Stand-in for the DSkin UI library (DSkin.dll, not served): the FontAwesome glyphs a DSkinIcon
// shows. Only what the suite calls; each is the glyph's code point in the FontAwesome font.
namespace DSkin.Common
{
    public static class FontAwesomeChars
    {
        public const char icon_caret_left = '\uf0d9';
    }
}
