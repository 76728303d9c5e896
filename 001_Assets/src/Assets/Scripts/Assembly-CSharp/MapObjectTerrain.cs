/*
 * Draws a terrain's gold deposits as a clickable UI map and turns clicks into legend data. Awake
 * builds a full-resolution texture and a quarter-resolution texture from the terrain's geological
 * grid. RefreshGoldTexture colours both textures from per-cell gold grades, and drill points stay
 * visible through their own alpha. OnPointerClick maps a click to a grid cell, looks up gold data
 * for that cell or for its 4x4 block, and passes the result to the parent MapMenu legend.
 * EnableHighRes decides which texture and which lookup path are in use, and _mapMenu must be found
 * in Awake before any refresh runs.
 */
using RootMotion.FinalIK;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapObjectTerrain : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public Transform objectTransform;

	public GoldTerrainDigger MyTerrain;

	private GoldDigger.MapMenu _mapMenu;

	private Text _text;

	private Image _image;

	private Texture2D SpriteTextureLowRes;

	private Texture2D SpriteTextureHRes;

	private Sprite SpriteLowRes;

	private Sprite SpriteHRes;

	private int _goldres;

	private Vector3 _defaultScale;

	private Vector2 _parentSize;

	private Vector2 _parentSizeInv;

	public Sprite MyAllotmentMap;

	public Material DetailTextureMaterial;

	public float MinMul = 0.9f;

	public int DepthFactor = 4;

	private Transform _grid;

	public Color[] GridColors;

	private bool _isHighRes;

	public GoldTerrainDigger.GoldDrillData lastgoldhit;

	public bool ShowHit;

	public MapObjectTerrain()
	{
	}

	private void Awake()
	{
		if (_image == null)
		{
			_image = GetComponent<Image>();
		}
		if (MyTerrain)
		{
			this.objectTransform = MyTerrain.transform;
			this._goldres = MyTerrain.GeologicalDataResXZ;
			// The low-res texture has one pixel per 4x4 block of cells, so a 128-cell grid gives
			// 32 pixels across; point filtering draws each cell as a hard-edged square.
			this.SpriteTextureHRes = new Texture2D(this._goldres, this._goldres, TextureFormat.ARGB32, false);
			this.SpriteTextureLowRes = new Texture2D(this._goldres / 4, this._goldres / 4, TextureFormat.ARGB32, false);
			// Pivot (0,0) puts each sprite's origin at its bottom-left corner.
			this.SpriteHRes = Sprite.Create(this.SpriteTextureHRes, new Rect(0f, 0f, (float)this.SpriteTextureHRes.width, (float)this.SpriteTextureHRes.height), new Vector2(0f, 0f));
			this.SpriteLowRes = Sprite.Create(this.SpriteTextureLowRes, new Rect(0f, 0f, (float)this.SpriteTextureLowRes.width, (float)this.SpriteTextureLowRes.height), new Vector2(0f, 0f));
			this._image.sprite = this.SpriteLowRes;
			this.SpriteTextureHRes.filterMode = FilterMode.Point;
			this.SpriteTextureLowRes.filterMode = FilterMode.Point;
		}
		this._grid = this.transform.GetChild(0);
		if (this._mapMenu == null)
		{
			this._mapMenu = base.GetComponentInParent<GoldDigger.MapMenu>();
		}
		// The inverse parent size is used in OnPointerClick to turn a local click position into a
		// fraction of the map.
		this._parentSize = (this.transform.parent as RectTransform).sizeDelta;
		this._parentSizeInv = new Vector2(1f / this._parentSize.x, 1f / this._parentSize.y);
		// Showing the gold map from the debug options repaints with alpha 0.8, so every cell
		// becomes visible, not just drill points.
		SROptions.Current.OnShowGoldMap += new Action(this.Current_OnShowGoldMap);
	}

	private void Current_OnShowGoldMap()
	{
		this.RefreshGoldTexture(0.8f);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Enabling repaints with alpha 0, which leaves only drill points visible, because
	/// RefreshGoldTexture gives them their own alpha.
	/// </summary>
	private void OnEnable()
	{
		this.RefreshGoldTexture(0f);
	}

	public void RefreshGoldTexture(float alpha)
	{
		// The palette is copied so that changing alpha here does not alter the shared asset's
		// colours.
		int length = this._mapMenu.mapIconMapAsset.GoldMapGrillColors.Length;
		Color[] goldMapGrillColors = new Color[length];
		Array.Copy(this._mapMenu.mapIconMapAsset.GoldMapGrillColors, goldMapGrillColors, length);
		for (int i = 0; i < length; i++)
		{
			goldMapGrillColors[i].a = alpha;
		}
		if (MyTerrain)
		{
			float[] goldGrades = new float[this._goldres * this._goldres];
			float[] small = new float[this.SpriteTextureLowRes.width * this.SpriteTextureLowRes.height];
			for (int x = 0; x < this._goldres; x++)
			{
				for (int y = 0; y < this._goldres; y++)
				{
					// Grid indices are mirrored on both axes, so texture pixel (0,0) reads terrain
					// cell (res-1, res-1); clicks use the same mirroring.
					float[] goldPitch = this.MyTerrain.CheckGold(this._goldres - x - 1, this._goldres - y - 1);
					// The grade is the mean of the positive layers, scaled down when fewer than
					// DepthFactor layers hold gold: with DepthFactor 4 and positive layers 2 and
					// 4, the mean 3 becomes 3*2/4 = 1.5. A null column gives 0.
					float count = goldPitch == null ? 0f : (float)goldPitch.Count<float>((float d) => d > 0f);
					float goldGradeAvg = count > 0f ? goldPitch.Sum() / count : 0f;
					if (count < (float)this.DepthFactor)
					{
						goldGradeAvg = goldGradeAvg * count / (float)this.DepthFactor;
					}
					if (goldPitch != null)
					{
						goldGrades[x + y * this._goldres] = goldGradeAvg;
					}
					// Each low-res pixel adds a sixteenth of every cell in its 4x4 block, so it
					// ends up holding the block mean.
					int xx = Mathf.FloorToInt((float)x / 4f);
					int yy = Mathf.FloorToInt((float)y / 4f);
					small[xx + yy * this.SpriteTextureLowRes.width] += goldGradeAvg / 16f;
				}
			}
			// Both textures are normalised against the low-res range, and the minimum is scaled by
			// MinMul (0.9 by default), which moves the lower bound down for positive grades.
			float smallMax = small.Max();
			float smallMin = small.Min() * this.MinMul;
			// A grade maps to palette index round(t * length), clamped to the last entry: with 5
			// colours, t = 0.55 gives 2.75, rounded to 3, and t = 1 gives 5, clamped to 4.
			Color[] colors = (from d in goldGrades
			select goldMapGrillColors[Mathf.Clamp(Mathf.RoundToInt(Mathf.InverseLerp(smallMin, smallMax, d) * (float)length), 0, goldMapGrillColors.Length - 1)]).ToArray<Color>();
			Color[] colorsLow = (from d in small
			select goldMapGrillColors[Mathf.Clamp(Mathf.RoundToInt(Mathf.InverseLerp(smallMin, smallMax, d) * (float)length), 0, goldMapGrillColors.Length - 1)]).ToArray<Color>();
			// Drilled cells are forced visible with alpha 1 on the high-res texture and 0.8 on
			// their low-res block, whatever alpha the palette was given.
			foreach (GoldTerrainDigger.GoldDrillData goldDrillPoint in this.MyTerrain.GoldDrillPoints)
			{
				int xx = this._goldres - goldDrillPoint.Point.x - 1;
				int yy = this._goldres - goldDrillPoint.Point.y - 1;
				colors[xx + yy * this._goldres].a = 1f;
				int xl = Mathf.FloorToInt((float)xx / 4f);
				int yl = Mathf.FloorToInt((float)yy / 4f);
				colorsLow[xl + yl * this.SpriteTextureLowRes.width].a = 0.8f;
			}
			// SetPixels takes rows from bottom to top, which matches the x + y * width indexing
			// above; Apply skips mipmaps and keeps the textures readable for GetPixel in click
			// handling.
			this.SpriteTextureLowRes.SetPixels(colorsLow);
			this.SpriteTextureLowRes.Apply(false, false);
			this.SpriteTextureHRes.SetPixels(colors);
			this.SpriteTextureHRes.Apply(false, false);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}

	internal void SetProjectorSquare(bool _markershown)
	{
		this.ShowHit = _markershown;
		// The projector square gets data only when the marker is on and a previous click found
		// gold; otherwise null clears it.
		if (!_markershown || this.lastgoldhit == null)
		{
			this.MyTerrain.SetProjectorSquare(null);
		}
		else
		{
			this.MyTerrain.SetProjectorSquare(this.lastgoldhit);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Vector2 point;
		if (this.MyTerrain && this._mapMenu != null)
		{
			// The local point is divided by the parent size and scaled to grid cells: a click 256
			// units into a 512-wide parent on a 128-cell grid lands on cell 64. Clamping keeps
			// edge clicks inside the grid.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, eventData.position, eventData.pressEventCamera, out point);
			point = Vector3.Scale(point, this._parentSizeInv);
			point = (float)this._goldres * point;
			point.x = Mathf.Clamp(point.x, 0f, (float)(this._goldres - 1));
			point.y = Mathf.Clamp(point.y, 0f, (float)(this._goldres - 1));
			Debug.Log(point);
			if (this._isHighRes)
			{
				int x = Mathf.FloorToInt(point.x);
				int y = Mathf.FloorToInt(point.y);
				// Only visible pixels respond, so after a refresh with alpha 0, only drilled cells
				// can be clicked in high-res mode.
				if (this.SpriteTextureHRes.GetPixel(x, y).a > 0f)
				{
					this.MyTerrain.FindGoldData(this._goldres - x - 1, this._goldres - y - 1, out this.lastgoldhit);
					if (this.lastgoldhit != null)
					{
						float drilledalready;
						float[] result = this._mapMenu.MyLegendGridSection.ShowGold(this.MyTerrain, this.lastgoldhit, out drilledalready, null);
						float rs = this.GetAverageRichspot(result);
						if (result != null)
						{
							// The last argument is 1 for a single cell here, and in the low-res
							// path it is the count returned by GetAverageInBig.
							this._mapMenu.SetGoldDataToLegend(this.lastgoldhit, result, rs, 1f);
						}
						if (this.ShowHit)
						{
							this.SetProjectorSquare(this.ShowHit);
						}
					}
				}
			}
			else
			{
				int x = Mathf.FloorToInt(point.x / 4f);
				int y = Mathf.FloorToInt(point.y / 4f);
				if (this.SpriteTextureLowRes.GetPixel(x, y).a > 0f)
				{
					// Low-res clicks look up the block in block coordinates, mirrored on the
					// quarter-size grid.
					this.lastgoldhit = this.MyTerrain.FindGoldDataLaterBig(this._goldres / 4 - x - 1, this._goldres / 4 - y - 1);
					if (this.lastgoldhit != null)
					{
						// Multiplying by 4 turns the block index back into its lower-left cell on
						// the full grid, which is where the averaging starts.
						x *= 4;
						y *= 4;
						float cound;
						float[] gold = this.GetAverageInBig(x, y, out cound);
						this._mapMenu.ForceDrill = true;
						this._mapMenu.ShowLegend(true);
						float drilledalready2;
						// The averaged column is passed into ShowGold, and ShowGold's result
						// replaces it.
						gold = this._mapMenu.MyLegendGridSection.ShowGold(this.MyTerrain, this.lastgoldhit, out drilledalready2, gold);
						float rs2 = this.GetAverageRichspot(gold);
						if (gold != null)
						{
							this._mapMenu.SetGoldDataToLegend(this.lastgoldhit, gold, rs2, cound);
						}
						if (this.ShowHit)
						{
							this.SetProjectorSquare(this.ShowHit);
						}
					}
				}
				else
				{
					// Clicking an empty block hides the legend and forgets the last hit.
					this._mapMenu.ForceDrill = false;
					this._mapMenu.ShowLegend(false);
					this.lastgoldhit = null;
				}
			}
		}
	}

	/// <summary>
	/// Averages the gold columns of the 4x4 cells starting at (x, y), layer by layer. count rises
	/// for every cell, including cells with no data, so it always ends at 16 and missing cells
	/// count as zero grade.
	/// </summary>
	private float[] GetAverageInBig(int x, int y, out float count)
	{
		float[] sumAvaerage = new float[this.MyTerrain.GeologicalDataResY];
		count = 0f;
		for (int xs = x; xs <= x + 3; xs++)
		{
			for (int ys = y; ys <= y + 3; ys++)
			{
				float[] goldPitch = this.MyTerrain.CheckGold(this._goldres - xs - 1, this._goldres - ys - 1);
				if (goldPitch != null)
				{
					for (int i = 0; i < this.MyTerrain.GeologicalDataResY; i++)
					{
						sumAvaerage[i] += goldPitch[i];
					}
				}
				count += 1f;
			}
		}
		for (int i = 0; i < this.MyTerrain.GeologicalDataResY; i++)
		{
			sumAvaerage[i] /= count;
		}
		return sumAvaerage;
	}

	/// <summary>
	/// Returns the share of positive entries that lie above the midpoint of the normal and extra
	/// densities, both scaled by the data volume: with volume 1 and densities 2 and 6 the threshold
	/// is 4, and [5, 3, 0, 8] gives 2 rich entries out of 3 positive, about 0.67.
	/// </summary>
	private float GetAverageRichspot(float[] gold)
	{
		float Extramiddle = this.MyTerrain.GoldDensityExtra * this.MyTerrain._goldDataVolume;
		float middle = this.MyTerrain.GoldDensity * this.MyTerrain._goldDataVolume;
		float average = (Extramiddle + middle) / 2f;
		float richspotcount = (float)gold.Count((float d) => d > average);
		float diffcount = (float)gold.Count((float d) => d > 0f && d <= average);
		float richSpotsProcent = richspotcount / (diffcount + richspotcount);
		return richSpotsProcent;
	}

	/// <summary>
	/// The material and sprite change only when the sprite differs, so repeated calls with the same
	/// flag do nothing; switching to high-res also clears ForceDrill.
	/// </summary>
	internal void EnableHighRes(bool en)
	{
		this._isHighRes = en;
		if (en)
		{
			if (this._image.sprite != this.SpriteHRes)
			{
				this._image.material = this.DetailTextureMaterial;
				this._image.sprite = this.SpriteHRes;
				this._mapMenu.ForceDrill = false;
				return;
			}
		}
		else if (this._image.sprite != this.SpriteLowRes)
		{
			this._image.material = null;
			this._image.sprite = this.SpriteLowRes;
		}
	}
}
