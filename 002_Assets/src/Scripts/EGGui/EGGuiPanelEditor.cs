/*
 * Lets the user browse and edit the public fields of the preset loaded in an EGGui's engine, one
 * field at a time, inside a two-part panel: a list of items at the top and a value display at the
 * bottom. When the component is enabled it finds the owner, fills the list by reflecting over the
 * preset, and each list item reports a click back through Selected. Every frame Update first
 * applies any pending layout-mode change, then reads the selected field's current value into the
 * display widgets. The category shown comes from the owner's BrowserFilter, and the Space list can
 * be narrowed further by a sub-filter. SwitchLayoutMode only flips a flag, and the next Update
 * applies the new layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace DalvoDor.EGSystem
{
    /// <summary>
    /// Every public object reference below is dereferenced without a null check, so each must be
    /// assigned before the component is enabled.
    /// </summary>
    public class EGGuiPanelEditor : MonoBehaviour
    {
        /// <summary>
        /// Decides whether the bottom panel only shows the value at the current time or shows the
        /// edit widgets and the save controls.
        /// </summary>
        public enum LayoutModes
        {
            EditMode,
            ReadOnly,
            /// <summary>
            /// Used only as the starting value of lastLayoutMode, so that the first Update after
            /// InitGUI sees a difference and applies the read-only layout once.
            /// </summary>
            NotSet
        }

        /// <summary>
        /// Starts in ReadOnly, and InitGUI sets it back to ReadOnly every time the GUI is rebuilt.
        /// </summary>
        private LayoutModes _layoutMode = LayoutModes.ReadOnly;
        /// <summary>
        /// BrowseContent calls ToString on these member names and uses the result as a
        /// case-sensitive substring of preset field names, so renaming a member changes which
        /// fields the Space list shows.
        /// </summary>
        private enum ItemsSubCategoriesFilters
        {
            Sun,
            Moon,
            /// <summary>
            /// As a substring, "Stars" also matches longer names, for example any field whose name
            /// starts with "Starsfield".
            /// </summary>
            Stars,
            Clear
        }
        /// <summary>
        /// Read-only from outside; the private setter has an empty body, so assigning through it
        /// has no effect and the mode only changes through _layoutMode.
        /// </summary>
        public LayoutModes LayoutMode { get { return _layoutMode;} private set { } }

        /// <summary>
        /// Space sub-filter read by BrowseContent; Clear means the wider Sun/Moon/Starsfield/Sat
        /// name match is used instead of a single member name.
        /// </summary>
        private ItemsSubCategoriesFilters itemFilter = ItemsSubCategoriesFilters.Clear;
        public GameObject SelectableItemPrefab;
        /// <summary>
        /// Holds only the most recently created list item; the earlier items live on as children of
        /// ContainerTopContent.
        /// </summary>
        private GameObject selectableItemInstance;
        public GameObject ContainerTop;
        public GameObject ConteinerBottom;
        public GameObject ContainerTopContent;
        public GameObject ContainerBottomContent;
        public GameObject EditButton;
        public GameObject SaveButton;
        public GameObject CloseButton;
        public GameObject UndoButton;
        public GameObject SwitchBoolButton;
        public GameObject ItemsFiltersPanel;

        /// <summary>
        /// These caches are reloaded from the preset every frame by ContentReadOnly or
        /// ContentEditMode, and ResetSelectedField clears them.
        /// </summary>
        private Gradient m_currentGradient;
        private AnimationCurve m_currentCurve;
        private float m_currentFloat;
        private bool m_currentBool;
        /// <summary>
        /// Pending boolean value while editing: ContentReadOnly copies the stored value into it
        /// every frame, SwitchBooleanEdit toggles it, and ContentEditMode displays it instead of
        /// the stored value.
        /// </summary>
        private bool m_currentBoolEdit;
        public Slider InputSlider;
        /// <summary>
        /// Set in ContentReadOnly by comparing the slider with the curve value it was just given,
        /// and cleared by MatchSliderValueToCurve.
        /// </summary>
        private bool m_sliderValueRecache;
        public Image ColorNowImage;
        public InputField InputField;
        /// <summary>
        /// Reflection snapshot of the preset type's public fields, refreshed on each BrowseContent
        /// call.
        /// </summary>
        private FieldInfo[] presetFields;
        public FieldInfo SelectedField { get { return _selectedField; } private set { } }
        /// <summary>
        /// The currently selected preset field, or null when nothing is selected; UpdateContent and
        /// SetupInputControls both branch on it.
        /// </summary>
        private FieldInfo _selectedField;
        /// <summary>
        /// The EGGui found in OnEnable, which supplies the engine, the loaded preset, the category
        /// filter and the helper panels.
        /// </summary>
        private EGGui m_owner;
        /// <summary>
        /// The mode that UpdateLayout last applied; whenever it differs from _layoutMode, the next
        /// frame rebuilds the layout.
        /// </summary>
        private LayoutModes lastLayoutMode;

        /// <summary>
        /// Runs each time the component becomes enabled, so the list and the widgets are rebuilt
        /// from the current preset every time the panel opens.
        /// </summary>
        private void OnEnable()
        {
            // FindObjectOfType returns one active EGGui in the scene; with several, which one
            // comes back is not controlled here.
            m_owner = FindObjectOfType<EGGui>();
            if (m_owner)
            {
                InitGUI();
            }
            else
            {
                Log("Owner not found!");
            }
        }

        /// <summary>
        /// The order matters: old items are destroyed and the selection is reset before the list is
        /// refilled, and InitializeLayout runs last so the widgets match the cleared selection.
        /// </summary>
        public void InitGUI()
        {
            _layoutMode = LayoutModes.ReadOnly;
            // NotSet differs from ReadOnly, so the next UpdateLayout call runs its read-only
            // branch once, which includes the InitLogics call on the engine.
            lastLayoutMode = LayoutModes.NotSet;
            itemFilter = ItemsSubCategoriesFilters.Clear;

            // Italic is the style used while no field is selected; Selected switches the label to
            // bold.
            ContainerBottomContent.GetComponentInChildren<Text>().fontStyle = FontStyle.Italic;

            ContentCleaner();
            BrowseContent();
            InitializeLayout();
        }

        /// <summary>
        /// Maps a filter button index to a Space sub-filter by checking the label that UpdateLayout
        /// wrote on that button. Example: in the Space category child 0 reads "SUN", so index 0
        /// yields Sun; in the Camera category child 0 reads "IMAGE FXs", so the same index yields
        /// Clear. An index outside 0 to 2 leaves the filter unchanged, and the list is not rebuilt
        /// here, only on the next BrowseContent.
        /// </summary>
        public void SetItemFilter(int buttonIndex)
        {
            if (buttonIndex == 0)
            {
                // The label comparisons are exact and case-sensitive, so they must stay in step
                // with the strings that UpdateLayout writes.
                if (ItemsFiltersPanel.gameObject.transform.GetChild(0).GetComponentInChildren<Text>().text == "SUN")
                {
                    itemFilter = ItemsSubCategoriesFilters.Sun;
                }
                else
                {
                    itemFilter = ItemsSubCategoriesFilters.Clear;
                }
            }
            if (buttonIndex == 1)
            {
                if (ItemsFiltersPanel.gameObject.transform.GetChild(1).GetComponentInChildren<Text>().text == "MOON")
                {
                    itemFilter = ItemsSubCategoriesFilters.Moon;
                }
                else
                {
                    itemFilter = ItemsSubCategoriesFilters.Clear;
                }
            }
            if (buttonIndex == 2)
            {
                if (ItemsFiltersPanel.gameObject.transform.GetChild(2).GetComponentInChildren<Text>().text == "STARSFIELD")
                {
                    itemFilter = ItemsSubCategoriesFilters.Stars;
                }
                else
                {
                    itemFilter = ItemsSubCategoriesFilters.Clear;
                }
            }
        }

        /// <summary>
        /// Only resets the sub-filter; the list keeps its items until the next BrowseContent.
        /// </summary>
        public void ClearItemFilters()
        {
            itemFilter = ItemsSubCategoriesFilters.Clear;
        }

        /// <summary>
        /// The layout is applied before the content, so on the frame the mode changes the widgets
        /// are already set for the new mode when the values are drawn.
        /// </summary>
        private void Update()
        {
            UpdateLayout();
            UpdateContent();
        }

        /// <summary>
        /// Stores the current mode as the last one before flipping it, so the two differ and
        /// UpdateLayout reacts on the next frame. Any mode other than ReadOnly, NotSet included,
        /// flips to ReadOnly.
        /// </summary>
        public void SwitchLayoutMode()
        {
            // Writing lastLayoutMode here is what guarantees a difference even if the two values
            // had drifted apart earlier.
            lastLayoutMode = _layoutMode;

            if (_layoutMode == LayoutModes.ReadOnly)
            {
                _layoutMode = LayoutModes.EditMode;
            }
            else
            {
                _layoutMode = LayoutModes.ReadOnly;
            }
        }
         
        /// <summary>
        /// Does work only on a frame where the mode differs from the one last applied. Example:
        /// from ReadOnly, SwitchLayoutMode sets last=ReadOnly and mode=EditMode, the next frame
        /// runs the edit branch and then stores EditMode, and later frames skip.
        /// </summary>
        private void UpdateLayout()
        {
            if (lastLayoutMode != _layoutMode)
            {
                // The widgets are set up first because SetupInputControls branches on the new
                // _layoutMode.
                SetupInputControls();

                if (_layoutMode == LayoutModes.EditMode)
                {
                    // Edit mode hides the item list, so the selection cannot change while a value
                    // is being edited.
                    ContainerTop.SetActive(false);
                    EditButton.transform.GetComponentInChildren<Text>().text = "CANCEL";
                    EditButton.transform.GetComponentInChildren<Text>().color = Color.white;
                    EditButton.GetComponent<Image>().color = Color.red;
                    SaveButton.SetActive(true);
                    UndoButton.SetActive(false);
                    CloseButton.SetActive(false);
                    ItemsFiltersPanel.gameObject.SetActive(false);
                    // Pauses the owner's day/night playback and locks the time bar, which keeps
                    // the time position that the displayed values are evaluated at fixed while
                    // editing.
                    m_owner.PlayPauseDNC(false);
                    m_owner.TimeBarSetInteractable(false);
                }
                else
                {
                    // Read-only branch, also reached on the first frame after InitGUI because
                    // lastLayoutMode starts as NotSet.
                    ContainerTop.SetActive(true);
                    EditButton.transform.GetComponentInChildren<Text>().text = "EDIT";
                    EditButton.transform.GetComponentInChildren<Text>().color = Color.black;
                    EditButton.GetComponent<Image>().color = Color.white;
                    SaveButton.SetActive(false);
                    UndoButton.SetActive(false);
                    CloseButton.SetActive(true);

                    // Only the Space and Camera categories show the sub-filter panel; its labels
                    // are rewritten here each time read-only mode is applied.
                    if (m_owner.BrowserFilter == EGGui.CategoryFilters.Space)
                    {
                        ItemsFiltersPanel.gameObject.SetActive(true);

                        // Only children 0 to 2 receive labels; any further children keep their
                        // existing text.
                        for (int index = 0; index < ItemsFiltersPanel.gameObject.transform.childCount; index++)
                        {
                            if (index == 0)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "SUN";
                            }
                            if (index == 1)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "MOON";
                            }
                            if (index == 2)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "STARSFIELD";
                            }
                        }
                    }
                    else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Camera)
                    {
                        ItemsFiltersPanel.gameObject.SetActive(true);
                        for (int index = 0; index < ItemsFiltersPanel.gameObject.transform.childCount; index++)
                        {
                            if (index == 0)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "IMAGE FXs";
                            }
                            if (index == 1)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "PARTICLE FX";
                            }
                            if (index == 2)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "---";
                            }
                        }
                    }
                    else
                    {
                        // For other categories the labels are reset to placeholder names and the
                        // panel is hidden, so SetItemFilter's comparisons fail there and produce
                        // Clear.
                        for (int index = 0; index < ItemsFiltersPanel.gameObject.transform.childCount; index++)
                        {
                            if (index == 0)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "itemsFilter_1";
                            }
                            if (index == 1)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "itemsFilter_2";
                            }
                            if (index == 2)
                            {
                                ItemsFiltersPanel.gameObject.transform.GetChild(index).GetComponentInChildren<Text>().text = "itemsFilter_3";
                            }
                        }
                        // Hidden after relabelling, so the panel only shows for Space and Camera.
                        ItemsFiltersPanel.gameObject.SetActive(false);
                    }
                    // The time bar is unlocked again, and the engine's logic is reinitialised on
                    // every switch into read-only mode, including the first pass after InitGUI.
                    m_owner.TimeBarSetInteractable(true);
                    m_owner.EGEngine.InitLogics();
                }

                // Recording the applied mode stops this block from running again until the next
                // switch.
                lastLayoutMode = _layoutMode;
            }
        }

        /// <summary>
        /// Puts the panel into its read-only look straight away, without waiting for the first
        /// UpdateLayout; the first Update still runs UpdateLayout's read-only branch once because
        /// lastLayoutMode is NotSet.
        /// </summary>
        private void InitializeLayout()
        {
            ContainerTop.SetActive(true);
            SaveButton.SetActive(false);
            CloseButton.SetActive(true);
            UndoButton.SetActive(false);
            EditButton.transform.GetComponentInChildren<Text>().text = "EDIT";
            EditButton.transform.GetComponentInChildren<Text>().color = Color.black;
            EditButton.GetComponent<Image>().color = Color.white;
            ItemsFiltersPanel.gameObject.SetActive(false);
            // Runs after ResetSelectedField inside InitGUI, so the widget setup sees no selected
            // field.
            SetupInputControls();
        }

        /// <summary>
        /// Runs every frame; the Edit button is shown only while a field is selected, and the
        /// values are refreshed according to the current mode.
        /// </summary>
        private void UpdateContent()
        {
            if (_selectedField != null)
            {
                // Hidden again as soon as ResetSelectedField or OnDisable clears the selection.
                EditButton.SetActive(true);
                if (_layoutMode == LayoutModes.ReadOnly)
                {
                    ContentReadOnly();
                }
                else
                {
                    ContentEditMode();
                }
            }
            else
            {
                EditButton.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the selected field from the loaded preset each frame and shows its value at the
        /// engine's TimeRampModifierUniversal. Gradients and curves are evaluated at that time,
        /// floats and bools are shown directly, and any other field type leaves the display
        /// unchanged.
        /// </summary>
        private void ContentReadOnly()
        {
            if (_selectedField.FieldType.Equals(typeof(Gradient)))
            {
                //Setup Query
                m_currentGradient = _selectedField.GetValue(m_owner.EGEngine.LoadedPreset) as Gradient;
                //Display The info
                ColorNowImage.GetComponent<Image>().color = m_currentGradient.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal);
                // Keeps the colour picker's start colour equal to the gradient colour on display,
                // so opening the picker in edit mode starts from the value currently shown.
                m_owner.PanelColorPickerScript.SetStartColor(ColorNowImage.GetComponent<Image>().color);
            }
            else if (_selectedField.FieldType.Equals(typeof(AnimationCurve)))
            {
                //Setup Query
                m_currentCurve = _selectedField.GetValue(m_owner.EGEngine.LoadedPreset) as AnimationCurve;
                //Display The Info
                InputField.placeholder.GetComponent<Text>().text = m_currentCurve.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal).ToString();
                // In read-only mode the slider follows the curve value at the current time, so
                // entering edit mode starts the slider from that value.
                InputSlider.value = m_currentCurve.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal);
                
                // The slider may clamp the value to its own range; when the curve value lies
                // outside that range the comparison fails and the recache flag is set.
                if (InputSlider.value != m_currentCurve.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal))
                {
                    m_sliderValueRecache = true;
                }
                else
                {
                    m_sliderValueRecache = false;
                }
            }
            else if (_selectedField.FieldType.Equals(typeof(float)))
            {
                //Setup query
                m_currentFloat = (float)_selectedField.GetValue(m_owner.EGEngine.LoadedPreset);
                //Display Info
                InputField.placeholder.GetComponent<Text>().text = m_currentFloat.ToString();
                // The float goes straight onto the slider so that edit mode starts from the stored
                // value.
                InputSlider.value = m_currentFloat;
            }
            else if (_selectedField.FieldType.Equals(typeof(bool)))
            {
                //Setup query
                m_currentBool = (bool)_selectedField.GetValue(m_owner.EGEngine.LoadedPreset);
                // Re-synchronised every read-only frame, so any toggles made during an edit that
                // was left are replaced by the stored value.
                m_currentBoolEdit = m_currentBool;
                //Display Info
                InputField.placeholder.GetComponent<Text>().text = m_currentBool.ToString();
            }
        }

        /// <summary>
        /// Still reloads the caches from the preset each frame but displays pending edits: the
        /// slider value for curves and floats, the toggled copy for bools, and the gradient at the
        /// current time for gradients. Nothing is written back to the preset here.
        /// </summary>
        private void ContentEditMode()
        {
            if (_selectedField.FieldType.Equals(typeof(Gradient)))
            {
                //Setup Query
                m_currentGradient = _selectedField.GetValue(m_owner.EGEngine.LoadedPreset) as Gradient;
                //Display The info
                ColorNowImage.GetComponent<Image>().color = m_currentGradient.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal);
            }
            else if (_selectedField.FieldType.Equals(typeof(AnimationCurve)))
            {
                //Setup Query
                m_currentCurve = _selectedField.GetValue(m_owner.EGEngine.LoadedPreset) as AnimationCurve;
                //Display The Info
                InputField.placeholder.GetComponent<Text>().text = InputSlider.value.ToString();
            }
            else if (_selectedField.FieldType.Equals(typeof(float)))
            {
                //Setup query
                m_currentFloat = (float)_selectedField.GetValue(m_owner.EGEngine.LoadedPreset);
                //Display Info
                InputField.placeholder.GetComponent<Text>().text = InputSlider.value.ToString();
            }
            else if (_selectedField.FieldType.Equals(typeof(bool)))
            {
                //Setup query
                m_currentBool = (bool)_selectedField.GetValue(m_owner.EGEngine.LoadedPreset);
                //Display Info
                InputField.placeholder.GetComponent<Text>().text = m_currentBoolEdit.ToString();
            }
        }

        /// <summary>
        /// Snaps the slider to the cached curve's value at the current time and clears the recache
        /// flag; it needs m_currentCurve to be non-null, which only holds once a curve field has
        /// been read.
        /// </summary>
        private void MatchSliderValueToCurve()
        {
            var value = m_currentCurve.Evaluate(m_owner.EGEngine.TimeModule.TimeRampModifierUniversal);

            InputSlider.value = value;
            m_sliderValueRecache = false;
        }

        /// <summary>
        /// Lists the preset's fields for the owner's current category. Each candidate field is
        /// matched by type or by a name substring, then dropped by name-based skip lists that for
        /// some categories depend on the preset's SkyBoxMode, and each survivor gets one prefab
        /// instance parented under ContainerTopContent. InitItem receives the field and this panel,
        /// and clicks come back through Selected. Existing items are not removed here, so callers
        /// clear first.
        /// </summary>
        public void BrowseContent()
        {
            // GetFields with no arguments returns only public fields, so private preset data never
            // shows up in the list.
            presetFields = m_owner.EGEngine.LoadedPreset.GetType().GetFields();
            // Incremented before the skip checks, so it counts matching fields, skipped ones
            // included.
            var count = 0;

            // AnimationCurve category: every public AnimationCurve field, minus a fixed skip list
            // and the sky-related curves that do not belong to the active sky box mode.
            if (m_owner.BrowserFilter == EGGui.CategoryFilters.AnimationCurve)
            {
                foreach (var f in presetFields)
                {
                    if (f.FieldType.Equals(typeof(AnimationCurve)))
                    {
                        // The skip checks use continue after the count, so a skipped field is
                        // counted but never gets a list item.
                        count++;

                        //Skip Some Items
                        if (f.Name == "SunRotationCurve") continue;
                        if (f.Name == "FreeCurve_1") continue;
                        if (f.Name == "FreeCurve_2") continue;

                        //check sky mode to display items
                        if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                        {
                            // The last branch covers every sky box mode other than Experimental
                            // and Procedural.
                            if (f.Name == "AtmosThickness") continue;
                            if (f.Name == "SkyExposure") continue;
                            if (f.Name == "SkyboxBlendAB") continue;
                            if (f.Name == "SkyboxBlendC") continue;
                        }
                        else if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                        {
                            if (f.Name == "_SkyIntensity") continue;
                            if (f.Name == "_SkyExponent1") continue;
                            if (f.Name == "SkyboxBlendAB") continue;
                            if (f.Name == "SkyboxBlendC") continue;
                        }
                        else
                        {
                            if (f.Name == "AtmosThickness") continue;
                            if (f.Name == "SkyExposure") continue;
                            if (f.Name == "_SkyIntensity") continue;
                            if (f.Name == "_SkyExponent1") continue;
                        }


                        // The 'as GameObject' cast has no effect because Instantiate already
                        // returns a GameObject when given one.
                        selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                        selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                        // The prefab must carry an EGGuiItem component, otherwise GetComponent
                        // returns null and this call throws.
                        selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                    }
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Gradient)
            {
                // Gradient category: the same pattern as curves; here the Procedural branch and
                // the fallback branch skip the same two names.
                foreach (var f in presetFields)
                {
                    if (f.FieldType.Equals(typeof(Gradient)))
                    {
                        count++;

                        //Skip Some Items
                        if (f.Name == "AmbientEquatorColor") continue;
                        if (f.Name == "AmbientGroundColor") continue;

                        //Items switcher for the skyboxMode
                        if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                        {
                            if (f.Name == "SkyTint") continue;
                            if (f.Name == "GroundTint") continue;
                        }
                        else if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                        {
                            if (f.Name == "SkyTopColor") continue;
                            if (f.Name == "HorizonColor") continue;
                        }
                        else
                        {
                            if (f.Name == "SkyTopColor") continue;
                            if (f.Name == "HorizonColor") continue;
                        }

                        selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                        selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                        selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                    }
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Sky)
            {
                foreach (var f in presetFields)
                {
                    // Sky category is matched by name, not by type: any name containing "Sky"
                    // (case-sensitive) plus two named extras, so the fields can be of several
                    // types and SetupInputControls picks the widgets per selected field.
                    if (f.Name.Contains("Sky") || f.Name == "AtmosThickness" || f.Name == "HorizonColor")
                    {
                        count++;

                        //Load only the adequate items for skyboxmode
                        if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural)
                        {
                            // Only Procedural and Experimental prune the list; any other sky box
                            // mode shows every matching field.
                            if (f.Name == "_SkyIntensity") continue;
                            if (f.Name == "_SkyExponent1") continue;
                            if (f.Name == "SkyboxBlendAB") continue;
                            if (f.Name == "SkyboxBlendC") continue;
                            if (f.Name == "SkyTopColor") continue;
                            if (f.Name == "HorizonColor") continue;
                            if (f.Name == "RotateSkyBox") continue;
                            if (f.Name == "SkyBoxRotationSpeed") continue;
                            if (f.Name == "SkyBoxMode") continue;
                            if (f.Name == "SkyRadiusOffset") continue;
                            if (f.Name.Contains("Freeze")) continue;
                        }
                        else if (m_owner.EGEngine.LoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental)
                        {
                            if (f.Name == "SkyExposure") continue;
                            if (f.Name == "AtmosThickness") continue;
                            if (f.Name == "SkyboxBlendAB") continue;
                            if (f.Name == "SkyboxBlendC") continue;
                            if (f.Name == "SkyTint") continue;
                            if (f.Name == "GroundTint") continue;
                            if (f.Name == "RotateSkyBox") continue;
                            if (f.Name == "SkyBoxRotationSpeed") continue;
                            if (f.Name == "SkyBoxMode") continue;
                            if (f.Name == "SkyRadiusOffset") continue;
                            if (f.Name.Contains("Freeze")) continue;
                        }

                        selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                        selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                        selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                    }
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Space)
            {
                foreach (var f in presetFields)
                {
                    // With a sub-filter set, the enum member name is the substring test. Example:
                    // Moon keeps every field whose name contains "Moon", minus the skip list
                    // below.
                    if (itemFilter != ItemsSubCategoriesFilters.Clear)
                    {
                        // Contains is case-sensitive, so a field spelled with a lower-case "sun"
                        // does not match.
                        if (f.Name.Contains(itemFilter.ToString()))
                        {
                            count++;
                            
                            //Skip some items
                            if (f.Name == "SunRotationCurve") continue;
                            if (f.Name == "SunShadows") continue;
                            if (f.Name == "MoonBounceIntensity") continue;
                            if (f.Name == "MoonShadows") continue;
                            if (f.Name == "MoonLightType") continue;

                            selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                            selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                            selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                        }
                    }
                    else
                    {
                        // Without a sub-filter all four name groups are listed together.
                        if (f.Name.Contains("Sun") || f.Name.Contains("Moon") || f.Name.Contains("Starsfield") || f.Name.Contains("Sat"))
                        {
                            count++;

                            //Skip some items
                            if (f.Name == "SunRotationCurve") continue;
                            if (f.Name == "SunShadows") continue;
                            if (f.Name == "MoonBounceIntensity") continue;
                            if (f.Name == "MoonShadows") continue;
                            if (f.Name == "MoonLightType") continue;
                            // FreezeSatellites is skipped only in this branch; no sub-filter
                            // member matches "Sat", so it cannot appear in the filtered branch.
                            if (f.Name == "FreezeSatellites") continue;

                            selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                            selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                            selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                        }
                    }
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Camera)
            {
                foreach (var f in presetFields)
                {
                    // Case-sensitive substring match on "Camera", which also matches any name
                    // containing "CameraFx".
                    if (f.Name.Contains("Camera"))
                    {
                        count++;

                        selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                        selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                        selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                    }
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.CameraFx)
            {
                foreach (var f in presetFields)
                {
                    // The category's enum name itself is the substring. Example: CameraFx lists
                    // every field whose name contains "CameraFx". This branch has no skip list and
                    // does not count.
                    if (f.Name.Contains(m_owner.BrowserFilter.ToString()))
                    {
                        selectableItemInstance = Instantiate(SelectableItemPrefab) as GameObject;
                        selectableItemInstance.transform.SetParent(ContainerTopContent.transform);
                        selectableItemInstance.GetComponent<EGGuiItem>().InitItem(f, this);
                    }
                }
            }

        }

        /// <summary>
        /// Rebuilds the list for the current category and sub-filter, and as a side effect clears
        /// the selection through ContentCleaner.
        /// </summary>
        public void RefreshBrowser()
        {
            ContentCleaner();
            BrowseContent();
        }

        /// <summary>
        /// Removes every list item and then clears the selection, so after this no field is
        /// selected and the bottom panel shows the empty state.
        /// </summary>
        private void ContentCleaner()
        {
            if (ContainerTopContent.transform.childCount != 0)
            {
                // Unity's Destroy is deferred to the end of the frame, so childCount and GetChild
                // keep their values during this loop and each index still refers to an existing
                // child.
                for (int index = 0; index < ContainerTopContent.transform.childCount; index++)
                {
                    Destroy(ContainerTopContent.transform.GetChild(index).gameObject);
                }

                // Forces a full garbage collection only when at least one item was removed.
                System.GC.Collect();
            }
            // Runs even when the list was already empty, so the display is always reset.
            ResetSelectedField();
        }

        /// <summary>
        /// Chooses which value widgets are visible for the current category, mode and selected
        /// field type. Gradient and AnimationCurve depend on the category alone; Sky, Space and
        /// Camera depend on the field type and hide everything when nothing is selected. Only
        /// Camera opens the owner's camera panel. It is called on mode changes, from
        /// InitializeLayout, and from Selected for the categories whose widgets depend on the field
        /// type.
        /// </summary>
        private void SetupInputControls()
        {
            if (m_owner.BrowserFilter == EGGui.CategoryFilters.Gradient)
            {
                // The camera panel is closed for every category except Camera, and CameraFx leaves
                // it as it is.
                m_owner.OpenCameraPanel(false);
                SwitchBoolButton.gameObject.SetActive(false);
                // In this category the colour picker is opened only in edit mode and closed in
                // read-only mode; NotSet changes neither.
                if (_layoutMode == LayoutModes.EditMode)
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(true);
                    m_owner.OpenClosePanelColorPicker(true);

                }else if (_layoutMode == LayoutModes.ReadOnly)
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(true);
                    m_owner.OpenClosePanelColorPicker(false);
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.AnimationCurve)
            {
                // The input field stays visible in both modes as a read-out, and the slider only
                // appears while editing.
                m_owner.OpenCameraPanel(false);
                SwitchBoolButton.gameObject.SetActive(false);
                ColorNowImage.gameObject.SetActive(false);
                InputField.gameObject.SetActive(true);
                if (_layoutMode == LayoutModes.ReadOnly)
                {
                    InputSlider.gameObject.SetActive(false);
                }
                else
                {
                    InputSlider.gameObject.SetActive(true);
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Sky)
            {
                m_owner.OpenCameraPanel(false);
                // With no field selected, every value widget is hidden; the else branch below
                // handles that.
                if (_selectedField != null)
                {
                    if (_selectedField.FieldType.Equals(typeof(float)))
                    {
                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                        InputField.gameObject.SetActive(true);
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);

                    }
                    else if (_selectedField.FieldType.Equals(typeof(bool)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            SwitchBoolButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            SwitchBoolButton.gameObject.SetActive(false);
                        }

                    }
                    else if (_selectedField.FieldType.Equals(typeof(AnimationCurve)))
                    {
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                    }
                    else if (_selectedField.FieldType.Equals(typeof(Gradient)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(true);
                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            m_owner.OpenClosePanelColorPicker(true);
                        }
                        else
                        {
                            m_owner.OpenClosePanelColorPicker(false);
                        }
                    }
                    else
                    {
                        // Field types other than float, bool, curve or gradient get no widgets at
                        // all.
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                    }

                }
                else
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(false);
                    SwitchBoolButton.gameObject.SetActive(false);
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Space)
            { 
                m_owner.OpenCameraPanel(false);
                if (_selectedField != null)
                {
                    if (_selectedField.FieldType.Equals(typeof(float)))
                    {
                        SwitchBoolButton.gameObject.SetActive(false);

                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else if (_layoutMode == LayoutModes.ReadOnly)
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                    }
                    else if (_selectedField.FieldType.Equals(typeof(bool)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            SwitchBoolButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            SwitchBoolButton.gameObject.SetActive(false);
                        }

                    }
                    else if (_selectedField.FieldType.Equals(typeof(AnimationCurve)))
                    {
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                    }
                    else if (_selectedField.FieldType.Equals(typeof(Gradient)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            m_owner.OpenClosePanelColorPicker(true);
                        }
                        else
                        {
                            m_owner.OpenClosePanelColorPicker(false);
                        }
                    }
                    else
                    {
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                    }
                }
                else
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    SwitchBoolButton.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(false);
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.Camera)
            {
                // Camera is the only category that opens the owner's camera panel; otherwise its
                // widget rules match Sky and Space.
                m_owner.OpenCameraPanel(true);
                if (_selectedField != null)
                {
                    if (_selectedField.FieldType.Equals(typeof(float)))
                    {
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else if (_layoutMode == LayoutModes.ReadOnly)
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                    }
                    else if (_selectedField.FieldType.Equals(typeof(bool)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            SwitchBoolButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            SwitchBoolButton.gameObject.SetActive(false);
                        }

                    }
                    else if (_selectedField.FieldType.Equals(typeof(AnimationCurve)))
                    {
                        InputField.gameObject.SetActive(true);
                        SwitchBoolButton.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            InputSlider.gameObject.SetActive(true);
                        }
                        else
                        {
                            InputSlider.gameObject.SetActive(false);
                        }
                    }
                    else if (_selectedField.FieldType.Equals(typeof(Gradient)))
                    {
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(true);

                        if (_layoutMode == LayoutModes.EditMode)
                        {
                            m_owner.OpenClosePanelColorPicker(true);
                        }
                        else
                        {
                            m_owner.OpenClosePanelColorPicker(false);
                        }
                    }
                    else
                    {
                        InputSlider.gameObject.SetActive(false);
                        InputField.gameObject.SetActive(false);
                        ColorNowImage.gameObject.SetActive(false);
                        SwitchBoolButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(false);
                    SwitchBoolButton.gameObject.SetActive(false);
                }
            }
            else if (m_owner.BrowserFilter == EGGui.CategoryFilters.CameraFx)
            {
                // For CameraFx only the empty-selection case is handled; once a field is selected
                // the widgets keep whatever state they had before.
                if (_selectedField == null)
                {
                    InputSlider.gameObject.SetActive(false);
                    InputField.gameObject.SetActive(false);
                    ColorNowImage.gameObject.SetActive(false);
                    SwitchBoolButton.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Called by a list item to make its field the current one. For Space, Sky and Camera the
        /// widgets are rebuilt because they depend on the field type, while for Gradient and
        /// AnimationCurve they were already set for the whole category. The values themselves
        /// appear on the next UpdateContent.
        /// </summary>
        public void Selected(FieldInfo field)
        {
            if (_selectedField != null)
            {
                _selectedField = null;
            }

            _selectedField = field;

            // The three checks are independent ifs on one filter value, so at most one of them
            // calls SetupInputControls.
            if (m_owner.BrowserFilter == EGGui.CategoryFilters.Space)
            {
                SetupInputControls();
            }

            if (m_owner.BrowserFilter == EGGui.CategoryFilters.Sky)
            {
                SetupInputControls();
            }

            if (m_owner.BrowserFilter == EGGui.CategoryFilters.Camera)
            {
                SetupInputControls();
            }

            // The bold name marks an active selection, the opposite of the italic placeholder set
            // on reset.
            ContainerBottomContent.GetComponentInChildren<Text>().text = field.Name;
            ContainerBottomContent.GetComponentInChildren<Text>().fontStyle = FontStyle.Bold;
        }

        /// <summary>
        /// Clears the selection and the cached values and puts the bottom panel back into its empty
        /// look; the next UpdateContent then hides the Edit button.
        /// </summary>
        public void ResetSelectedField()
        {
            if (_selectedField != null)
            {
                _selectedField = null;
            }
            // Black and an empty placeholder are the empty-display values, so no old value stays
            // on screen after a reset.
            ColorNowImage.GetComponent<Image>().color = Color.black;
            InputField.placeholder.GetComponent<Text>().text = string.Empty;
            ContainerBottomContent.GetComponentInChildren<Text>().text = "NoFieldSelected";
            ContainerBottomContent.GetComponentInChildren<Text>().fontStyle = FontStyle.Italic;
            m_currentGradient = null;
            m_currentCurve = null;
            m_currentBool = false;
            m_currentFloat = 0.0f;
        }

        /// <summary>
        /// Only the pending copy is toggled; ContentEditMode shows it, and the next read-only frame
        /// replaces it with the preset's stored value.
        /// </summary>
        public void SwitchBooleanEdit()
        {
            m_currentBoolEdit = !m_currentBoolEdit;
        }

        /// <summary>
        /// Writes to Unity's console through Debug.Log.
        /// </summary>
        private void Log(string msg) { Debug.Log(msg); }

        /// <summary>
        /// Drops the selection and restores the placeholder label, but leaves the cached values and
        /// the list items as they are; OnEnable rebuilds them through InitGUI.
        /// </summary>
        private void OnDisable()
        {
            _selectedField = null;
            ContainerBottomContent.GetComponentInChildren<Text>().text = "NoFieldSelected";
            ContainerBottomContent.GetComponentInChildren<Text>().fontStyle = FontStyle.Italic;
        }
    }
}
