using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DalvoDor.EGSystem
{
	/// <summary>
	///EGGui colorPicker - Behaviour.
	///Picks a color from a palette image and shows its RGB values.\n
	///	The panel can be dragged and reset to its start position.
	/// </summary>
	public class EGGuiColorPicker : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private Transform myTransform;
		private Vector3 startPosition;

		public Sprite ColorPaletteTexture;
		public Image UIColorPalette;
		public Image ColorSelected;
		public Color StartColor;
		public Color OutputColor;
		public Text LabelRedText;
		public Text LabelGreenText;
		public Text LabelBlueText;


		private bool debug = false;

		private void Start()
		{
			myTransform = transform;
			startPosition = myTransform.position;
			UIColorPalette.sprite = ColorPaletteTexture;
			UIColorPalette.rectTransform.sizeDelta = new Vector2(ColorPaletteTexture.texture.width, ColorPaletteTexture.texture.height);
			debug = true;
		}

		/// <summary>
		///Palette color selection event trigger.
		/// </summary>
		public void PaletteColorSelection()
		{
			if (debug) 
			{
				Debug.Log("UIColorPalette RectTransform Position: " + UIColorPalette.rectTransform.position);
				Debug.Log("UIColorPalette RectTransform sizeDelta: " + UIColorPalette.rectTransform.sizeDelta);
			}

			PickColorFromImage();
		}
		private void PickColorFromImage()
		{
			//Get a mouse position.
			Vector2 pickPosition = Input.mousePosition;
			if (debug)
			{
				Debug.Log("Input.mousePosition:(X)" + pickPosition.x + ", (Y)" + pickPosition.y);
			}
			//http://answers.unity3d.com/questions/457723/how-to-get-mouse-position-relative-to-current-canv.html

			//convert to relative mouse pos for pixel ref of rectangle image.

			float offsetX = pickPosition.x - UIColorPalette.rectTransform.position.x;
			float offsetY = pickPosition.y - UIColorPalette.rectTransform.position.y;
			if (debug)
			{
				Debug.Log("Relative PickPosition: aaa (X)" + offsetX + " bbb(Y)" + offsetY);
			}

			int xx = (int)(UIColorPalette.rectTransform.sizeDelta.x / 2 + offsetX);

			//To get the pixel 0,0 to be bottom left i have to offset
			//image height - relative mouse pos y
			int yy = (int)(UIColorPalette.rectTransform.sizeDelta.y - UIColorPalette.rectTransform.sizeDelta.y / 2 + offsetY);
			if (offsetY < 0)
				yy = (int)(UIColorPalette.rectTransform.sizeDelta.y / 2 + offsetY);

			if (debug)
			{
				Debug.Log("GetPixel coords: aaa2(X)" + xx + " bbb2(Y)" + yy);
			}


			Color col = ColorPaletteTexture.texture.GetPixel(xx, yy);
			SetColorSelected(col);
			SetOutputColor(col);
			DisplayRGBA(col);
		}

		private void PickColorFromEyeDrop()
		{
		}

		public void SetStartColor(Color col)
		{
			StartColor = col;
			SetOutputColor(StartColor);
			DisplayRGBA(StartColor);
		}

		private void SetColorSelected(Color col)
		{
			//2D
			ColorSelected.color = new Color(
				col.r,
				col.g,
				col.b,
				0.8f);
		}

		/// <summary>
		/// Sets the image color to the top panel start color.
		/// </summary>
		public void ShowStartColor()
		{
			SetOutputColor(StartColor);
		}

		/// <summary>
		/// Sets the image color to the middle panel color selected item.
		/// </summary>
		public void ShowSelectedColor()
		{
			SetOutputColor(ColorSelected.color);
		}
		private void SetOutputColor(Color col)
		{
			OutputColor = col;
		}

		private void DisplayRGBA(Color col)
		{
			LabelRedText.text = col.r.ToString();
			LabelGreenText.text = col.g.ToString();
			LabelBlueText.text = col.b.ToString();
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			myTransform.position = Input.mousePosition;	
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
			
		}

		public void ResetPosition()
		{
			myTransform.position = startPosition;
		}
	}
}
