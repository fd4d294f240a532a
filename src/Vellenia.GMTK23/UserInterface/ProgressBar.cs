/*
 * Bar that sizes a filler RectTransform in proportion to a value out of _maxValue, along either
 * the width or the height. The bar's size is measured at the end of the frame after each enable.
 * Values set before that are only stored, then applied once the size is known.
 */
using System.Collections;
using UnityEngine;

namespace Vellenia.GMTK23.UserInterface
{
    public class ProgressBar: MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField] private int _maxValue;
        [SerializeField] private int _initialValue;
        [SerializeField] private ProgressDirection _progressDirection;
        [SerializeField] private DisplayFashion _displayFashion = DisplayFashion.CurrentValueWithMaximum;

        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private RectTransform _fillerTransform;

        /// <summary>
        /// Full length of the bar in UI units along the chosen direction; 0 until CountSize has
        /// run.
        /// </summary>
        private float _size = 0;
        
        /// <summary>
        /// Last value set, rounded to an int; it is reapplied after measuring and kept by
        /// RewriteMaxValue when asked.
        /// </summary>
        private int _currentValue;
        
        public int MaxValue => _maxValue;
        public int InitialValue => _initialValue;
        
        public float Value
        {
            set
            {
                if (_size == 0)
                {
                    _currentValue = Mathf.RoundToInt(value);
                    return;
                }

                // Simplifies to value / max * size: with max 10 and a 200-unit bar, a value of 5
                // gives a 100-unit filler.
                var newValue = value / _maxValue * 100 * _size / 100;
                _currentValue = Mathf.RoundToInt(value);

                FillerSize = newValue;
            }
        }

        private float FillerSize
        {
            set
            {
                // Lengths below 1 unit collapse to empty and lengths above the bar are capped, so
                // values over the maximum show a full bar.
                if (value < 1)
                    value = 0;

                if (value > _size)
                    value = _size;

                // Only the axis being filled gets the length; the other sizeDelta component is set
                // to 0.
                var newSizeDelta = _progressDirection == ProgressDirection.LeftToRight 
                    ? new Vector2(value, 0) 
                    : new Vector2(0, value);
                
                _fillerTransform.sizeDelta = newSizeDelta;
            }
        }

        public void RewriteMaxValue(int newMax, bool keepCurrentValue = false)
        {
            // Both the maximum and the initial value become newMax. The bar then shows full, or
            // the previous rounded value against the new maximum.
            _maxValue = _initialValue = newMax;
            Value = keepCurrentValue ? _currentValue : newMax;
        }

        private void OnEnable() => StartCoroutine(SetUp());

        private IEnumerator SetUp()
        {
            // Measuring at the end of the frame reads the rect after layout has run for it.
            yield return new WaitForEndOfFrame();
            CountSize();
            Value = _currentValue;
        }

        private void CountSize()
        {
            _size = _progressDirection == ProgressDirection.LeftToRight ? _rectTransform.rect.width : _rectTransform.rect.height;
            // The filler starts full until Value sets its real length.
            FillerSize = _size;
        }


        public enum ProgressDirection
        {
            LeftToRight,
            DownToTop
        }
    }
}
