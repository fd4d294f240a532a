/*
 * UI panel for a tooltip: Populate copies a TooltipData's title, description and price into the
 * three text fields, replacing whatever they showed.
 */
using TMPro;
using UnityEngine;

namespace Vellenia.GMTK23.UserInterface
{
    public class Tooltip: MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _description;
        [SerializeField] private TextMeshProUGUI _price;

        public void Populate(TooltipData data)
        {
            _title.text = data.Title;
            _description.text = data.Description;
            _price.text = data.Price;
        }
    }
}
