/*
 * Raises ToggleStatsView with true when the mouse enters this object's collider and with false
 * when it leaves.
 */
using System;
using UnityEngine;

namespace Vellenia.GMTK23.NPCs.Interface
{
    public class StatsViewTrigger : MonoBehaviour
    {
        public event EventHandler<bool> ToggleStatsView;

        private void OnMouseEnter()
        {
            ToggleStatsView?.Invoke(this, true);
        }
        
        private void OnMouseExit()
        {
            ToggleStatsView?.Invoke(this, false);
        }
    }
}
