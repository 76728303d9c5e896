/*
 * Drives the map screen: the scroll wheel, zoom buttons and zoom inputs scale a RectTransform that
 * holds the map. The map is kept clamped inside a mask and zooms about either the cursor or the
 * map parent's position. Child MapObject icons track world objects. Show re-places them, refreshes
 * their repair images, destroys icons whose tracked object is gone and mirrors their active state,
 * then shows only the current allotment's terrain overlay. Past detailsZoom that overlay turns
 * high resolution and the drill panel replaces the legend. Machine icons come from a prefab in the
 * MapIconsMap asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

namespace GoldDigger
{
    public class MapMenu : MenuObject, IPointerClickHandler
    {
        /// <summary>
        /// World-space corners of the mapped area. MapObject.UpdatePosition copies these and maps
        /// world X and Z linearly between them, so UpLeft lands on the map's top-left and DownRight
        /// on its bottom-right.
        /// </summary>
        public Vector3 UpLeft = new Vector3(1539f, 100.1f, -1258.26f);
        public Vector3 DownRight = new Vector3(-1.75f, 100.1f, 201.25f);
        [Header("Map Rect and drag component")]
        public RectTransform MapRect;
        public MapDrag mapDrag;
        private Image _mapImage;
        [Header("Interaction")]
        public Button resetButton;
        public BoldTextButton ZoomInButton, ZoomOutButton, ToggleSquareButton;
        [Header("Parameters")]
        public MapIconsMap mapIconMapAsset;
        [Header("Other")]
        public RectTransform playerRect;
        public MapObject currentMapObject;
        /// <summary>
        /// Baseline scale read in Start, which ResetMap and ResetScale restore.
        /// </summary>
        internal Vector2 _defaultZoom;

        public MapObjectTerrain[] TerrainObjects;

        [Header("Odwiert")]
        public DrillDepthTexture MyLegendGridSection;
        public Text[] DrillData;
        /// <summary>
        /// Index into TerrainObjects and ParcellNames for the allotment on show. It is 0 until
        /// ShowAllotment changes it.
        /// </summary>
        int CurrentAllotmentID;
        public GameObject LegendPanel;
        public GameObject DrillPanel;
        private List<GoldData> _goldData = new List<GoldData>();
        public Text ParcellName;
        public string[] ParcellNames;
        private GameObject _marker;
        private bool _markershown;
        /// <summary>
        /// When set, ShowLegend keeps the drill panel up and the legend hidden at any zoom.
        /// </summary>
        internal bool ForceDrill;
        public override void Awake()
        {
            base.Awake();
            // Cached so DisableGoldMaps can swap the base map sprite for the selected allotment.
            _mapImage = MapRect.GetComponent<Image>();
            if (MyLegendGridSection == null)
            {
                MyLegendGridSection = GetComponentInChildren<DrillDepthTexture>();
            }
        }

        public override void Start()
        {
            base.Start();
            // Read after base.Start so later zooming has a baseline to return to.
            _defaultZoom = MapRect.localScale;
            if (resetButton != null)
            {
                resetButton.onClick.AddListener(ResetMapObject);
            }
        }

        void ResetMapObject()
        {
            if (currentMapObject != null)
            {
                currentMapObject.Reset();
            }
        }

        public void ResetMap()
        {
            MapRect.localPosition = Vector3.zero;
            MapRect.localScale = _defaultZoom;
        }

        public void ResetPosition()
        {
            MapRect.localPosition = Vector3.zero;
        }

        public void ResetScale()
        {
            MapRect.localScale = _defaultZoom;
        }

        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
            // Runs one frame of zoom, bounds clamping and legend switching at once, so the screen
            // is consistent on its first shown frame.
            Update();
            MapObject[] mapObjects = GetComponentsInChildren<MapObject>();
            if (mapObjects.Length > 0)
            {
                foreach (MapObject mapObject in mapObjects)
                {
                    mapObject.UpdatePosition();
                }
            }

            MapObjectCheckAndRepair[] mapObjectChecks = GetComponentsInChildren<MapObjectCheckAndRepair>();
            if (mapObjectChecks.Length > 0)
            {
                foreach (MapObjectCheckAndRepair check in mapObjectChecks)
                {
                    check.AssignImage();
                }
            }
            // Stale icons are removed after repositioning; the remaining icons' active state then
            // follows their tracked objects.
            DestroyMachineIcon();

            //Wylaczenia dla maszyn i posiadlosci ponizej
            DisableMachines();
            DisableGoldMaps();
        }
        void DisableGoldMaps()
        {
            // Only the overlay whose index equals CurrentAllotmentID stays active, and the base
            // map takes its allotment sprite. Null slots are skipped. If the ID matches no slot,
            // every overlay is hidden and the sprite is left unchanged.
            for (int i = 0; i < TerrainObjects.Length; i++)
            {
                if (TerrainObjects[i] != null)
                {
                    TerrainObjects[i].gameObject.SetActive(CurrentAllotmentID == i);
                    if (CurrentAllotmentID == i)
                    {
                        _mapImage.sprite = TerrainObjects[i].MyAllotmentMap;
                    }
                }
            }
        }

        public void DestroyMachineIcon()
        {
            // Includes inactive icons. An icon whose tracked Transform was destroyed or never set
            // compares equal to null, so its GameObject is destroyed.
            MapObject[] mapObjects = MapRect.GetComponentsInChildren<MapObject>(true);
            for (int j = 0; j < mapObjects.Length; j++)
            {
                if (mapObjects[j].objectTransform == null)
                {
                    Destroy(mapObjects[j].gameObject);
                }
            }
        }

        public void SwitchGoldPOI()
        {
            // Toggles the projected grid squares on every terrain overlay and mirrors the new
            // state on the toggle button.
            _markershown = !_markershown;
            foreach (MapObjectTerrain mapObject in TerrainObjects)
            {
                mapObject.SetProjectorSquare(_markershown);
            }
            if (ToggleSquareButton)
                ToggleSquareButton.IsSelected = _markershown;
        }

        public void ShowAllotment(int id)
        {
            // ParcellNames must have an entry at id, because the name is read right after the
            // overlays are switched.
            CurrentAllotmentID = id;
            DisableGoldMaps();
            LocaleManager.Instance.LoadText(ParcellName, ParcellNames[id]);
        }

        public void DisableMachines()
        {
            // Each icon's active state mirrors activeSelf of its tracked object, so hidden
            // machines vanish from the map. Icons without a tracked object are left alone.
            MapObject[] mapObjects = MapRect.GetComponentsInChildren<MapObject>(true);
            for (int j = 0; j < mapObjects.Length; j++)
            {
                if (mapObjects[j] != null && mapObjects[j].objectTransform != null)
                {
                    mapObjects[j].gameObject.SetActive(mapObjects[j].objectTransform.gameObject.activeSelf);
                    if (mapObjects[j].gameObject.name == "Player_MapPos")
                    {
                        // A UI hierarchy draws its last sibling last, which keeps the player
                        // marker above the other icons.
                        mapObjects[j].transform.SetAsLastSibling();
                    }
                }
            }
        }

        public void SpawnMachineMapIcon(MachineType machineType, Transform machineTransform, string localeKey = "")
        {
            GameObject machineIcon = Instantiate(mapIconMapAsset.mapIconsPrefab);
            // Passing false for worldPositionStays keeps the prefab's local layout under MapRect.
            machineIcon.transform.SetParent(MapRect, false);
            machineIcon.name = machineType + "_MapIcon";
            MapObject mapObject = machineIcon.GetComponent<MapObject>();
            if (mapObject != null)
            {
                if (!string.IsNullOrEmpty(localeKey))
                {
                    mapObject.localeKey = localeKey;
                }
                // MapRect and objectTransform must be set before UpdatePosition, which maps the
                // machine's world position onto the map.
                mapObject.MapRect = MapRect;
                mapObject.objectTransform = machineTransform;
                mapObject.UpdatePosition();
            }
            MapObjectCheckAndRepair mapObjectCheckRepair = machineIcon.GetComponent<MapObjectCheckAndRepair>();
            if (mapObjectCheckRepair != null && mapIconMapAsset != null)
            {
                // If the asset has no entry for this machine type, the prefab's sprites stay.
                // AssignImage then picks the normal or the destroyed one.
                MapIconsMap.MachineMapIcons machineIcons = mapIconMapAsset.GetValue(machineType);
                if (machineIcons != null)
                {
                    mapObjectCheckRepair.normalImage = machineIcons.normalImage;
                    mapObjectCheckRepair.destroyedImage = machineIcons.destroyedImage;
                }
                mapObjectCheckRepair.AssignImage();
            }
        }

        internal void SetGoldDataToLegend(GoldTerrainDigger.GoldDrillData golddata, float[] gold, float average, float mult = 1f)
        {
            // Needs at least seven Text slots; with fewer, nothing is written.
            if (DrillData != null && DrillData.Length >= 7)
            {
                DrillData[0].text = golddata.Id.ToString("D2");//Numer oprobkowania
                DrillData[1].text = (golddata.Square).ToString("D3");//Kwadrat
                // Game times are treated as hours. A difference of 27.5 gives 1650 minutes, shown
                // as 3:30 with hours wrapping at 24. The day below is Ceil(27.5 / 24) = 2.
                int elapsedMinutes = Mathf.FloorToInt((golddata.GameTime - GameStateManager.StartGameTime) * 60f);
                DrillData[2].text = string.Format("{0:0}:{1:00}", (elapsedMinutes / 60) % 24, elapsedMinutes % 60);
                DrillData[3].text = Mathf.CeilToInt((golddata.GameTime - GameStateManager.StartGameTime) / 24f).ToString("D");
                // Gold is the sum of the sample's values scaled by mult. Average is shown as a
                // percentage, so 0.125 becomes 12.50 % in the current culture's format.
                DrillData[4].text = GameStateManager.GetFormatedGold(gold.Sum() * mult);
                DrillData[5].text = average.ToString("P");
                DrillData[6].text = golddata.Depth.ToString("F1");
            }
        }


        public void Update()
        {
            bool keyboard = InputManager.IsKeyboard();
            float mouseScrollWheel = Input.GetAxisRaw("Mouse ScrollWheel");
            float scale = MapRect.localScale.x;
            float delta = 0;

            // Any nonzero scroll this frame becomes the zoom delta.
            if (System.Math.Abs(mouseScrollWheel) > 0)
            {
                delta = mouseScrollWheel;
            }

            if (System.Math.Abs(delta) > 0)
            {
                // At a zoom limit the whole Update returns early. Button zoom, bounds clamping and
                // legend switching are then skipped for that frame.
                if (delta > 0 && scale >= mapIconMapAsset.maxZoom)
                {
                    return;
                }
                else if (delta < 0 && scale <= mapIconMapAsset.minZoom)
                {
                    return;
                }

                // With the cursor over the map, the pivot moves to the normalized point under it,
                // so the RectTransform scales about the cursor. Otherwise it scales about the
                // current pivot.
                if (mapDrag.mouseOver)
                {
                    Vector2 localPos;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(MapRect, Input.mousePosition, GetComponentInParent<Canvas>().worldCamera, out localPos);

                    Vector2 currentPivot = Rect.PointToNormalized(MapRect.rect, localPos);

                    if (MapRect.pivot != currentPivot)
                    {
                        MapRect.SetPivot(currentPivot);
                    }
                }
                // A scroll step is zoomSpeed times the wheel value. It is passed through
                // ClampFloat with the asset's limits and applied on all axes.
                scale += mapIconMapAsset.zoomSpeed * delta;
                scale = scale.ClampFloat(mapIconMapAsset.minZoom, mapIconMapAsset.maxZoom);
                MapRect.localScale = scale.GetEqualVec3();
            }

            // Held buttons or inputs zoom by zoomSpeed per second of unscaled time, so the rate
            // ignores frame rate and Time.timeScale. Zoom returns the new scale that KeepInBounds
            // uses.
            if ((ZoomInButton && ZoomInButton.IsPressed) || InputManager.GetButton("ZoomIn"))
            {
                scale = Zoom(Time.unscaledDeltaTime);
            }

            if ((ZoomOutButton && ZoomOutButton.IsPressed) || InputManager.GetButton("ZoomOut"))
            {
                scale = Zoom(-Time.unscaledDeltaTime);
            }

            // Runs every frame, so drags and zooms alike are clamped after they happen.
            KeepInBounds(scale);

            UpdateVisibilityGold();
        }

        void UpdateVisibilityGold()
        {
            // UpdateVisibilityGold acts only on the current allotment's overlay, and only when the
            // index is in range.
            if (TerrainObjects.Length > CurrentAllotmentID)
            {
                if (TerrainObjects[CurrentAllotmentID] != null)
                {
                    // Above detailsZoom the overlay goes high resolution and the drill panel
                    // replaces the legend.
                    bool IsZoom = MapRect.localScale.x > mapIconMapAsset.detailsZoom;
                    TerrainObjects[CurrentAllotmentID].EnableHighRes(IsZoom);
                    ShowLegend(IsZoom);
                }
            }
        }
        public void ShowLegend(bool en)
        {
            if (DrillPanel)
                DrillPanel.SetActive(en || ForceDrill);
            if (LegendPanel)
                LegendPanel.SetActive(!(en || ForceDrill));
        }

        /// <summary>
        /// Clamps the map's local position so the scaled map cannot slide past a mask of size
        /// maskRectDims. offsetW is the scaled half-width minus half the mask width, made positive,
        /// which gives a symmetric range. widthReal shifts that range by the pivot's distance from
        /// the centre. Example: width 1000, mask 800, scale 2 and pivot 0.5 give offsetW = -400 +
        /// 1000 = 600, so x lies in [-600, 600]. With pivot 0.75, widthReal is -250 and x lies in
        /// [-100, 1100].
        /// </summary>
        void KeepInBounds(float scale)
        {
            float texRatio = (float)Screen.width / Screen.height;
            float scaleright = texRatio / 16.0f * 9.0f;
            const float PivotBase = 0.5f;
            float widthHalf = PivotBase - MapRect.pivot.x;
            float heightHalf = PivotBase - MapRect.pivot.y;
            float widthReal = widthHalf * MapRect.rect.width;
            float heightReal = heightHalf * MapRect.rect.height;
            float sizeOfMaskHalfWidth = MapRect.rect.width / 2;
            float offsetW = -(mapIconMapAsset.maskRectDims.x) / 2 + (sizeOfMaskHalfWidth) * scale;
            float offsetWMinus = -offsetW;
            if (offsetWMinus > 0)
                offsetWMinus = -offsetWMinus;
            if (offsetW < 0)
                offsetW = -offsetW;

            float sizeOfMaskHalfMH = MapRect.rect.height / 2;

            // The same rule in Y. At scale 0.5, height 1000 and mask 800, the raw offset is -150,
            // which is folded into the range [-150, 150].
            float offsetH = -(mapIconMapAsset.maskRectDims.y) / 2 + (sizeOfMaskHalfMH) * scale;
            float offsetHMinus = -offsetH;
            if (offsetHMinus > 0)
                offsetHMinus = -offsetHMinus;
            if (offsetH < 0)
                offsetH = -offsetH;

            MapRect.localPosition = new Vector3(
                x: (MapRect.localPosition.x).ClampFloat(offsetWMinus - widthReal * scale, offsetW - widthReal * scale),
                y: (MapRect.localPosition.y).ClampFloat(offsetHMinus - heightReal * scale, offsetH - heightReal * scale),
                z: 0
                );
        }

        /// <summary>
        /// Zooms about the screen point of the map parent's position. That point is converted into
        /// MapRect's normalized coordinates and made the pivot before scaling. The argument is
        /// multiplied by zoomSpeed. At a limit in the requested direction, the scale is returned
        /// unchanged and nothing moves.
        /// </summary>
        float Zoom(float zoom)
        {
            float scale = MapRect.localScale.x;
            if (zoom > 0 && scale >= mapIconMapAsset.maxZoom)
            {
                return scale;
            }
            else if (zoom < 0 && scale <= mapIconMapAsset.minZoom)
            {
                return scale;
            }

            Vector2 localPos = Rect.NormalizedToPoint(((RectTransform)MapRect.parent).rect, new Vector2(0.5f, 0.5f));

            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(GetComponentInParent<Canvas>().worldCamera, MapRect.parent.position);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(MapRect, screenPoint, GetComponentInParent<Canvas>().worldCamera, out localPos);

            Vector2 currentPivot = Rect.PointToNormalized(MapRect.rect, localPos);

            if (MapRect.pivot != currentPivot)
            {
                MapRect.SetPivot(currentPivot);
            }

            scale += mapIconMapAsset.zoomSpeed * zoom;
            scale = scale.ClampFloat(mapIconMapAsset.minZoom, mapIconMapAsset.maxZoom);
            MapRect.localScale = scale.GetEqualVec3();
            return scale;
        }

        /// <summary>
        /// A fixed step of 0.1 times zoomSpeed, for single-press callbacks.
        /// </summary>
        public void ZoomIn()
        {
            Zoom(0.1f);
        }

        public void ZoomOut()
        {
            Zoom(-0.1f);
        }

        public void GrayAll()
        {
            // Only active children are found, and icons flagged notGrayable keep their tint.
            MapObject[] mapObjects = GetComponentsInChildren<MapObject>();
            foreach (MapObject mapObject in mapObjects)
            {
                if (!mapObject.notGrayable)
                    mapObject.SetGray(true);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click on the map background clears the selection and grays every icon.
            currentMapObject = null;
            GrayAll();
        }
    }

    /// <summary>
    /// Holds gold values for one grid position of an allotment.
    /// </summary>
    public class GoldData
    {
        public int Allotment;
        public IntVector2 Pos;
        public float[] Gold;
        public float TotalGold;
        public GoldData()
        {

        }
        /// <summary>
        /// TotalGold is summed once here, and Gold keeps a reference to the passed array, so later
        /// edits to that array do not update TotalGold. The parameterless constructor leaves Gold
        /// null and TotalGold 0.
        /// </summary>
        public GoldData(int allotment, IntVector2 pos, float[] gold)
        {
            Allotment = allotment;
            Pos = pos;
            Gold = gold;
            TotalGold = Gold.Sum();
        }
    }
}
