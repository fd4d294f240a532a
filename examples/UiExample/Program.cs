using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityStandIn;
using Vellenia.GameCore.Config;
using Vellenia.GameCore.DI;
using Vellenia.UI;
using Vellenia.UI.Forms;
using Vellenia.UI.Forms.Controls.InputFields;
using Vellenia.UI.Forms.Controls.Radio;
using Vellenia.UI.Forms.Controls.Toggles;
using Vellenia.UI.Modal;
using Vellenia.UI.Modal.Config;
using Object = UnityEngine.Object;

namespace Vellenia.UI.Example
{
    /// <summary>The caller's game context: only the configuration, no services of its own.</summary>
    public class ExampleContext : GameContext
    {
    }

    /// <summary>The caller's model, filled from the controls named "user name", "age", "newsletter", "plan", "referral code".</summary>
    public class Profile
    {
        public string UserName { get; set; }
        public int Age { get; set; }
        public bool Newsletter { get; set; }
        public string Plan { get; set; }
        public int ReferralCode { get; set; }
    }

    /// <summary>The caller's form: prints what it gets.</summary>
    public class ProfileForm : FormBehaviour<Profile>
    {
        protected override void FormSubmitted(Profile model) => Console.WriteLine(
            $"Form submitted: UserName={model.UserName}, Age={model.Age}, Newsletter={model.Newsletter}, Plan={model.Plan}, ReferralCode={model.ReferralCode}");
    }

    /// <summary>
    /// The host's part: builds a form, a grid and a modal manager on the Unity stand-in, then runs a fixed sequence
    /// of input and prints what each part did.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shared by Main and Form: Form parents the form root to it, so Main must set it before
        /// calling Form.
        /// </summary>
        private static Transform _canvas;

        public static void Main()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var context = Node("Context", holder.transform).gameObject.AddComponent<ExampleContext>();
            // Host.Set is called once per configuration field name, each time with its own
            // GameConfig at MinimalLogLevel Warning, while the context is still asleep.
            foreach (var field in new[] { "_editorConfiguration", "_testBuildConfiguration", "_productionBuildConfiguration" })
            {
                var config = ScriptableObject.CreateInstance<GameConfig>();
                config.MinimalLogLevel = LogLevel.Warning;
                Host.Set(context, field, config);
            }

            // The copy is made from the configured original. With no parent given, Unity places it
            // at the scene root, outside the inactive holder.
            Object.Instantiate(context.gameObject);
            _canvas = Node("Canvas", null);
            ((RectTransform)_canvas).sizeDelta = new Vector2(1920f, 1080f);

            var form = Form();
            var grid = Node("Grid", _canvas).gameObject.AddComponent<GridLayoutContainer>();
            ((RectTransform)grid.transform).sizeDelta = new Vector2(320f, 400f);
            grid.Spacing = new Vector2(10f, 10f);
            for (var i = 0; i < 5; i++)
            {
                Node($"Cell {i}", grid.transform);
            }

            var modals = Node("Modal Manager", _canvas).gameObject.AddComponent<ModalManager>();
            // The manager gets the Modals node for shown modals and one inactive prefab root per
            // modal kind, each built with the field names its labels and buttons use.
            Host.Set(modals, "_modalsCanvas", Node("Modals", _canvas));
            Host.Set(modals, "_alertModal", Modal<Alert>(holder.transform, "_confirmButton", "_buttonLabel"));
            Host.Set(modals, "_confirmModal", Modal<Confirm>(holder.transform, "_confirmButton", "_cancelButton", "_confirmLabel", "_cancelLabel"));
            Host.Set(modals, "_activityProgressModal", Modal<ActivityProgress>(holder.transform));
            Host.RunFrame(0.02f);

            Console.WriteLine($"Tab navigation, selected on enable: {Selected()}");
            // Fields are found by the control names Form gave their nodes; Single throws if a name
            // matches no field or several.
            Field(form, "user name").text = "Ada Lovelace";
            Field(form, "age").text = "36";
            form.GetComponentsInChildren<Toggle>().Single().isOn = true;
            Click(form, "Pro");
            Click(form, "Submit");
            Press(KeyCode.Tab);
            Console.WriteLine($"Tab navigation, Tab: {Selected()}");
            Press(KeyCode.Tab, KeyCode.LeftShift);
            Press(KeyCode.Tab, KeyCode.LeftShift);
            Console.WriteLine($"Tab navigation, Shift+Tab twice: {Selected()} (wrapped to the last)");
            Press(KeyCode.Tab);
            // The name changes before Return so anything the Enter press prints can be told apart
            // from the Ada Lovelace sent by the Submit click.
            Field(form, "user name").text = "Grace Hopper";
            Console.WriteLine($"Form, Enter in the selected field {Selected()}:");
            Press(KeyCode.Return);
            var radio = form.GetComponentsInChildren<RadioSelectInput>().Single();
            // Form gave the radio buttons item values 1, 2 and 4, which are separate bits: 1 | 4 =
            // 5 matches Free (1) and Team (4) but not Pro (2).
            radio.EnableByFlags(1 | 4);
            Console.WriteLine($"Radio EnableByFlags(5): value \"{radio.Value}\", " + string.Join(", ", radio.GetComponentsInChildren<Button>()
                .Select(b => $"{b.name} {(b.interactable ? "enabled" : "disabled")}")));

            Console.WriteLine("Grid, 3 columns, spacing 10:");
            // Skip(1) drops the grid's own RectTransform, which GetComponentsInChildren lists
            // ahead of the five cells.
            foreach (var cell in grid.GetComponentsInChildren<RectTransform>().Skip(1))
            {
                Console.WriteLine($"  {cell.name}: anchors {cell.anchorMin}-{cell.anchorMax}, position {cell.anchoredPosition}, size {cell.rect.width:0}x{cell.rect.height:0}");
            }

            // The button names are field names that Modal<T> turned into node names by removing
            // the underscore.
            ShowModal(modals.Alert(Configure(new AlertConfiguration { ButtonLabel = Text("OK"), Confirmed = Report("Confirmed") }, "Saved", null, 400f)), "_confirmButton");
            ShowModal(modals.Confirm(Configure(new ConfirmConfiguration { ConfirmLabel = Text("Yes"), CancelLabel = Text("No"), Confirm = Report("Confirm"), Cancel = Report("Cancel") },
                "Delete?", "This cannot be undone.", 400f)), "_cancelButton");
            // This first progress modal is not shown on its own; it goes into the second
            // ActivityProgress call, and its Closed handler prints if it closes then.
            var progress = modals.ActivityProgress(Configure(new ActivityProgressConfiguration { ActivityObject = Node("Spinner", holder.transform).gameObject }, "Loading", null, 0f));
            progress.Closed += (_, _) => Console.WriteLine("Modal first activity progress closed");
            ShowModal(modals.ActivityProgress(Configure(new ActivityProgressConfiguration { ActivityObject = Node("Spinner", holder.transform).gameObject }, "Still loading", null, 0f), progress), null);
        }

        private static Transform Node(string name, Transform parent)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(parent, false);
            return node.transform;
        }

        private static T Add<T>(Transform parent, string name) where T : Component => Node(name, parent).gameObject.AddComponent<T>();

        private static ProfileForm Form()
        {
            // The root is inactive while it is parented and filled. None of its behaviours wakes
            // until SetActive(true) at the end, by which point SubmitButton and SelectOnEnable are
            // already set.
            var root = Node("Profile Form", null);
            root.gameObject.SetActive(false);
            root.SetParent(_canvas, false);
            Add<StringControl>(root, "user name");
            Add<IntegerControl>(root, "age");
            Add<ToggleControl>(root, "newsletter").gameObject.AddComponent<Toggle>();
            var radio = Add<RadioSelectInput>(root, "plan");
            radio.ValueChanged.AddListener(value => Console.WriteLine($"Radio value changed: {value}"));
            foreach (var (name, value) in new[] { ("Free", "1"), ("Pro", "2"), ("Team", "4") })
            {
                Add<RadioButton>(radio.transform, name).ItemValue = value;
            }

            Add<StringControl>(root, "referral code").GetComponent<TMP_InputField>().text = "FRIEND";
            var form = root.gameObject.AddComponent<ProfileForm>();
            form.SubmitButton = Add<Button>(root, "Submit");
            root.gameObject.AddComponent<TabNavigation>().SelectOnEnable = true;
            root.gameObject.SetActive(true);
            return form;
        }

        private static TMP_InputField Field(Component form, string name) =>
            form.GetComponentsInChildren<TMP_InputField>().Single(f => f.name == name);

        private static string Selected() => EventSystem.current.currentSelectedGameObject?.name;

        private static void Click(Component root, string name) =>
            root.GetComponentsInChildren<Button>().Single(b => b.name == name).OnPointerClick(Host.Pointer(Vector2.zero));

        /// <summary>
        /// Every key goes in the first set and only the first key in the second, so Press(Tab,
        /// LeftShift) passes {Tab, LeftShift} and {Tab}. After one 0.02 s frame both sets are
        /// emptied so the keys do not reach later frames.
        /// </summary>
        private static void Press(params KeyCode[] keys)
        {
            Host.SetKeys(keys, keys.Take(1));
            Host.RunFrame(0.02f);
            Host.SetKeys(Array.Empty<KeyCode>(), Array.Empty<KeyCode>());
        }

        private static LocalizedString Text(string text) => new("Example", text);

        private static UnityEngine.Events.UnityEvent Report(string name)
        {
            var unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.AddListener(() => Console.WriteLine($"Modal {name} raised"));
            return unityEvent;
        }

        /// <summary>
        /// Width 400 gives OverwriteSizing true, Width 400 and Height 200; width 0 leaves
        /// OverwriteSizing false and both sizes 0. A null description turns EnableDescription off,
        /// but Description still gets an entry of null.
        /// </summary>
        private static T Configure<T>(T configuration, string title, string description, float width) where T : ModalConfiguration
        {
            configuration.Title = Text(title);
            configuration.EnableDescription = description != null;
            configuration.Description = Text(description);
            configuration.OverwriteSizing = width > 0f;
            configuration.Width = width;
            configuration.Height = width / 2f;
            return configuration;
        }

        private static GameObject Modal<T>(Transform holder, params string[] fields) where T : Component
        {
            var root = Node(typeof(T).Name, holder);
            var modal = root.gameObject.AddComponent<T>();
            // Each name gets a child named without the underscore, with a TextMeshProUGUI and a
            // LocalizeStringEvent whose OnUpdateString calls the text's setter, so setting
            // StringReference writes the label. For names ending in Button, a Button is stored in
            // the field in place of the LocalizeStringEvent, which is how ShowModal finds it by
            // name.
            foreach (var field in fields.Concat(new[] { "_title", "_description" }))
            {
                var label = Node(field.TrimStart('_'), root);
                var text = label.gameObject.AddComponent<TextMeshProUGUI>();
                var localized = label.gameObject.AddComponent<LocalizeStringEvent>();
                Host.AddPersistentListener(localized.OnUpdateString, text, "set_text");
                Host.Set(modal, field, field.EndsWith("Button") ? label.gameObject.AddComponent<Button>() : localized);
            }

            if (typeof(T) == typeof(Confirm))
            {
                var fitter = root.gameObject.AddComponent<ContentSizeFitter>();
                fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            return root.gameObject;
        }

        /// <summary>
        /// Prints each TextMeshProUGUI under the modal with its text, the modal's parent, its
        /// sizeDelta and whether it holds a child named Spinner. When a button name is given, it
        /// clicks that button, runs one frame and reports whether the modal now equals null, as a
        /// destroyed Unity Object does.
        /// </summary>
        private static void ShowModal<T>(Modal<T> modal, string button) where T : ModalConfiguration
        {
            var texts = modal.GetComponentsInChildren<TextMeshProUGUI>().Select(t => $"{t.name} \"{t.text}\"");
            var size = ((RectTransform)modal.transform).sizeDelta;
            Console.WriteLine($"Modal {modal.GetType().Name} in {modal.transform.parent.name}: {string.Join(", ", texts)}; size {size}" +
                              $"{(modal.GetComponentsInChildren<Transform>().Any(t => t.name.StartsWith("Spinner")) ? ", with its activity object" : "")}");
            modal.Closed += (_, _) => Console.WriteLine($"Modal {modal.GetType().Name} closed");
            if (button != null)
            {
                var component = modal.GetComponentsInChildren<Button>().Single(b => b.name == button.TrimStart('_'));
                component.OnPointerClick(Host.Pointer(Vector2.zero));
                Host.RunFrame(0.02f);
                Console.WriteLine($"Modal {modal.GetType().Name} destroyed: {modal == null}");
            }
        }
    }
}
