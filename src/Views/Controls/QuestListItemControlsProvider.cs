/*
 * Holds a reference to a quest list item's reward button widget.
 */
using Assets.Views.Common.UI;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class QuestListItemControlsProvider : MonoBehaviour
    {
        public UIWidget RewardButton;
    }
}
