using System;
using System.IO;
using Seagull.BarTender.Print;
using Xunit;

namespace MobilePrinting.Tests
{
    /// <summary>The minimum-length rules that the labeling page checks before it prints.</summary>
    public class FormatDataValidatorTests
    {
        private static LabelFormat Format(string promptMinimum, string promptValue, string queryValue)
        {
            string file = Path.Combine(Path.GetTempPath(), "wps-format-" + Guid.NewGuid().ToString("N") + ".btw");
            File.WriteAllText(file,
                "<LabelFormat><Prompts><Prompt Name='Lot' Value='" + promptValue + "' /><Prompt Name='Note' Value='' /><Layout><PROMPTSCREEN><OBJECTS>" +
                "<EDITBOX><NAME>Note</NAME></EDITBOX>" +
                "<EDITBOX><NAME>Lot</NAME>" + promptMinimum + "</EDITBOX></OBJECTS></PROMPTSCREEN></Layout></Prompts>" +
                "<QueryPrompts><QueryPrompt Name='Batch' Value='" + queryValue + "' /><Validation><QueryPromptRules><QueryPrompt Name='Batch'>" +
                "<Minimum Enabled='true'><Warn>true</Warn><CharacterCount>4</CharacterCount><PadSide>Right</PadSide><PadCharacters>x</PadCharacters></Minimum>" +
                "</QueryPrompt></QueryPromptRules></Validation></QueryPrompts></LabelFormat>");
            return new LabelFormat(file);
        }

        private const string LotMinimum = "<Minimum enabled='true'><Warn>true</Warn><CharacterCount>3</CharacterCount><PadSide>left</PadSide><PadCharacters>0</PadCharacters></Minimum>";

        [Fact]
        public void ShortPromptIsReportedBeforeShortQueryPrompt()
        {
            string failed;
            Minimum minimum = FormatDataValidator.CheckMinimums(Format(LotMinimum, "12", "12"), out failed);

            Assert.Equal("Lot", minimum.BTName);
            Assert.Equal(Minimum.PadSideOptions.Left, minimum.PadSide);
            Assert.Equal("12", failed);
        }

        [Fact]
        public void QueryPromptMinimumAppliesWhenPromptsPass()
        {
            string failed;
            Minimum minimum = FormatDataValidator.CheckMinimums(Format(LotMinimum, "123", "123"), out failed);

            Assert.Equal("Batch", minimum.BTName);
            Assert.Equal(Minimum.ControlTypeOptions.QueryPrompt, minimum.ControlType);
            Assert.Null(FormatDataValidator.CheckMinimums(Format(LotMinimum, "123", "1234"), out failed));
            Assert.Null(failed);
        }

        [Fact]
        public void MinimumWithoutWarningOrPadCharacterIsNoRule()
        {
            string failed;
            string noWarn = LotMinimum.Replace("<Warn>true</Warn>", "<Warn>false</Warn>");
            string noPad = LotMinimum.Replace("<PadCharacters>0</PadCharacters>", "<PadCharacters></PadCharacters>");

            Assert.Equal("Batch", FormatDataValidator.CheckMinimums(Format(noWarn, "1", "1"), out failed).BTName);
            Assert.Equal("Batch", FormatDataValidator.CheckMinimums(Format(noPad, "1", "1"), out failed).BTName);
        }
    }
}
