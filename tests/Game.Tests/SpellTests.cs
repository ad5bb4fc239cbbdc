/*
 * Level 6 tests for the altars, the weather cycle and the fields bonus, plus rule tests for
 * effects and the altar indicator. The weather test steps time in 5-second blocks through day,
 * night, drought and day again. It checks which objects are blocked and how the field's cooldown
 * changes. The bonus test loads the level from a saved profile, and the rule tests apply an effect
 * directly to one worker and drive an altar's state by name.
 */
using System.Linq;
using Example;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SpellTests : LevelTest
    {
        [Fact]
        public void TheAltarsSpeedTheWorkersUpForTheSpellsTimeAndBreakTheStones()
        {
            StartLevel(6);
            StartPlaying();
            var workers = Object.FindObjectsOfType<Worker>();

            ClickObject("speed_altar");
            Assert.True(Host.RunUntil(() => workers[0].CharacterController.HasActiveEffect(typeof(FastEffect)), 600, 0.1f));
            // Every worker gets the 50 percent buff, not only the first one the wait looked at.
            Assert.All(workers, w => Assert.Equal(50f, w.CharacterController.SpeedPercentBuff));
            Host.Run(3.5f, 0.1f);
            // 3.5 seconds later the buff is gone from all workers, so the spell's time has run
            // out.
            Assert.All(workers, w => Assert.Equal(0f, w.CharacterController.SpeedPercentBuff));

            // The break altar is clicked only once a worker is free again after the speed spell.
            Assert.True(Host.RunUntil(() => workers.Any(w => w.IsFree()), 600, 0.1f));
            ClickObject("break_altar");
            Assert.True(Host.RunUntil(() => LevelObject("stone_1").CurrentStateData == null, 600, 0.1f));
            // One cast clears both stones: stone_2 is cleared and unclickable without being
            // clicked.
            Assert.Null(LevelObject("stone_2").CurrentStateData);
            Assert.True(LevelObject("stone_2").MouseEvents.IsInteractionDisabled);
            // Unity names an instantiated copy with a (Clone) suffix, so finding this object shows
            // the cast spawned dust.
            Assert.NotNull(GameObject.Find("dust(Clone)"));
        }

        [Fact]
        public void TheNightSilencesTheAltarsAndTheDroughtDriesTheFieldUntilItPasses()
        {
            StartLevel(6);
            StartPlaying();
            var weather = CLevelController.Instance.WeatherController;
            var field = LevelObject("field");
            Assert.Equal(WeatherTypes.DAY, weather.ActiveWeather);
            Assert.False(IsActive("Level/field/drought_holder/drought"));

            Host.Run(5f, 0.1f);
            // After 5 seconds day turns to night, and night blocks the speed altar and shows its
            // blocked indicator.
            Assert.Equal(WeatherTypes.NIGHT, weather.ActiveWeather);
            Assert.True(LevelObject("speed_altar").MouseEvents.IsInteractionDisabled);
            Assert.True(IsActive("Level/speed_altar/indicator/blocked"));

            Host.Run(5f, 0.1f);
            // After another 5 seconds the drought comes, the altar is usable again and the field
            // shows its drought.
            Assert.Equal(WeatherTypes.DROUGHT, weather.ActiveWeather);
            Assert.False(LevelObject("speed_altar").MouseEvents.IsInteractionDisabled);
            Assert.False(IsActive("Level/speed_altar/indicator/blocked"));
            Assert.True(IsActive("Level/field/drought_holder/drought"));
            Host.Run(0.5f, 0.1f);
            Hover("field/drought_holder/drought");
            Assert.Equal("Drought", Find<Text>("Level/bubble/title").text);
            // During the drought the field's cooldown is 20, against 10 on a clear day.
            Assert.Equal(20f, field.StatesApi.GetStateByName("cooldown").WorkTime);

            Host.Run(5f, 0.1f);
            // When the drought passes without being dug out, the cooldown goes back to 10.
            Assert.Equal(WeatherTypes.DAY, weather.ActiveWeather);
            Assert.False(IsActive("Level/field/drought_holder/drought"));
            Assert.Equal(10f, field.StatesApi.GetStateByName("cooldown").WorkTime);

            // each drought after it is dug out, and the field gets its cooldown back at once
            for (int drought = 0; drought < 2; drought++)
            {
                // Waiting for day first makes each pass meet a new drought instead of the one just
                // handled.
                Assert.True(Host.RunUntil(() => weather.ActiveWeather == WeatherTypes.DAY, 200, 0.1f));
                Assert.True(Host.RunUntil(() => weather.ActiveWeather == WeatherTypes.DROUGHT, 200, 0.1f));
                Host.Run(0.5f, 0.1f);
                Assert.Equal(20f, field.StatesApi.GetStateByName("cooldown").WorkTime);
                ClickObject("field/drought_holder/drought");
                Assert.True(Host.RunUntil(() => field.StatesApi.GetStateByName("cooldown").WorkTime == 10f, 40, 0.1f));
                // The weather is still drought when the cooldown is back at 10, so clicking the
                // drought restored it early.
                Assert.Equal(WeatherTypes.DROUGHT, weather.ActiveWeather);
            }
        }

        [Fact]
        public void TheFieldsBonusShortensTheFieldsCooldown()
        {
            SavedProfile(gc => gc.Profile.ActivateBonus(BonusTypes.FIELDS_COOLDOWN_DOWN), "Anna");
            LoadLevel(6);

            // 5 is half the 10 that the same field's cooldown has without the bonus.
            Assert.Equal(5f, LevelObject("field").StatesApi.GetStateByName("cooldown").WorkTime);
        }
    }
}

namespace Game.Tests
{
    public class SpellRuleTests : LevelTest
    {
        [Fact]
        public void CastingTheSameEffectAgainStartsItsTimeOver()
        {
            StartLevel();
            var character = Object.FindObjectsOfType<Worker>().First().CharacterController;
            // The same effect is applied again 1.5 seconds into its 2 seconds.
            character.ApplyEffect(new FastEffect(character, 2f, 50f));
            Host.Run(1.5f, 0.1f);
            character.ApplyEffect(new FastEffect(character, 2f, 50f));
            Host.Run(1.5f, 0.1f);

            // At 3 seconds the first cast would have ended at 2, yet the buff is 50 (not 100, so
            // the casts do not stack), so the second cast restarted the time. It ends at 3.5,
            // which is why the buff is 0 at 4.
            Assert.Equal(50f, character.SpeedPercentBuff);
            Host.Run(1f, 0.1f);
            Assert.Equal(0f, character.SpeedPercentBuff);
        }

        [Fact]
        public void ABrokenAltarShowsItUntilItsStateChangesAgain()
        {
            StartLevel(6);
            var altar = LevelObject("speed_altar");
            var indicator = altar.GetComponentInChildren<AltarIndicator>();

            // Break is called while the altar is in cast_duration, and ResetMe then hides the
            // broken mark again.
            altar.StatesApi.SetStateByName("cast_duration");
            indicator.Break();
            Assert.True(indicator.BrokenIndicator.activeSelf);
            altar.StatesApi.ResetMe();
            Assert.False(indicator.BrokenIndicator.activeSelf);
        }
    }
}
