/*
 * Tests UI components against the booted game. The MVP manager's presenter loading and navigation,
 * a form built in code and submitted by button or Enter, radio selection and tab navigation are
 * covered. So are modals created from prefabs assembled in code, and grid layout. Hierarchies are
 * built with TestHost's Child and Prefab helpers. Clicks go straight to a button's OnPointerClick,
 * and keys are set through Host.SetKeys for a single frame. Each test begins by loading the Empty
 * scene, directly or through Form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityStandIn;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Presenters;
using Vellenia.UI;
using Vellenia.UI.Forms;
using Vellenia.UI.Forms.Controls.InputFields;
using Vellenia.UI.Forms.Controls.Radio;
using Vellenia.UI.Forms.Controls.Toggles;
using Vellenia.UI.Modal;
using Vellenia.UI.Modal.Config;
using Vellenia.UI.MVP;
using Vellenia.UI.MVP.Events;
using Vellenia.UI.MVP.Presenters;
using Xunit;
using static Vellenia.Arcade.Tests.TestHost;

namespace Vellenia.Arcade.Tests
{
    /// <summary>
    /// Never registered with the manager, so displaying it throws KeyNotFoundException.
    /// </summary>
    public class UnregisteredPresenter : Presenter
    {
    }

    public class FormModel
    {
        public string UserName { get; set; }
        public int Age { get; set; }
        public bool Newsletter { get; set; }
        public string Plan { get; set; }
        public int Code { get; set; }
    }

    /// <summary>
    /// Keeps every submitted model so a test can count submissions and read their values.
    /// </summary>
    public class TestForm : FormBehaviour<FormModel>
    {
        public readonly List<FormModel> Submitted = new();

        protected override void FormSubmitted(FormModel model) => Submitted.Add(model);
    }

    public class UiTests
    {
        /// <summary>
        /// Single throws unless exactly one button under the root has the name. The pointer event
        /// is at the zero position.
        /// </summary>
        private static void Click(Component root, string name) => root.GetComponentsInChildren<Button>()
            .Single(b => b.name == name).OnPointerClick(Host.Pointer(Vector2.zero));

        /// <summary>
        /// Passes all keys, plus the first key on its own, so in Press(Tab, LeftShift) Tab comes
        /// first. The keys are cleared after one frame so nothing stays down for later frames.
        /// </summary>
        private static void Press(params KeyCode[] keys)
        {
            Host.SetKeys(keys, keys.Take(1));
            Frames(1);
            Host.SetKeys(Array.Empty<KeyCode>(), Array.Empty<KeyCode>());
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        private static string Selected => EventSystem.current.currentSelectedGameObject?.name;

        /// <summary>
        /// Builds the form while its root is inactive, so every control and component exists before
        /// anything is enabled. On activation, TabNavigation with SelectOnEnable selects the first
        /// control. The radio values 1, 2 and 4 are bit flags that EnableByFlags tests. The code
        /// field holds text that cannot become an int.
        /// </summary>
        private static TestForm Form()
        {
            LoadScene("Empty");
            var root = new GameObject("Form", typeof(RectTransform));
            root.SetActive(false);
            Child("user name", root.transform, typeof(StringControl)).GetComponent<TMP_InputField>().text = "Ada";
            Child("age", root.transform, typeof(IntegerControl)).GetComponent<TMP_InputField>().text = "36";
            Child("newsletter", root.transform, typeof(Toggle), typeof(ToggleControl)).GetComponent<Toggle>().isOn = true;
            var plan = Child("plan", root.transform, typeof(RadioSelectInput));
            foreach (var (name, value) in new[] { ("Free", "1"), ("Pro", "2"), ("Team", "4") })
            {
                Child(name, plan.transform, typeof(RadioButton)).GetComponent<RadioButton>().ItemValue = value;
            }

            Child("code", root.transform, typeof(StringControl)).GetComponent<TMP_InputField>().text = "X1";
            var form = root.AddComponent<TestForm>();
            form.SubmitButton = Child("Submit", root.transform, typeof(Button)).GetComponent<Button>();
            root.AddComponent<TabNavigation>().SelectOnEnable = true;
            root.SetActive(true);
            // One frame lets the enabled components run before the test checks them.
            Frames(1);
            return form;
        }

        [Fact]
        public void MvpManager_DisplaysOverlapsGoesBack_SkipsPrefabsWithoutPresenter_RefusesUnknownOnes()
        {
            LoadScene("Empty");
            // A prefab with no presenter component is registered under the Presenters label, so
            // loading must log it and skip it.
            Host.RegisterAddressable("Not A Presenter", Prefab("Not A Presenter"), "Presenters");
            var manager = Injection.Instantiate(Prefab("Test MVP", typeof(MvpManager))).GetComponent<MvpManager>();
            var log = Capture(() => manager.LoadPresentersAsync());
            Assert.Contains("Prefab Not A Presenter does not contain a presenter component", log);
            // The count of 5 excludes the skipped prefab.
            Assert.Contains("Loaded 5 presenters", log);
            var changes = new List<PresenterChangedEventArgs>();
            manager.PresenterChanged += (_, e) => changes.Add(e);
            var menu = manager.Display<MenuPresenter>();
            manager.Display<InstructionsPresenter>();
            Frames(1);
            // Displaying another presenter removes the menu. After a frame, its reference compares
            // equal to null, as destroyed Unity objects do.
            Assert.True(menu == null);
            // changes[1] is the second event, the switch from the menu to the instructions.
            Assert.Equal(typeof(MenuPresenter), changes[1].PreviousPresenterType);
            Assert.True(changes[1].IsOfType<InstructionsPresenter>());
            // Overlap shows the pause presenter and hides the current one, which still counts as
            // active.
            var overlap = (Component)manager.Overlap<PausePresenter>(true);
            Assert.True(overlap.gameObject.activeSelf);
            Assert.False(((Component)manager.Presenter).gameObject.activeSelf);
            Assert.True(manager.IsActive<InstructionsPresenter>());
            manager.DisplayPrevious();
            // With returns whether the active presenter is of the given type; the test expects
            // true for MenuPresenter and false for HudPresenter.
            Assert.True(manager.With<MenuPresenter>(_ => { }));
            Assert.False(manager.With<HudPresenter>(_ => { }));
            manager.DestroyActivePresenter();
            Assert.False(manager.Active);
            // With no active presenter, reading Presenter throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => manager.Presenter);
            Assert.Throws<KeyNotFoundException>(() => manager.Display<UnregisteredPresenter>());
        }

        [Fact]
        public void Form_SubmitsTheModelByItsButtonOrEnterInASelectedControl_AWrongTypeIsLogged()
        {
            var form = Form();
            var log = Capture(() => Click(form, "Submit"));
            var model = form.Submitted.Single();
            // Plan is empty because no radio button was chosen. Code stays 0 because "X1" is not
            // an int, and the failure is logged rather than thrown.
            Assert.Equal(("Ada", 36, true, "", 0), (model.UserName, model.Age, model.Newsletter, model.Plan, model.Code));
            Assert.Contains("Value `X1` cannot be set to property `Code` of type System.Int32", log);
            // Enter submits again while a control of the form is selected.
            Capture(() => Press(KeyCode.Return));
            Assert.Equal(2, form.Submitted.Count);
            EventSystem.current.SetSelectedGameObject(null);
            // With nothing selected, Enter submits nothing.
            Capture(() => Press(KeyCode.Return));
            Assert.Equal(2, form.Submitted.Count);
        }

        [Fact]
        public void RadioSelect_AClickSelectsAndRaisesTheValue_EnableByFlagsKeepsOnlyAnEnabledSelection()
        {
            var radio = Form().GetComponentsInChildren<RadioSelectInput>().Single();
            var buttons = radio.GetComponentsInChildren<Button>().ToDictionary(b => b.name);
            var values = new List<string>();
            radio.ValueChanged.AddListener(values.Add);
            Click(radio, "Pro");
            // The chosen button shows green as its normal colour, and the one it replaces goes
            // back to white.
            Assert.Equal(Color.green, buttons["Pro"].colors.normalColor);
            Click(radio, "Team");
            Assert.Equal(Color.white, buttons["Pro"].colors.normalColor);
            Assert.Equal(new[] { "2", "4" }, values);
            // 1 | 4 = 5 enables Free and Team only. Team, already selected, stays selected and Pro
            // stops being interactable.
            radio.EnableByFlags(1 | 4);
            Assert.Equal("4", radio.Value);
            Assert.Equal(Color.green, buttons["Team"].colors.normalColor);
            Assert.False(buttons["Pro"].interactable);
            // 1 | 2 = 3 disables Team, which was the selection, so the value is cleared to an
            // empty string.
            radio.EnableByFlags(1 | 2);
            Assert.Equal(string.Empty, radio.Value);
            Assert.True(buttons["Pro"].interactable && buttons["Free"].interactable);
            Assert.False(buttons["Team"].interactable);
        }

        [Fact]
        public void TabNavigation_TabAndShiftTabWrapAround_SelectOnEnablePrefersTheSelectedItemElseTheFirst()
        {
            var form = Form();
            Assert.Equal("user name", Selected);
            Press(KeyCode.Tab);
            Assert.Equal("age", Selected);
            // Shift-Tab moves backwards: from age to user name, then wraps to Submit, the last
            // item.
            Press(KeyCode.Tab, KeyCode.LeftShift);
            Press(KeyCode.Tab, KeyCode.LeftShift);
            Assert.Equal("Submit", Selected);
            // Tab from the last item wraps to the first.
            Press(KeyCode.Tab);
            Assert.Equal("user name", Selected);
            var navigation = form.GetComponent<TabNavigation>();
            navigation.enabled = false;
            // With the component disabled, SelectedItem is set first so that re-enabling selects
            // it.
            navigation.SelectedItem = form.SubmitButton;
            navigation.enabled = true;
            Assert.Equal("Submit", Selected);
            Press(KeyCode.Tab);
            Assert.Equal("user name", Selected);
            Press(KeyCode.Tab);
            navigation.enabled = false;
            // A selected item destroyed before re-enabling makes it fall back to the first item.
            // Tab then continues from there to age.
            navigation.SelectedItem = new GameObject("Removed").AddComponent<Button>();
            UnityEngine.Object.DestroyImmediate(navigation.SelectedItem.gameObject);
            navigation.enabled = true;
            Assert.Equal("user name", Selected);
            Press(KeyCode.Tab);
            Assert.Equal("age", Selected);
        }

        /// <summary>
        /// Builds a prefab holding a T, plus a label child for each named field and for _title and
        /// _description. Each label's LocalizeStringEvent writes into its text through a persistent
        /// listener. Host.Set assigns the field by name: a Button for names ending in "Button",
        /// otherwise the LocalizeStringEvent.
        /// </summary>
        private static GameObject ModalPrefab<T>(params string[] fields) where T : Component
        {
            var root = Prefab(typeof(T).Name, typeof(T));
            foreach (var field in fields.Append("_title").Append("_description"))
            {
                var label = Child(field, root.transform, typeof(TextMeshProUGUI), typeof(LocalizeStringEvent));
                var localized = label.GetComponent<LocalizeStringEvent>();
                Host.AddPersistentListener(localized.OnUpdateString, label.GetComponent<TextMeshProUGUI>(), "set_text");
                Host.Set(root.GetComponent<T>(), field, field.EndsWith("Button") ? label.AddComponent<Button>() : localized);
            }

            return root;
        }

        /// <summary>
        /// A null description turns the description off. The size is fixed at 300 by 150 unless
        /// something on the prefab resizes it.
        /// </summary>
        private static T Configured<T>(T configuration, string title, string description) where T : ModalConfiguration
        {
            configuration.Title = new LocalizedString("Modals", title);
            configuration.Description = new LocalizedString("Modals", description);
            configuration.EnableDescription = description != null;
            configuration.OverwriteSizing = true;
            configuration.Width = 300f;
            configuration.Height = 150f;
            return configuration;
        }

        /// <summary>
        /// Returns null when no label has that name, or when the label's text was never set.
        /// </summary>
        private static string Text(Component modal, string label) =>
            modal.GetComponentsInChildren<TextMeshProUGUI>().SingleOrDefault(t => t.name == label)?.text;

        [Fact]
        public void Modals_AreCreatedInTheCanvasWithTheirConfiguration_ButtonsRaiseTheirEventAndClose()
        {
            LoadScene("Empty");
            var canvas = new GameObject("Modals", typeof(RectTransform)).transform;
            var manager = new GameObject("Modal Manager").AddComponent<ModalManager>();
            var confirmPrefab = ModalPrefab<Confirm>("_confirmButton", "_cancelButton", "_confirmLabel", "_cancelLabel");
            confirmPrefab.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            confirmPrefab.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            Host.Set(manager, "_modalsCanvas", canvas);
            Host.Set(manager, "_alertModal", ModalPrefab<Alert>("_confirmButton", "_buttonLabel"));
            Host.Set(manager, "_confirmModal", confirmPrefab);
            Host.Set(manager, "_activityProgressModal", ModalPrefab<ActivityProgress>());
            var events = new List<string>();
            UnityEvent Raise(string name)
            {
                var unityEvent = new UnityEvent();
                unityEvent.AddListener(() => events.Add(name));
                return unityEvent;
            }

            var alert = manager.Alert(Configured(new AlertConfiguration { ButtonLabel = new LocalizedString("Modals", "OK"), Confirmed = Raise("confirmed") }, "Saved", null));
            alert.Closed += (_, _) => events.Add("alert closed");
            Assert.Same(canvas, alert.transform.parent);
            // The description is disabled, so its label never receives text.
            Assert.Equal(("Saved", null, "OK"), (Text(alert, "_title"), Text(alert, "_description"), Text(alert, "_buttonLabel")));
            Assert.Equal(new Vector2(300f, 150f), ((RectTransform)alert.transform).sizeDelta);
            // The confirm button raises Confirmed and then Closed. After a frame the modal is
            // destroyed.
            Click(alert, "_confirmButton");
            Frames(1);
            Assert.True(alert == null);

            var confirm = manager.Confirm(Configured(new ConfirmConfiguration
            {
                ConfirmLabel = new LocalizedString("Modals", "Yes"), CancelLabel = new LocalizedString("Modals", "No"),
                Confirm = Raise("confirm"), Cancel = Raise("cancel"),
            }, "Delete?", "For good"));
            Assert.Equal(("For good", "No"), (Text(confirm, "_description"), Text(confirm, "_cancelLabel")));
            // The ContentSizeFitter added to the confirm prefab decides the size, so the
            // configured 300 by 150 does not hold.
            Assert.Equal(new Vector2(100f, 100f), ((RectTransform)confirm.transform).sizeDelta);
            Click(confirm, "_cancelButton");

            var spinner = Prefab("Spinner");
            var first = manager.ActivityProgress(Configured(new ActivityProgressConfiguration { ActivityObject = spinner }, "Loading", null));
            first.Closed += (_, _) => events.Add("progress replaced");
            // Passing the first modal replaces it: its Closed event fires, and the second modal
            // holds a copy of the activity object.
            var second = manager.ActivityProgress(Configured(new ActivityProgressConfiguration { ActivityObject = spinner }, "Still loading", null), first);
            Assert.Equal("Still loading", Text(second, "_title"));
            Assert.Equal(new Vector2(300f, 150f), ((RectTransform)second.transform).sizeDelta);
            Assert.Contains(second.GetComponentsInChildren<Transform>(), t => t.name == "Spinner(Clone)");
            // Events arrive in the order the actions ran; the cancel button's close adds no entry,
            // because no Closed handler was attached to the confirm modal.
            Assert.Equal(new[] { "confirmed", "alert closed", "cancel", "progress replaced" }, events);
        }

        [Fact]
        public void GridLayout_PlacesChildrenInColumnsWithSpacing_SquareOnlyWhenAsked()
        {
            LoadScene("Empty");
            var grid = new GameObject("Grid", typeof(RectTransform));
            ((RectTransform)grid.transform).sizeDelta = new Vector2(320f, 400f);
            var container = grid.AddComponent<GridLayoutContainer>();
            container.Spacing = new Vector2(10f, 10f);
            var cells = Enumerable.Range(0, 4).Select(i => (RectTransform)Child($"Cell {i}", grid.transform).transform).ToList();
            Frames(1);
            // Cell 1 spans anchors 1/3 to 2/3, so the four cells are laid out in three columns.
            Assert.Equal((new Vector2(1f / 3, 1f), new Vector2(2f / 3, 1f)), (cells[1].anchorMin, cells[1].anchorMax));
            // Each column is 320 / 3 ≈ 106.67 wide, and subtracting the 10 spacing leaves a cell
            // about 96.67 wide. While KeepChildrenSquare is on, that width is also the height.
            Assert.Equal(320f / 3 - 10f, cells[1].rect.width, 3);
            Assert.Equal(cells[1].rect.width, cells[1].rect.height, 3);
            // The first cell sits half the horizontal spacing in (5) and one vertical spacing down
            // (−10).
            Assert.Equal(new Vector2(5f, -10f), cells[0].anchoredPosition);
            // Cell 3 starts the second row: −(96.67 + 10) − 10 ≈ −116.67.
            Assert.Equal(-(320f / 3 - 10f + 10f) - 10f, cells[3].anchoredPosition.y, 3);
            container.KeepChildrenSquare = false;
            cells[3].sizeDelta = new Vector2(cells[3].sizeDelta.x, 50f);
            Frames(1);
            Assert.Equal(50f, cells[3].rect.height);
            // With squaring off, cell 3 keeps its height of 50, and the test expects a y of −(50 +
            // 10) − 10 = −70.
            Assert.Equal(-(50f + 10f) - 10f, cells[3].anchoredPosition.y, 3);
        }
    }
}
