/*
 * Declares the contract for a press-handling control: click, long-press, press and release events,
 * plus click and long-press sounds and a switch to enable each of those two gestures.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    public interface IPressHandler
    {
        event Action Clicked;
        event Action LongPressed;
        event Action Pressed;
        event Action Released;

        AudioClip ClickSound { get; set; }
        AudioClip LongPressSound { get; set; }
        bool ClickEnabled { get; set; }
        bool LongPressEnabled { get; set; }
    }
}
