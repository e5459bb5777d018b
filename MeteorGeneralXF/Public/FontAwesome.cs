namespace MeteorGeneralXF.Public
{
    /// <summary>
    /// The FontAwesome icon font: its family name and the glyphs the pages use (FontAwesome 4
    /// code points).
    /// </summary>
    public static class FontAwesome
    {
        public const string FontFamily = "FontAwesome";

        public const string FA500px = "\uf26e";
        public const string FAAmazon = "\uf270";
        public const string FABuilding = "\uf1ad";
        public const string FACalculator = "\uf1ec";
        public const string FACalendar = "\uf073";
        public const string FACheckCircle = "\uf058";
        public const string FAComment = "\uf075";
        public const string FAEnvelope = "\uf0e0";
        public const string FAFlag = "\uf024";
        public const string FAGears = "\uf085";
        public const string FAGlobe = "\uf0ac";
        public const string FAHandShake = "\uf2b5";
        public const string FAHome = "\uf015";
        public const string FAInfo = "\uf129";
        public const string FAKey = "\uf084";
        public const string FAMapMarker = "\uf041";
        public const string FAMobilePhone = "\uf10b";
        public const string FASearch = "\uf002";
        public const string FASignIn = "\uf090";
        public const string FASignOut = "\uf08b";
        public const string FATimes = "\uf00d";
        public const string FATimesCircle = "\uf057";
        public const string FAUser = "\uf007";
        public const string FAUsers = "\uf0c0";
        public const string FAVenusMars = "\uf228";
    }
}
