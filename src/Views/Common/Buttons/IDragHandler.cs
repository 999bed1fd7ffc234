/*
 * Describes a pressable, draggable control: a list of click delegates, sounds for click and long
 * press, events for press, release, long press and drag, and a switch for each of click, long
 * press and drag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    public interface IDragHandler
	{
        List<EventDelegate> OnClicked { get; }
		
        AudioClip ClickSound { get; set; }
		AudioClip LongPressSound { get; set; }

        event Action LongPressed;
		event Action Pressed;
		event Action Released;
        /// <summary>
        /// Draged passes a Vector2 with each drag notification.
        /// </summary>
        event Action<Vector2> Draged;

		bool ClickEnabled { get; set; }
        bool LongPressEnabled { get; set; }
        bool DragEnabled { get; set; }
	}
}
