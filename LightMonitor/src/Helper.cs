using System;
using System.Linq;
using System.Windows.Forms;

namespace LightMonitor
{
    /// <summary>
    /// Byte-order and hex-text helpers for the CAN payloads, and the button hover effect of the views.
    /// </summary>
    public static class Helper
    {
        public static ushort ReverseBytes16(ushort value)
        {
            return (ushort)((value >> 8) | (value << 8));
        }

        public static uint ReverseBytes32(uint value)
        {
            return ((uint)ReverseBytes16((ushort)value) << 16) | ReverseBytes16((ushort)(value >> 16));
        }

        public static ulong ReverseBytes64(this ulong value)
        {
            return ((ulong)ReverseBytes32((uint)value) << 32) | ReverseBytes32((uint)(value >> 32));
        }

        /// <summary>
        /// "00000123" gives 00 00 01 23; spaces are skipped and an odd digit count gets a leading 0.
        /// </summary>
        public static byte[] StringToHexByte(this string hex)
        {
            hex = hex.Replace(" ", "");
            if (hex.Length % 2 != 0) hex = "0" + hex;
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>
        /// Lightens every button under control while the mouse is over it.
        /// </summary>
        public static void SetAllButtonDynamicEffect(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Button button)
                {
                    var color = button.BackColor;
                    button.MouseEnter += (s, e) => button.BackColor = ControlPaint.Light(color);
                    button.MouseLeave += (s, e) => button.BackColor = color;
                }
                SetAllButtonDynamicEffect(child);
            }
        }
    }
}
