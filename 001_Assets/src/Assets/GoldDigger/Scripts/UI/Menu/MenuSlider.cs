/*
 * Menu row wrapping a child Slider. While this row has EventSystem focus and the horizontal axis
 * is pushed above 0.9, the slider moves at the axis rate per unscaled second, so it still moves
 * when time scale is zero. Two labels mirror the value as a percentage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MenuSlider : MonoBehaviour, IMenuSelectable
	{
		public Slider MySlider;
		public Button MyButton;
		public Text SliderValue1;
		public Text SliderValue2;

		private void Awake()
		{
			MyButton = GetComponent<Button>();
			MySlider = GetComponentInChildren<Slider>();
		}

		private void Update()
		{
			if (EventSystem.current.currentSelectedGameObject == base.gameObject && Mathf.Abs(InputManager.GetAxisRaw("UI_Horizontal")) > 0.9f)
			{
				MySlider.value += InputManager.GetAxisRaw("UI_Horizontal") * Time.unscaledDeltaTime;
			}
		}

		private void UpdateSliderValues()
		{
			SliderValue1.text = Utils.ToPct(MySlider.value);
			SliderValue2.text = Utils.ToPct(MySlider.value);
		}

		private void OnEnable()
		{
			// The listener is added on every enable and cleared on disable, so repeated enables do
			// not stack refresh listeners.
			MySlider.onValueChanged.AddListener(delegate(float v)
			{
				UpdateSliderValues();
			});
			UpdateSliderValues();
		}

		private void OnDisable()
		{
			MySlider.onValueChanged.RemoveAllListeners();
		}

		public float GetValue()
		{
			return MySlider.value;
		}

		public void SetValue(float value)
		{
			if (MySlider.value != value)
			{
				MySlider.value = value;
			}
		}
	}
}
