/*
 * Shows one NPC's name and its logic, mobility and strength values through write-only properties
 * that push straight into three progress bars and a text label. Visible switches this component's
 * own GameObject, not the serialized canvas.
 */
using Vellenia.GMTK23.UserInterface;
using TMPro;
using UnityEngine;

namespace Vellenia.GMTK23.NPCs.Interface
{
    public class NpcStatsView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _canvas;
        
        [SerializeField]
        private ProgressBar _logic;
        [SerializeField]
        private ProgressBar _mobility;
        [SerializeField]
        private ProgressBar _strength;

        [SerializeField]
        private TextMeshProUGUI _name;

        public bool Visible
        {
            set => gameObject.SetActive(value);
        }
        /// <summary>
        /// Copies the three values at assignment time, so later attribute changes show only after
        /// another assignment.
        /// </summary>
        public NpcAttributes Attributes
        {
            set
            {
                _logic.Value = value.Logic;
                _mobility.Value = value.Mobility;
                _strength.Value = value.Strength;
            }
        }

        public string Name
        {
            set => _name.text = value;
        }
    }
}
