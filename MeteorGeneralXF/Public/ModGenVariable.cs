/*
 * Holds the app-wide theme as mutable static properties, grouped in nested static classes for
 * colors, font sizes, padding and spacing, plus one static string token. Each property starts at a
 * fixed default, either a literal or a value read from ModGenPub.MeteorColor, and any code may
 * assign a new value at runtime. Nothing here signals a change, so a control that copied a value
 * earlier keeps the old one until it reads the property again.
 */
using Xamarin.Forms;

namespace MeteorGeneralXF.Public
{
    /// <summary>
    /// The themed values that controls read. They are settable static properties because
    /// ModLibPublic.SubSetThemeVariable sets them by reflection from the theme rows: varNmspace
    /// names the class (e.g. "MeteorGeneralXF.Public.ModGenVariable+MeteorColor") and varTCompNm
    /// the property. Start values come from ModGenPub.MeteorColor.
    /// </summary>
    public static class ModGenVariable
    {
        /// <summary>
        /// Starts as an empty string rather than null, though the setter accepts any value, null
        /// included.
        /// </summary>
        public static string CurrentGCMDeviceToken { get; set; } = "";

        #region " Color "
        /// <summary>
        /// The initializers below run once, when this nested class is first touched; the
        /// ModGenPub.MeteorColor values are copied at that moment (Color is a struct), so later
        /// changes there do not reach these properties.
        /// </summary>
        public static class MeteorColor
        {
            public static Color Primary { get; set; } = ModGenPub.MeteorColor.Primary;
            /// <summary>
            /// Most Text properties default to white; DefaultText, Title and Subtitle instead
            /// default to grays, for text on light backgrounds such as Default.
            /// </summary>
            public static Color PrimaryText { get; set; } = Color.White;
            public static Color PrimaryDark { get; set; } = ModGenPub.MeteorColor.PrimaryDark;
            public static Color PrimaryFade { get; set; } = ModGenPub.MeteorColor.PrimaryLightFade;
            public static Color Separator { get; set; } = ModGenPub.MeteorColor.GrayLight;
            public static Color Control { get; set; } = ModGenPub.MeteorColor.Gray;
            public static Color ControlField { get; set; } = ModGenPub.MeteorColor.GrayDark;
            public static Color WindowBackground { get; set; } = ModGenPub.MeteorColor.WindowBackground;
            public static Color Default { get; set; } = Color.White;
            public static Color DefaultText { get; set; } = ModGenPub.MeteorColor.GrayDark;
            public static Color Info { get; set; } = ModGenPub.MeteorColor.Info;
            public static Color InfoText { get; set; } = Color.White;
            public static Color Warning { get; set; } = ModGenPub.MeteorColor.Warning;
            public static Color WarningText { get; set; } = Color.White;
            public static Color Danger { get; set; } = ModGenPub.MeteorColor.Danger;
            public static Color DangerText { get; set; } = Color.White;
            public static Color Success { get; set; } = ModGenPub.MeteorColor.Success;
            public static Color SuccessText { get; set; } = Color.White;
            public static Color Disabled { get; set; } = ModGenPub.MeteorColor.Gray;
            public static Color DisabledText { get; set; } = Color.White;
            public static Color White { get; set; } = Color.White;
            public static Color Title { get; set; } = ModGenPub.MeteorColor.GrayDark;
            public static Color Subtitle { get; set; } = ModGenPub.MeteorColor.Gray;
        }
        #endregion

        #region " Font Size "
        public static class MeteorFontSize
        {
            /// <summary>
            /// Font sizes in device-independent units; Small, Normal and Large form a 12/14/18
            /// scale beside the role-specific sizes.
            /// </summary>
            public static double Primary { get; set; } = 16;
            public static double Title { get; set; } = 22;
            public static double Subtitle { get; set; } = 18;
            public static double GroupTitle { get; set; } = 16;
            public static double Control { get; set; } = 14;
            public static double ControlIcons { get; set; } = 18;
            public static double MenuIcons { get; set; } = 20;
            public static double Small { get; set; } = 12;
            public static double Normal { get; set; } = 14;
            public static double Large { get; set; } = 18;
        }
        #endregion

        #region " Padding "
        public static class MeteorPadding
        {
            /// <summary>
            /// One value gives a uniform Thickness: 10 on left, top, right and bottom.
            /// </summary>
            public static Thickness Page { get; set; } = new Thickness(10);
            /// <summary>
            /// Two values mean horizontal then vertical: 10 on left and right, 5 on top and bottom.
            /// </summary>
            public static Thickness GroupTitle { get; set; } = new Thickness(10, 5);
            public static Thickness GroupBody { get; set; } = new Thickness(10);
            public static Thickness MenuGroup { get; set; } = new Thickness(10, 5);
            public static Thickness MenuItems { get; set; } = new Thickness(15, 5);
            public static Thickness RepeaterHeader { get; set; } = new Thickness(10, 5);
            public static Thickness RepeaterItems { get; set; } = new Thickness(10, 5);
            public static Thickness SearchPanel { get; set; } = new Thickness(10, 5);
        }
        #endregion

        #region " Spacing "
        public static class MeteorSpacing
        {
            /// <summary>
            /// Plain doubles for the gap between a layout's children, unlike the inner margins
            /// above; Page is 10 and every other entry 5.
            /// </summary>
            public static double Page { get; set; } = 10;
            public static double GroupTitle { get; set; } = 5;
            public static double GroupBody { get; set; } = 5;
            public static double MenuGroup { get; set; } = 5;
            public static double MenuItems { get; set; } = 5;
            public static double RepeaterHeader { get; set; } = 5;
            public static double RepeaterItems { get; set; } = 5;
            public static double SearchPanel { get; set; } = 5;
        }
        #endregion
    }
}
