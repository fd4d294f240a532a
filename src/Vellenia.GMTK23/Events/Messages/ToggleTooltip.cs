/*
 * Event message asking to show or hide the tooltip of an item button.
 */
using Vellenia.GMTK23.Inventory.Interface;

namespace Vellenia.GMTK23.Events.Messages
{
    public class ToggleTooltip : IEventMessage
    {
        public ItemButton Button;
        public bool Visible;
    }
}
