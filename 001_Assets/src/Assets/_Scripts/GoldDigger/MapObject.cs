/*
 * Places a UI icon on the map at the map position of a world Transform; for terrain overlays it
 * also paints a per-cell gold texture. UpdatePosition maps the tracked object's world X and Z
 * between the corners taken from the parent MapMenu into anchoredPosition. It also sizes overlays
 * to the terrain's share of the mapped area. Each frame, icons other than overlays counter their
 * parent's scale to keep a fixed on-screen size, and grow while hovered. Clicks go through
 * MapMenu.GrayAll, then mark this icon as the selection in white. Reset teleports according to the
 * tracked object and re-places the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

public class MapObject : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public RectTransform MapRect;
    public Transform objectTransform;
    public string localeKey;
    public bool notGrayable;
    public bool IsGoldMap;
    public bool IsStaticPos;
    public Sprite MyAllotmentMap;
    public Vector3 UpLeft = new Vector3(1539f, 100.1f, -1258.26f);
    public Vector3 DownRight = new Vector3(-1.75f, 100.1f, 201.25f);
    public GoldTerrainDigger MyTerrain;
    GoldDigger.MapMenu _mapMenu;

    Text _text;
    Image _image;

    Texture2D SpriteTexture;
    int _goldres;

    public bool _hasAwaken = false;
    bool _isPlayer;
    SellableObject _mySellableObject;
    Vector3 _defaultScale;
    bool _IsZoomed = false;

    Vector2 _parentSize;
    Vector2 _parentSizeInv;
    void Awake()
    {
        if (_image == null)
        {
            _image = this.GetComponent<Image>();
        }
        if (IsGoldMap && MyTerrain)
        {
            objectTransform = MyTerrain.transform;

            // Uses one texel per geological data cell. Point filtering keeps the cells as
            // hard-edged squares, and the sprite pivot is bottom-left.
            _goldres = MyTerrain.GeologicalDataResXZ;
            SpriteTexture = new Texture2D(_goldres, _goldres, TextureFormat.RGBA32, false);
            _image.sprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0));
            SpriteTexture.filterMode = FilterMode.Point;
        }
        _hasAwaken = true;
        // The player's icon is recognized by the tracked object's name.
        if (objectTransform && objectTransform.name == "Player")
        {
            _isPlayer = true;
        }

        if (IsStaticPos && IsGoldMap)
        {
            _parentSize = (transform.parent as RectTransform).sizeDelta;
            _parentSizeInv = new Vector2(1f / _parentSize.x, 1f / _parentSize.y);
        }
    }

    void Update()
    {
        if (!IsGoldMap)
        {
            // The inverse of the parent scale keeps the icon's screen size fixed. With MapRect at
            // scale 2 the icon gets 0.5, or 0.6 while hovered.
            Vector3 scale = new Vector3(
          1 / transform.parent.localScale.x,
          1 / transform.parent.localScale.y,
          1 / transform.parent.localScale.z);
            if (_IsZoomed)
            {
                scale *= 1.2f;
            }
            transform.localScale = scale;
        }
    }
    void Start()
    {
        if (!notGrayable)
        {
            SetGray(true);
        }
    }

    void OnEnable()
    {
        if (_mapMenu == null)
        {
            _mapMenu = GetComponentInParent<GoldDigger.MapMenu>();
        }
        if (objectTransform)
        {
            // Cached so hover enlargement also applies to sellable objects.
            _mySellableObject = objectTransform.GetComponent<SellableObject>();
        }
        if (IsGoldMap && MyTerrain)
        {
            // Alpha 0 leaves undrilled cells invisible.
            RefreshGoldTexture(0f);
        }
    }
    public void RefreshGoldTexture(float alpha)
    {
        if (IsGoldMap && MyTerrain)
        {
            // Cell (i, j) is stored at i + j * res, row by row from the bottom-left as SetPixels
            // expects. Each sum is divided by the overlay's maximum, so with a maximum of 8 a cell
            // of 2 becomes (0.25, 0.25, 0). Cells where CheckGold returns null stay 0.
            float[] alllist = new float[_goldres * _goldres];
            for (int i = 0; i < _goldres; i++)
            {
                for (int j = 0; j < _goldres; j++)
                {
                    float[] ret = MyTerrain.CheckGold(i, j);
                    if (ret != null)
                        alllist[i + j * _goldres] = ret.Sum();
                }
            }
            float max = alllist.Max();
            Color[] col = alllist.Select(d => new Color(d / max, d / max, 0, alpha)).ToArray();
            // Drilled points become fully opaque, so they show even when alpha hides the rest.
            foreach (GoldTerrainDigger.GoldDrillData data in MyTerrain.GoldDrillPoints)
            {
                col[data.Point.x + data.Point.y * _goldres].a = 1f;
            }
            SpriteTexture.SetPixels(col);
            SpriteTexture.Apply(false, false);
        }
    }

    public void UpdatePosition()
    {
        if (MapRect == null)
        {
            // Falls back to the parent RectTransform when no MapMenu was found.
            MapRect = _mapMenu != null ? _mapMenu.MapRect : transform.parent as RectTransform;
        }
        if (objectTransform != null)
        {
            if (_mapMenu != null)
            {
                UpLeft = _mapMenu.UpLeft;
                DownRight = _mapMenu.DownRight;
            }
            // Static icons keep the position they were placed at.
            if (!IsStaticPos)
            {
                Vector3 currentPos = objectTransform.position;
                Vector2 normalizedPos = new Vector2(Mathf.InverseLerp(UpLeft.x, DownRight.x, currentPos.x),
                    Mathf.InverseLerp(UpLeft.z, DownRight.z, currentPos.z));
                // Shifts to centre-relative coordinates with Y flipped. World UpLeft gives (-0.5,
                // 0.5), the map's top-left, and a point midway between the corners gives (0, 0).
                normalizedPos = new Vector2(normalizedPos.x - 0.5f, 0.5f - normalizedPos.y);
                //Za offsety odpowiada zakres anchorów
                (transform as RectTransform).anchoredPosition = new Vector3(
                    MapRect.sizeDelta.x * normalizedPos.x,
                    MapRect.sizeDelta.y * normalizedPos.y,
                    0
                );

                if (IsGoldMap && MyTerrain)
                {
                    // The size is the terrain's fraction of the mapped span times the map size. A
                    // 500-unit-wide terrain over a 1540.75-unit span takes about 32% of the map
                    // width.
                    Terrain t = MyTerrain.GetComponent<Terrain>();
                    (transform as RectTransform).sizeDelta = new Vector2(t.terrainData.size.x / (UpLeft.x - DownRight.x),
                         t.terrainData.size.z / (DownRight.z - UpLeft.z)
                        );
                    (transform as RectTransform).sizeDelta = Vector2.Scale(
                        (transform as RectTransform).sizeDelta,
                        MapRect.sizeDelta
                        );
                }
            }
        }
    }

    public void Reset()
    {
        // Teleport runs first so UpdatePosition reads the moved position.
        Teleport();
        UpdatePosition();
    }

    void Teleport()
    {
        // An inactive tracked object only triggers a five-second hint.
        if (!objectTransform.gameObject.activeSelf)
        {
            HUD.Instance.ShowHint("USE_TRANSPORT", 5f, string.Empty);
            return;
        }

        // The player is moved through the teleport points, and only when active and those points
        // exist. Other objects need a SellableObject and go through TeleportToClosestClaim.
        if (objectTransform == Player.Instance.transform)
        {
            if (Player.Instance.gameObject.activeInHierarchy && GoldDigger.PlayerTeleportPoints.IsInstanced())
            {
                GoldDigger.PlayerTeleportPoints.Instance.TeleportPlayer();
            }
            return;
        }


        SellableObject teleportTarget = objectTransform.GetComponent<SellableObject>();
        if (teleportTarget == null)
        {
            return;
        }

        GoldDigger.LaptopGlobalManager.Instance.TeleportToClosestClaim(teleportTarget);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only the player and sellable objects grow on hover; Update applies the 1.2 factor.
        if (_isPlayer || _mySellableObject)
        {
            _IsZoomed = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isPlayer || _mySellableObject)
        {
            _IsZoomed = false;
        }
    }

    /// <summary>
    /// Uses the localized text for localeKey when it is non-empty, otherwise the tracked object's
    /// name. Text is written only if a Text component is set.
    /// </summary>
    void SetText()
    {


        if (objectTransform != null)
        {
            string text = objectTransform.name;
            if (_text != null)
            {
                if (!string.IsNullOrEmpty(localeKey))
                {
                    string localeText = LocaleManager.GetValue(localeKey);
                    if (!string.IsNullOrEmpty(localeText))
                    {
                        text = localeText;
                    }
                }
                _text.text = text;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Without a parent MapMenu, clicks do nothing. Otherwise every grayable icon is grayed
        // first. A notGrayable icon then clears the selection, and any other icon becomes the
        // selection and turns white.
        if (_mapMenu != null)
        {
            _mapMenu.GrayAll();
            if (notGrayable)
            {
                _mapMenu.currentMapObject = null;
                return;
            }
            else
            {
                _mapMenu.currentMapObject = this;
            }

            if (!notGrayable)
            {
                SetGray(false);
            }
        }
    }

    public void SetGray(bool b)
    {
        if (_image == null)
        {
            _image = this.GetComponent<Image>();
        }
        // Gray marks unselected icons and white marks the selected one.
        _image.color = (b == true) ? Color.gray : Color.white;
    }
}
