/*
 * Shared, writable static defaults for text colors and on/off symbols, plus the switch type name
 * taken from EldalorDocSwitch.
 */
using System.Drawing;

namespace BelviVel
{
    public static class EldalorDocCommonSettings
    {
        public static Color TextColor = Color.Blue;
        public static Color TextOnColor = Color.Red;
        public static Color TestOffColor = Color.Red;

        public static Image SymbolOn = null;
        public static Image SymbolOff = null;

        public static readonly string TypeSwitch = EldalorDocSwitch.s_TypeSwitch;
    }
}
