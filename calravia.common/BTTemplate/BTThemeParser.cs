/*
 * Holds one shared RightToLeft setting and applies it to a control, and for a form also the
 * mirrored layout.
 */
using System;
using System.Windows.Forms;

namespace calravia.BTTemplate
{
    /// <summary>
    /// Applies the program's look to its forms: the reading direction of the language.
    /// </summary>
    public class BTThemeParser
    {
        private static BTThemeParser _instance;

        /// <summary>
        /// Created on the first call; later calls return the same instance, so every caller shares
        /// one setting.
        /// </summary>
        public static BTThemeParser GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BTThemeParser();
            }
            return _instance;
        }

        public bool RightToLeft { get; set; }

        public void ApplyTheme(Control control)
        {
            control.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
            // Only forms get RightToLeftLayout here; other controls get just RightToLeft.
            Form form = control as Form;
            if (form != null)
            {
                form.RightToLeftLayout = RightToLeft;
            }
        }
    }
}
