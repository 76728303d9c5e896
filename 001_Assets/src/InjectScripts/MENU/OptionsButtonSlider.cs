/*
 * A multi-choice option shown as a button plus a slider. ButtonValues holds localization keys, the
 * slider spans 0 to Count−1, and the current index is shown as translated text. A click steps to
 * the next value with wraparound, and a slider move rounds to an index. Both raise
 * OnValueChangedEvent unless LockSendEvent is set. SetValue sets the index from code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
    public class OptionsButtonSlider : MonoBehaviour
    {
        public delegate void OnValueChanged(int newValue);
        public event OnValueChanged OnValueChangedEvent;

        public List<string> ButtonValues;
        public Slider Slider;
        public Text CurrentOptionsInfo;
        public bool LockSendEvent;

        private int _currentValue;

        private void Awake()
        {
            Slider = GetComponentInChildren<Slider>();
            // Needs at least one entry; with three values the slider spans 0 to 2.
            Slider.maxValue = ButtonValues.Count - 1;
            Slider.onValueChanged.AddListener(val => SliderValueChanged(val));
        }

        public void OnClick()
        {
            // Wraps around: with three values, 2 becomes 0.
            _currentValue++;
            _currentValue %= ButtonValues.Count;
            // When the value differs, assigning Slider.value runs SliderValueChanged through the
            // listener, which also loads the text and raises the event.
            Slider.value = _currentValue;
            Singleton<LocaleManager>.Instance.LoadText(CurrentOptionsInfo, ButtonValues[_currentValue]);
            if (OnValueChangedEvent != null && !LockSendEvent)
            {
                OnValueChangedEvent(_currentValue);
            }
        }

        public int GetValue()
        {
            return _currentValue;
        }

        public void SliderValueChanged(float val)
        {
            // Rounds, for example 1.6 to 2; the result must index into ButtonValues.
            _currentValue = Mathf.RoundToInt(val);
            Singleton<LocaleManager>.Instance.LoadText(CurrentOptionsInfo, ButtonValues[_currentValue]);
            if (OnValueChangedEvent != null && !LockSendEvent)
            {
                OnValueChangedEvent(_currentValue);
            }
        }

        public void SetValue(int value)
        {
            _currentValue = value;
            // This assignment can also reach SliderValueChanged and so raise the event unless
            // LockSendEvent is set.
            Slider.value = _currentValue;
            // The raw key is written first, then replaced by the translation from LoadText.
            CurrentOptionsInfo.text = ButtonValues[_currentValue];
            Singleton<LocaleManager>.Instance.LoadText(CurrentOptionsInfo, ButtonValues[_currentValue]);
        }

        /// <summary>
        /// Maps the three AnisotropicFiltering modes to indices 0, 1 and 2; any other value only
        /// logs a warning.
        /// </summary>
        public void SetValue(AnisotropicFiltering type)
        {
            switch (type)
            {
                case AnisotropicFiltering.Disable:
                    SetValue(0);
                    break;
                case AnisotropicFiltering.Enable:
                    SetValue(1);
                    break;
                case AnisotropicFiltering.ForceEnable:
                    SetValue(2);
                    break;
                default:
                    Debug.LogWarning("Coś chyba jest nie tak...");
                    break;
            }
        }
    }
}
