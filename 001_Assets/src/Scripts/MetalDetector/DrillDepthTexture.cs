/*
 * Shows a drill core as a one-pixel-wide column texture: each row of the gold sample column
 * becomes a colour from the map icon palette. ShowGold fills the texture, crops the sprite to the
 * rows between the hit point and the drill bottom, and returns the matching slice of samples.
 * PrepareDesc then places up to four depth labels: one at the top, and one at each of the largest
 * jumps between neighbouring samples. CreateDesc reads currentTerrain, so ShowGold must run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GoldDigger
{
	public class DrillDepthTexture : MonoBehaviour
	{
		public Texture2D SpriteTexture;
		private Image _image;
		private int GeologicalDataResY = 40;
		public GameObject DescriptorPref;
		public GameObject DescriptorZero;
		public float Descmaxy = 742;
		public MapIconsMap mapIconMapAsset;
		private GoldTerrainDigger currentTerrain;
		private List<GameObject> _descriptorlist = new List<GameObject>();

		private void Awake()
		{
			if (_image == null)
			{
				_image = GetComponent<Image>();
			}
			// One column of GeologicalDataResY rows, with one texel per gold sample row. The
			// sprite's pivot is at the bottom-left.
			SpriteTexture = new Texture2D(1, GeologicalDataResY, TextureFormat.ARGB32, false);
			_image.sprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0));
			// Point filtering keeps each sample as a hard colour band instead of blending
			// neighbouring rows.
			SpriteTexture.filterMode = FilterMode.Point;

			Color[] pixels = new Color[SpriteTexture.width * SpriteTexture.height];
			for (int i = 0; i < pixels.Length; ++i)
			{
				pixels[i].a = 0;
			}
			SpriteTexture.SetPixels(pixels);
			SpriteTexture.Apply(false);
			DescriptorZero.SetActive(false);
		}

		/// <summary>
		/// Uses the supplied gold samples, or fetches them at the drill point, and returns null
		/// when there are none. The code reads gold[0..GeologicalDataResY-1], so the array must
		/// hold at least that many samples. depth receives the number of rows between the hit point
		/// and the drill bottom.
		/// </summary>
		internal float[] ShowGold(GoldTerrainDigger myTerrain, GoldTerrainDigger.GoldDrillData golddata, out float depth, float[] gold = null)
		{
			depth = 0;

			currentTerrain = myTerrain;

			Color[] mapIconColors = mapIconMapAsset.GoldMapGrillColors;
			float colorIterator = mapIconColors.Length;

			if (gold == null)
			{
				gold = myTerrain.CheckGold(golddata.Point.x, golddata.Point.y);
			}

			if (gold == null)
				return null;

			// Converts the hit height and the hit height minus drill depth into row indices of the
			// gold grid. Rows bottom..top are the ones the drill passed through.
			int top = (int)myTerrain.ConverWorldToGoldCoord(new Vector3(0, golddata.HitY, 0)).y;
			int bottom = (int)myTerrain.ConverWorldToGoldCoord(new Vector3(0, golddata.HitY - golddata.Depth, 0)).y;
			float max = myTerrain._GoldMaxVoxelValue;

			Color[] c = new Color[GeologicalDataResY];
			//relevant for tolerance
			float min = gold.Where(d => d > 0).DefaultIfEmpty(0f).Min() * 0.5f;
			for (int i = 0; i < GeologicalDataResY; i++)
			{
				// Maps each sample to a palette index. Example with 5 colours, min 2, max 10:
				// value 8 gives 0.75*5=3.75, so index 4. Value 10 gives 5, which is clamped to 4.
				// Values at or below min give 0.
				c[i] = (mapIconColors[Mathf.Clamp(Mathf.RoundToInt(Mathf.InverseLerp(min, max, gold[i]) * colorIterator), 0, mapIconColors.Length - 1)]);
				// Forces each row opaque, whatever alpha the palette colour has.
				c[i].a = 1;
			}

			if (SpriteTexture) {
				SpriteTexture.SetPixels(c);
				SpriteTexture.Apply(false);
			}


			Vector4 border = _image.sprite.border;
			border.y = bottom;
			border.w = top;

			if (_image.sprite) {
				Destroy(_image.sprite);
			}

			// Rebuilds the sprite over only the drilled rows. The gold array is sliced to the same
			// rows, so label indices line up with the picture.
			_image.sprite = Sprite.Create(SpriteTexture, new Rect(0, bottom, 1, top - bottom), new Vector2(0, 0));
			gold = gold.Skip(bottom).Take(top - bottom).ToArray();
			PrepareDesc(gold, golddata);

			DescriptorZero.SetActive(true);

			depth = top - bottom;
			return gold;
		}

		private void PrepareDesc(float[] gold, GoldTerrainDigger.GoldDrillData golddata)
		{
			//remove prev desc
			foreach (var desc in _descriptorlist)
			{
				if (desc)
				{
					Destroy(desc);
				}
			}
			_descriptorlist.Clear();

			//first elem
			CreateDesc(0.0f, golddata.Depth, gold[0]);
			//create diff
			float[] golddffernce = new float[gold.Length];
			golddffernce[0] = 0;
			for (int i = 1; i < gold.Length; i++)
			{
				golddffernce[i] = Mathf.Abs(gold[i] - gold[i - 1]);
			}

			//order of biggest
			int[] orderOfDiff = golddffernce.Select((item, index) => new { item, index }).OrderBy(a => a.item).Select(a => a.index).ToArray();

			int j = orderOfDiff.Length - 1;
			//now first three or less
			for (int i = 0; (i < 3) && (i < gold.Length); i++)
			{
				// For n samples at index k, y = k*Descmaxy/(n+1) and depth = (1-k/n)*Depth.
				// Example: n=10, k=4, Descmaxy 742, Depth 5 gives y≈269.8 and depth 3.0. Fewer
				// than three samples give fewer labels.
				CreateDesc(orderOfDiff[j] * Descmaxy / (orderOfDiff.Length + 1),
					(1 - (((float)orderOfDiff[j]) / orderOfDiff.Length)) * golddata.Depth, gold[orderOfDiff[j]]);
				j--;
			}
		}

		private void CreateDesc(float y, float depth, float gold)
		{
			string volume = "/m³";
			var clone = Instantiate(DescriptorPref, DescriptorPref.transform.parent);
			clone.SetActive(true);
			var pos = (clone.transform as RectTransform).anchoredPosition; pos.y = y;
			(clone.transform as RectTransform).anchoredPosition = pos;
			_descriptorlist.Add(clone);
			Text goldDesc = clone.transform.GetChild(0).GetComponent<Text>();
			// Shows gold per unit of the terrain's gold volume, followed by the per-cubic-metre
			// suffix.
			goldDesc.text = GameStateManager.GetFormatedGold(gold / currentTerrain._goldDataVolume) + volume;
			Text depthDesc = clone.transform.GetChild(1).GetComponent<Text>();
			depthDesc.text = "-" + depth.ToString("F1") + "m";
		}
	}
}
