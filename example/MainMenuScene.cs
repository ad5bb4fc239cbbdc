/*
 * Builds the main menu at runtime and registers the level walkthroughs the guides panel loads.
 * Build creates a canvas and a menu panel, then the profiles, game mode, settings, guides, extras
 * and exit panels. It wires each menu button to open one of those panels or to change scene. Scene
 * changes and quitting go through a CMainMenuScene component that is created only after the canvas
 * is activated, so the button lambdas read it when clicked. Private fields of the game components
 * are filled by name through Host.SetField.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The main menu as MainMenuScene holds it: the menu with its buttons and the panels they open.
    public static class MainMenuScene
    {
        /// <summary>
        /// Given to the exit panel as its ConfirmationTextKey, the key of the text it asks with.
        /// </summary>
        public const string ExitConfirmationKey = "Exit_confirmation";

        public static void Build()
        {
            var canvas = Ui.Canvas();
            // Stays null until the end of Build; the lambdas below capture this variable, not its
            // value, so a click made after Build reaches the component assigned there.
            CMainMenuScene scene = null;
            var menu = Ui.Add<Panel>("main_menu", canvas);

            // Each builder takes the canvas and the menu panel and returns a Panel, whose Open and
            // Close the menu buttons below use.
            var profiles = BuildProfilesPanel(canvas, menu);
            var gameMode = BuildGameModePanel(canvas, menu);
            var settings = BuildSettingsPanel(canvas, menu);
            var guides = BuildGuidesPanel(canvas, menu);
            // The profiles panel needs the game mode panel, so BuildGameModePanel must have run
            // before this assignment.
            profiles.GetComponent<ProfilesPanel>().GameModePanel = gameMode;
            var extras = Ui.Panel<Panel>("extras_panel", canvas, menu);
            // SceneNavAdapter supplies the scene-change callbacks for the extras buttons and is
            // attached to the canvas itself.
            var nav = canvas.AddComponent<SceneNavAdapter>();
            Ui.Button("characters_button", extras.gameObject, nav.MoveToCharactersScene);
            Ui.Button("bonuses_button", extras.gameObject, nav.MoveToBonusesScene);
            Ui.Button("awards_button", extras.gameObject, nav.MoveToAwardsScene);
            Ui.Button("close_button", extras.gameObject, extras.Close);

            var exit = Ui.Panel<ConfirmationPanel>("exit_panel", canvas, menu);
            exit.ConfirmationTextKey = ExitConfirmationKey;
            Ui.Text("text", exit.gameObject);
            Ui.Button("yes_button", exit.gameObject, exit.Confirm);
            Ui.Button("no_button", exit.gameObject, exit.Discard);
            // Confirming the exit panel raises OnConfirmed, which quits through the scene
            // component captured above.
            exit.OnConfirmed.AddListener(() => scene.QuitGame());
            // PanelOnEsc receives the exit panel through its private _panel field.
            Host.SetField(canvas.AddComponent<PanelOnEsc>(), "_panel", exit);

            var welcome = Ui.Button("welcome_button", menu.gameObject, profiles.Open);
            welcome.gameObject.AddComponent<ProfileNameButton>().ProfilePanel = profiles;
            Ui.Button("map_button", menu.gameObject, () => scene.MoveToMapSceneStandart());
            // Kept in a variable so the edition events below can show or hide this button.
            var ceMap = Ui.Button("map_ce_button", menu.gameObject, () => scene.MoveToMapSceneCE());
            Ui.Button("cartoons_button", menu.gameObject, () => scene.MoveToAllCartoonScene());
            Ui.Button("collectors_button", menu.gameObject, () => scene.MoveToCollectorContentScene());
            Ui.Button("extras_button", menu.gameObject, extras.Open);
            Ui.Button("settings_button", menu.gameObject, settings.Open);
            Ui.Button("game_mode_button", menu.gameObject, gameMode.Open);
            Ui.Button("guides_button", menu.gameObject, guides.Open);
            Ui.Button("exit_button", menu.gameObject, exit.Open);

            var standardFinished = canvas.AddComponent<UIEventStandardFinished>();
            // Both events are created here because AddListener on the next lines needs event
            // objects to exist.
            standardFinished.CeEnabled = new UnityEngine.Events.UnityEvent();
            standardFinished.CeDisabled = new UnityEngine.Events.UnityEvent();
            standardFinished.CeEnabled.AddListener(() => ceMap.gameObject.SetActive(true));
            standardFinished.CeDisabled.AddListener(() => ceMap.gameObject.SetActive(false));

            canvas.SetActive(true);

            // the scene's own object comes after the menu's, and starts after it
            scene = new GameObject("MainMenuScene").AddComponent<CMainMenuScene>();
            scene.ExtrasPanel = extras;
        }

        private static Panel BuildProfilesPanel(GameObject canvas, Panel menu)
        {
            var self = Ui.Panel<Panel>("profiles_panel", canvas, menu);
            var profiles = self.gameObject.AddComponent<ProfilesPanel>();
            // Six profile slots, profile_1 to profile_6, with no click handler of their own; each
            // gets a ProfilePlayerName whose private _selection field holds a selection Image made
            // on the button.
            for (int i = 1; i <= 6; i++)
            {
                var name = Ui.Button("profile_" + i, self.gameObject, null);
                Host.SetField(name.gameObject.AddComponent<ProfilePlayerName>(), "_selection", Ui.Add<Image>("selection", name.gameObject, false));
            }
            profiles.CreateButton = Ui.Button("create_button", self.gameObject, () => profiles.ActivateCreatePanel(true));
            profiles.DeleteButton = Ui.Button("delete_button", self.gameObject, profiles.DeleteSelectedProfile);
            Ui.Button("ok_button", self.gameObject, profiles.ActivateSelectedProfile);
            profiles.ClosePanelButton = Ui.Button("close_button", self.gameObject, self.Close);

            // The create panel sits inside the profiles panel's object, with the profiles panel
            // passed in place of the menu.
            var create = Ui.Panel<Panel>("create_panel", self.gameObject, self);
            profiles.CreateProfilePanel = create;
            profiles.InputField = Ui.Add<InputField>("name_input", create.gameObject);
            // The InputField renders typed text through its textComponent, so a Text child is made
            // and assigned here.
            profiles.InputField.textComponent = Ui.Text("text", profiles.InputField.gameObject);
            profiles.CreatePanelOkButton = Ui.Button("ok_button", create.gameObject, profiles.CreateNewProfile);
            profiles.CreatePanelCancelButton = Ui.Button("cancel_button", create.gameObject, () => profiles.ActivateCreatePanel(false));

            // the message shows over every panel
            var message = Ui.Panel<Panel>("message_panel", canvas, null);
            profiles.MessagePanel = message;
            profiles.MessageField = Ui.Text("message", message.gameObject);
            // This OK button hides the message by deactivating its object, not through
            // Panel.Close.
            Ui.Button("ok_button", message.gameObject, () => message.gameObject.SetActive(false));
            return self;
        }

        private static Panel BuildGameModePanel(GameObject canvas, Panel menu)
        {
            var self = Ui.Panel<Panel>("game_mode_panel", canvas, menu);
            var gameMode = self.gameObject.AddComponent<GameModePanel>();
            var group = self.gameObject.AddComponent<ToggleGroup>();
            // allowSwitchOff lets the group have all three difficulty toggles off at once.
            group.allowSwitchOff = true;
            gameMode.EasyToggle = Ui.Add<Toggle>("easy_toggle", self.gameObject);
            gameMode.NormalToggle = Ui.Add<Toggle>("normal_toggle", self.gameObject);
            gameMode.HardToggle = Ui.Add<Toggle>("hard_toggle", self.gameObject);
            foreach (var toggle in new[] { gameMode.EasyToggle, gameMode.NormalToggle, gameMode.HardToggle })
                toggle.group = group;
            Ui.Button("ok_button", self.gameObject, () =>
            {
                // The difficulty is applied before the panel closes.
                gameMode.SelectDifficulty();
                self.Close();
            });
            return self;
        }

        private static Panel BuildSettingsPanel(GameObject canvas, Panel menu)
        {
            var self = Ui.Panel<Panel>("settings_panel", canvas, menu);
            var settings = self.gameObject.AddComponent<SettingsPanelControl>();
            var exampleSound = self.gameObject.AddComponent<AudioSource>();
            exampleSound.clip = StartScenes.Clip("example_sound", 1f);
            // The example sound must not start by itself; it plays only through PlayExampleSound.
            exampleSound.playOnAwake = false;
            settings.SoundSlider = Ui.Slider("sound_slider", self.gameObject, 0f, 1f);
            settings.MusicSlider = Ui.Slider("music_slider", self.gameObject, 0f, 1f);
            // Every slider or toggle change reapplies all settings, except the full-screen toggle,
            // which calls ChangeVideoMode instead.
            settings.SoundSlider.onValueChanged.AddListener(_ => settings.ApplySettings());
            settings.MusicSlider.onValueChanged.AddListener(_ => settings.ApplySettings());
            settings.CursorButton = Ui.Toggle("cursor_toggle", self.gameObject, _ => settings.ApplySettings());
            settings.HintsButton = Ui.Toggle("hints_toggle", self.gameObject, _ => settings.ApplySettings());
            settings.FullScreenButton = Ui.Toggle("full_screen_toggle", self.gameObject, _ => settings.ChangeVideoMode());
            Ui.Button("example_sound_button", self.gameObject, settings.PlayExampleSound);
            Ui.Button("close_button", self.gameObject, self.Close);
            return self;
        }

        private static Panel BuildGuidesPanel(GameObject canvas, Panel menu)
        {
            var self = Ui.Panel<Panel>("guides_panel", canvas, menu);
            var guides = self.gameObject.AddComponent<GuidesPanel>();
            Host.SetField(guides, "_levelNumberText", Ui.Text("level_name", self.gameObject));
            Host.SetField(guides, "_levelScreenshot", Ui.Add<Image>("screenshot", self.gameObject));
            Host.SetField(guides, "_walkthroughText", Ui.Text("walkthrough", self.gameObject));
            // The buttons slider ranges from 1 to 70, the same span as the 70 level buttons made
            // below.
            Host.SetField(guides, "_buttonsSlider", Ui.Slider("buttons_slider", self.gameObject, 1f, 70f));
            Host.SetField(guides, "_textSlider", Ui.Slider("text_slider", self.gameObject, 0f, 1f));
            var scroll = Ui.Add<ScrollRect>("buttons_scroll", self.gameObject);
            Host.SetField(guides, "_buttonsScrollbar", Ui.Add<Scrollbar>("buttons_scrollbar", scroll.gameObject));
            Host.SetField(guides, "_textScrollbar", Ui.Add<Scrollbar>("text_scrollbar", self.gameObject));
            var buttons = Ui.Object("buttons", scroll.gameObject);
            for (int level = 1; level <= 70; level++)
            {
                // A for loop shares one variable across iterations, so each lambda needs its own
                // copy; without it every button would call ShowWalkthrough(71), the value left
                // after the loop.
                int number = level;
                Ui.Button("level_" + level, buttons, () => guides.ShowWalkthrough(number));
            }
            // ButtonsTransform is set after the loop, once the buttons object holds all 70 level
            // buttons.
            Host.SetField(guides, "ButtonsTransform", buttons.transform);
            return self;
        }

        // the walkthroughs the guides load from Resources
        public static void RegisterWalkthroughs()
        {
            // Each path gets a factory that builds its WalkthroughItem; levels 1 and 2 have their
            // own goals and amounts.
            Host.RegisterResource("Walkthroughs/Level_1", () => Walkthrough(1, "Goal_food", 30));
            Host.RegisterResource("Walkthroughs/Level_2", () => Walkthrough(2, "Goal_gold", 50));
            // the example's other levels, each with the goal of 3 gold
            foreach (int level in LevelScene.Numbers.Where(level => level > 2))
                Host.RegisterResource("Walkthroughs/Level_" + level, () => Walkthrough(level, "Goal_gold", 3));
        }

        /// <summary>
        /// Makes a WalkthroughItem asset with one objective; for example Walkthrough(2,
        /// "Goal_gold", 50) gives level 2 with an objectives dictionary holding Goal_gold mapped to
        /// 50.
        /// </summary>
        private static WalkthroughItem Walkthrough(int level, string goal, int amount)
        {
            var item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = level;
            item.LevelObjectives = new ObjectivesDictionary { { goal, amount } };
            return item;
        }
    }
}
