/*
 * Holds the updater's shared palette and button styles, and swaps the preferred typeface for the
 * fallback where it is not installed. ApplyFontFallback walks a whole control tree, so it belongs
 * after the tree's fonts are set. The install check behind it runs at most once per process,
 * because its answer is cached in a static field. PaintCardBorder is attached as a Paint handler,
 * and the Style methods restyle an existing button in place, with StyleDanger layered on top of
 * StyleSecondary.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace NorriTec
{
    /// <summary>
    /// Shared colors and button styling so every window of the updater looks consistent.
    /// </summary>
    public static class UiTheme
    {
        /// <summary>
        /// VersionStepper takes its connector, state and text colours from this palette.
        /// </summary>
        public static readonly Color Header        = Color.FromArgb(33, 52, 103);
        public static readonly Color HeaderSubText = Color.FromArgb(196, 206, 235);
        public static readonly Color Background    = Color.FromArgb(244, 246, 251);
        public static readonly Color Card          = Color.White;
        public static readonly Color CardBorder    = Color.FromArgb(226, 231, 243);
        public static readonly Color Text          = Color.FromArgb(38, 50, 80);
        public static readonly Color MutedText     = Color.FromArgb(112, 122, 148);
        public static readonly Color Accent        = Color.FromArgb(67, 107, 255);
        public static readonly Color AccentLight   = Color.FromArgb(232, 238, 255);
        public static readonly Color Success       = Color.FromArgb(22, 150, 90);
        public static readonly Color Error         = Color.FromArgb(214, 48, 64);
        public static readonly Color Warning       = Color.FromArgb(214, 128, 20);
        public static readonly Color Neutral       = Color.FromArgb(150, 158, 178);

        /// <summary>The typeface the theme is designed around.</summary>
        public const string PreferredFont = "IRANYekanFN";

        /// <summary>Substituted where the preferred typeface is not installed.</summary>
        public const string FallbackFont = "Tahoma";

        /// <summary>
        /// Null until the first lookup, then holds the answer for the rest of the process.
        /// </summary>
        private static bool? preferredInstalled;

        /// <summary>Whether the preferred typeface is installed; looked up once and cached.</summary>
        private static bool PreferredInstalled
        {
            get
            {
                // Family names are compared exactly and case-sensitively, so any other spelling
                // counts as not installed.
                if (!preferredInstalled.HasValue)
                    using (InstalledFontCollection fonts = new InstalledFontCollection())
                        preferredInstalled = fonts.Families.Any(f => f.Name == PreferredFont);
                return preferredInstalled.Value;
            }
        }

        /// <summary>
        /// Only where the preferred typeface is absent: replaces it throughout the control tree
        /// with the fallback at the same size, style and unit.
        /// </summary>
        public static void ApplyFontFallback(Control root)
        {
            if (PreferredInstalled) return;
            Replace(root);
        }

        private static void Replace(Control control)
        {
            // Only fonts asked for exactly under the preferred name are replaced: a missing family
            // is already substituted, so the name asked for is compared, not the one in use. A child
            // that inherits its parent's font already reports the replaced font and is skipped. A
            // child with its own font is replaced when the recursion reaches it.
            if (control.Font != null && control.Font.OriginalFontName == PreferredFont)
                control.Font = new Font(FallbackFont, control.Font.Size, control.Font.Style, control.Font.Unit);
            foreach (Control child in control.Controls)
                Replace(child);
        }

        public static void PaintCardBorder(object sender, PaintEventArgs e)
        {
            Control c = (Control)sender;
            // DrawRectangle covers one pixel more than the size it is given, so Width - 1 and
            // Height - 1 keep the border inside the control. A 200 by 80 panel gets its outline on
            // columns 0..199 and rows 0..79.
            using (Pen pen = new Pen(CardBorder))
                e.Graphics.DrawRectangle(pen, 0, 0, c.Width - 1, c.Height - 1);
        }

        public static void StylePrimary(Button button)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.BackColor = Accent;
            button.ForeColor = Color.White;
            button.FlatAppearance.BorderColor = Accent;
            // Hover and press use successively darker shades than Accent, so the button darkens as
            // it is pressed.
            button.FlatAppearance.MouseOverBackColor = Color.FromArgb(52, 90, 230);
            button.FlatAppearance.MouseDownBackColor = Color.FromArgb(40, 75, 205);
            button.Cursor = Cursors.Hand;
        }

        public static void StyleSecondary(Button button)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.BackColor = Card;
            button.ForeColor = Text;
            button.FlatAppearance.BorderColor = CardBorder;
            button.FlatAppearance.MouseOverBackColor = AccentLight;
            button.FlatAppearance.MouseDownBackColor = Color.FromArgb(214, 224, 255);
            button.Cursor = Cursors.Hand;
        }

        public static void StyleDanger(Button button)
        {
            // Starts from the secondary look and overrides only the text, border and hover
            // colours; the pressed colour stays the secondary one.
            StyleSecondary(button);
            button.ForeColor = Error;
            button.FlatAppearance.BorderColor = Error;
            button.FlatAppearance.MouseOverBackColor = Color.FromArgb(253, 236, 238);
        }
    }
}
