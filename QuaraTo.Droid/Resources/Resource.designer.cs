// The ids of the Android resources under Resources/, as the Android build generates them.
namespace QuaraTo.Droid
{
    /// <summary>
    /// Resource ids.
    /// </summary>
    public partial class Resource
    {
        /// <summary>Layouts (Resources/layout).</summary>
        public partial class Layout
        {
            /// <summary>Resources/layout/Toolbar.xml.</summary>
            public const int Toolbar = 0x7f0b0001;
        }

        /// <summary>Styles (Resources/values/styles.xml).</summary>
        public partial class Style
        {
            /// <summary>QuaraToTheme.</summary>
            public const int QuaraToTheme = 0x7f100001;
        }
    }
}
