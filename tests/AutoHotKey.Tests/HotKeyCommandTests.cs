/*
 * Checks the trigger lookup of HotKeyCommand without a window or database: TryGetByTriggerText
 * picks a command type and its attribute from the typed text, and TryExtractPrefix then splits out
 * the table prefix and whether an extender suffix was typed. Text that matches no trigger yields
 * false and null outputs, and a trigger with no prefix part matches but extracts nothing.
 */
using AutoHotKey.Command;
using Xunit;

namespace AutoHotKey.Tests
{
    public class HotKeyCommandTests
    {
        [Theory]
        [InlineData("sind", typeof(SelectCommand), "ind", false)]
        [InlineData("ljorge", typeof(LeftJoinCommand), "org", true)]
        [InlineData("inde", typeof(TableExpansionByPrefixCommand), "ind", true)]
        [InlineData("ind_first", typeof(ColumnExpansionByPrefixCommand), "ind", false)]
        [InlineData("siind", typeof(SelectInCommand), "ind", false)]
        public void TriggerTextPicksTheCommandAndItsPrefix(string triggerText, System.Type expectedType, string expectedPrefix, bool expectedExtender)
        {
            Assert.True(HotKeyCommand.TryGetByTriggerText(triggerText, out var type, out var attribute));
            Assert.Equal(expectedType, type);
            // The prefix is read from the same text that picked the command, so both calls get the
            // whole typed text.
            Assert.True(attribute.TryExtractPrefix(triggerText, out var prefix, out var extender));
            Assert.Equal(expectedPrefix, prefix);
            Assert.Equal(expectedExtender, extender);
        }

        [Fact]
        public void TriggerWithoutPrefixMatchesButYieldsNoPrefix()
        {
            Assert.True(HotKeyCommand.TryGetByTriggerText("k?", out var type, out var attribute));
            Assert.Equal(typeof(SelectByAnonymousKeyCommand), type);
            // "k?" has no prefix, so extraction fails even though the trigger matched.
            Assert.False(attribute.TryExtractPrefix("k?", out _, out _));
        }

        [Theory]
        [InlineData("from")]
        [InlineData("sindex")]
        public void TextThatMatchesNoTriggerPicksNothing(string text)
        {
            Assert.False(HotKeyCommand.TryGetByTriggerText(text, out var type, out var attribute));
            Assert.Null(type);
            Assert.Null(attribute);
        }
    }
}
