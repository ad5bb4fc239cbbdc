/*
 * Drives the main menu's profile screens and checks both the UI and the files under the app data
 * path. ProfilesTests creates, switches and deletes profiles, then uses Host.Quit and Host.Reset
 * to see what loads again after a restart. ProfileErrorTests covers refused names, the limit of
 * six profiles and damaged save files. After finding a button disabled, some tests call
 * ProfilesPanel.CreateNewProfile directly, so the refusal is checked beyond the button.
 */
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProfilesTests : GameTest
    {
        private const string Profiles = "Canvas/profiles_panel";
        private const string Create = Profiles + "/create_panel";

        private static string Welcome => Find<Text>("Canvas/main_menu/welcome_button/text").text;

        /// <summary>
        /// Goes from the main menu to the create panel, types the name, and confirms both creation
        /// and the game mode panel that follows it.
        /// </summary>
        private static void CreateProfile(string name)
        {
            Click("Canvas/main_menu/welcome_button");
            Click(Profiles + "/create_button");
            TypeName(name);
            Click(Create + "/ok_button");
            Click("Canvas/game_mode_panel/ok_button");
        }

        [Fact]
        public void WithNoProfileAPlayerCreatesOneAndItIsLoadedAgainAfterARestart()
        {
            var gc = StartMainMenu();
            // With no saved profile, the create panel opens at once with "Player" filled in.
            Assert.True(IsActive(Create));
            Assert.Equal("Player", Find<InputField>(Create + "/name_input").text);

            // The "!" is dropped from the name; the welcome text adds its own.
            TypeName("Anna!");
            Assert.Equal("Anna", Find<InputField>(Create + "/name_input").text);
            Click(Create + "/ok_button");

            Assert.False(IsActive(Profiles));
            Assert.True(IsActive("Canvas/game_mode_panel"));
            Assert.Equal("Welcome, Anna!", Welcome);
            // Creation writes the shared common.dat and one file named after the profile.
            Assert.True(File.Exists(Path.Combine(gc.AppDataPath, "common.dat")));
            Assert.True(File.Exists(Path.Combine(gc.AppDataPath, "Anna.dat")));

            // After a restart the profile is loaded, and the profiles panel stays closed.
            Host.Quit();
            Host.Reset();
            gc = StartMainMenu();
            Host.Frame();

            Assert.Equal("Anna", gc.Profile.Name);
            Assert.Equal("Welcome, Anna!", Welcome);
            Assert.False(IsActive(Profiles));
        }

        [Fact]
        public void WithSeveralProfilesOneIsActivatedAndAnotherDeleted()
        {
            var gc = StartMainMenu();
            // The first profile is made in the create panel that opens at start.
            TypeName("Anna");
            Click(Create + "/ok_button");
            Click("Canvas/game_mode_panel/ok_button");
            gc.Profile.MusicVolume = 0.25f;
            gc.Profile.SoundVolume = 0.5f;
            CreateProfile("Ben");
            Assert.Equal("Welcome, Ben!", Welcome);
            // Ben does not take Anna's volumes; music starts at 1.
            Assert.Equal(1f, gc.GetSoundManager().MusicVolume);

            Click("Canvas/main_menu/welcome_button");
            // profile_1 holds Anna, the first one made.
            Click(Profiles + "/profile_1");
            Click(Profiles + "/ok_button");

            Assert.Equal("Anna", gc.Profile.Name);
            Assert.Equal("Welcome, Anna!", Welcome);
            // Switching back loads Anna's own music and sound volumes.
            Assert.Equal(0.25f, gc.GetSoundManager().MusicVolume);
            Assert.Equal(0.5f, gc.GetSoundManager().SoundVolume);
            Assert.False(IsActive(Profiles));

            Click("Canvas/main_menu/welcome_button");
            // profile_2 is Ben; deleting him removes his name, his file and the slot's text.
            Click(Profiles + "/profile_2");
            Click(Profiles + "/delete_button");

            Assert.Equal(new[] { "Anna" }, gc.GetProfileManager().CommonGameData.ProfileNames);
            Assert.False(File.Exists(Path.Combine(gc.AppDataPath, "Ben.dat")));
            Assert.Equal("", Find<Text>(Profiles + "/profile_2/text").text);
            Host.Quit();
            Host.Reset();
            // After a restart, the remaining profile is loaded.
            Assert.Equal("Anna", StartMainMenu().Profile.Name);
        }
    }

    public class ProfileErrorTests : GameTest
    {
        private const string Profiles = "Canvas/profiles_panel";
        private const string Create = Profiles + "/create_panel";

        [Fact]
        public void AnEmptyNameCannotBeCreated()
        {
            var gc = StartMainMenu();
            TypeName("");

            // An empty name disables OK, and a direct create call adds nothing either.
            Assert.False(Find<Button>(Create + "/ok_button").interactable);
            Find<ProfilesPanel>(Profiles).CreateNewProfile();
            Assert.Empty(gc.GetProfileManager().CommonGameData.ProfileNames);
        }

        [Fact]
        public void ANameTakenInAnyCaseIsRefused()
        {
            SavedProfiles("Anna");
            var gc = StartMainMenu();
            Click("Canvas/main_menu/welcome_button");
            Click(Profiles + "/create_button");

            // "ANNA" differs from "Anna" only in case and is still refused, with a message.
            TypeName("ANNA");
            Assert.False(Find<Button>(Create + "/ok_button").interactable);
            Find<ProfilesPanel>(Profiles).CreateNewProfile();

            Assert.True(IsActive("Canvas/message_panel"));
            Assert.Equal("A profile with this name already exists.", Find<Text>("Canvas/message_panel/message").text);
            Assert.Equal(new[] { "Anna" }, gc.GetProfileManager().CommonGameData.ProfileNames);
        }

        [Fact]
        public void ASixthProfileIsTheLast()
        {
            SavedProfiles("A", "B", "C", "D", "E", "F");
            var manager = StartMainMenu().GetProfileManager();
            Click("Canvas/main_menu/welcome_button");

            // With six saved, the create button is disabled, and a direct create with "G" still
            // leaves six.
            Assert.False(Find<Button>(Profiles + "/create_button").interactable);
            Find<InputField>(Create + "/name_input").text = "G";
            Find<ProfilesPanel>(Profiles).CreateNewProfile();
            Assert.Equal(6, manager.CommonGameData.ProfileNames.Count);
        }

        [Fact]
        public void ADamagedProfileFileIsToldAndDropped()
        {
            SavedProfiles("Anna");
            // Anna's file is overwritten with text that cannot be read as a profile.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Profiles", "Anna.dat"), "not a profile");

            var gc = StartMainMenu();

            // No profile is loaded; the bad one is reported, taken off the list and its file
            // deleted.
            Assert.False(gc.GetProfileManager().IsProfileLoaded);
            Assert.True(IsActive("Canvas/message_panel"));
            Assert.Equal("These profiles are damaged and have been removed: Anna", Find<Text>("Canvas/message_panel/message").text);
            Assert.Empty(gc.GetProfileManager().CommonGameData.ProfileNames);
            Assert.False(File.Exists(Path.Combine(gc.AppDataPath, "Anna.dat")));

            // the list of profiles cut short by a save that was broken off: the game starts as for a new player
            Host.Quit();
            Host.Reset();
            var common = Path.Combine(gc.AppDataPath, "common.dat");
            // Only the first 10 bytes of common.dat are kept.
            File.WriteAllBytes(common, File.ReadAllBytes(common).Take(10).ToArray());
            gc = StartMainMenu();
            Assert.Empty(gc.GetProfileManager().CommonGameData.ProfileNames);
            // The empty list opens the create panel, as on a first start.
            Assert.True(IsActive(Create));
        }
    }
}
