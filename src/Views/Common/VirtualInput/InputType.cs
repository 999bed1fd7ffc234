/*
 * Defines the Android text input kinds, the keyboard buttons as flags, and a listener that
 * receives input results and keyboard size changes.
 */
using System;

namespace Assets.Views.Common.VirtualInput
{
    /// <summary>
    /// Values start at 1, so default(AndroidInputType) is not a declared member.
    /// </summary>
    public enum AndroidInputType
    {
        SingleLine = 1,
        MultiLine = 2,
        Password = 3,
        Number = 4,
    }

    /// <summary>
    /// Buttons are bits, for example Ok | Cancel = 3.
    /// </summary>
    [Flags] public enum AndroidInputButton : int
    {
        Ok = 1,
        Cancel = 2,
        Copy = 4
    }

    public interface IAndroidInputListener
    {
        /// <summary>
        /// Receives the button that was pressed together with the text that was entered.
        /// </summary>
        void OnRecieve(AndroidInputButton button, string str);
        void OnKeyboardSizeChange(int size);
    }
}
