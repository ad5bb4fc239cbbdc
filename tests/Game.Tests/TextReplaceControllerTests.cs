/*
 * Tests for text lookup from a key=value string table: building a level walkthrough and replacing
 * %key% markers inside a text.
 */
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TextReplaceControllerTests : GameTest
    {
        [Fact]
        public void AWalkthroughIsWrittenFromTheLevelNameGoalsAndGuideTexts()
        {
            UseStrings("Level_name=Level #p", "Goals=Goals:", "Goal_gold=Collect #p gold", "Manual_advice=Advice",
                "Manual_hint=Hint", "Manual_strategy=Strategy", "guide_3_1=Build the farm", "guide_4_1=Another level",
                "guide_3_2=Watch the road", "guide_3_3=Gather wood", "guide_3_4=Open the gate");
            StartGameController();
            var item = ScriptableObject.CreateInstance<WalkthroughItem>();
            item.LevelNumber = 3;
            item.LevelObjectives = new ObjectivesDictionary { { "Goal_gold", 5 }, { "Goal_unknown", 2 } };

            // Carriage returns are dropped so the check works with either line ending.
            var lines = item.GetWalkthroughText().Replace("\r", "").Split('\n');

            // #p takes the level number and the goal count, and an unknown goal key is printed as
            // it is. guide_3_1 to guide_3_4 fall under Advice, Hint and a numbered Strategy, while
            // guide_4_1 belongs to level 4 and is left out.
            Assert.Equal(new[]
            {
                "Level 3", "", "Goals:", " - Collect 5 gold", " - Goal_unknown", "", "Advice", "Build the farm", "",
                "Hint", "Watch the road", "", "Strategy", "1) Gather wood", "2) Open the gate", ""
            }, lines);
        }

        [Fact]
        public void KeysBetweenPercentSignsAreReplacedByTheirTexts()
        {
            UseStrings("Weak_hit=A weak hit", "Head_hit=to the head\\nagain");
            var texts = StartGameController().GetTextReplaceController();

            // The escaped \n in the stored text becomes a real line break, a lone percent sign
            // stays, and an unknown key loses its percent signs.
            Assert.Equal("A weak hit to the head\nagain!", texts.GetText("%Weak_hit% %Head_hit%!"));
            Assert.Equal("50% and Missing_hit", texts.GetText("50% and %Missing_hit%"));
        }
    }
}
