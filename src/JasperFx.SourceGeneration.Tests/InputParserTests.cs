/*
 * Checks the parsers registered for the sample inputs in two ways: by running InputParser.Parse on
 * token arrays and inspecting the bound members, and by reading handler lists straight from
 * GeneratedParserRegistry. Together the tests fix which types get a parser, the order and naming
 * of handlers, the value conversions, and that bad usage raises ArgumentException naming the
 * offending token.
 */
using Xunit;
using JasperFx.CommandLine.Parsing;

namespace JasperFx.SourceGeneration.Tests;

public class InputParserTests
{
    [Fact]
    public void registers_a_parser_for_each_concrete_command_input()
    {
        Assert.NotNull(GeneratedParserRegistry.TryGetHandlers(typeof(ArgumentsInput)));
        Assert.NotNull(GeneratedParserRegistry.TryGetHandlers(typeof(FlagsInput)));
        Assert.NotNull(GeneratedParserRegistry.TryGetHandlers(typeof(MembersInput)));
        // This type shares the simple name MembersInput with the one above, so the two
        // registrations must stay apart.
        Assert.NotNull(GeneratedParserRegistry.TryGetHandlers(typeof(Other.MembersInput)));

        Assert.Null(GeneratedParserRegistry.TryGetHandlers(typeof(AbstractOnlyInput)));
        Assert.Null(GeneratedParserRegistry.TryGetHandlers(typeof(UnboundInput)));
    }

    [Fact]
    public void binds_positional_arguments_in_member_order()
    {
        // "-5" starts with a dash yet binds to the numeric Count, because a numeric argument
        // accepts a negative number; Rest then takes "x" and "y".
        var input = InputParser.Parse<ArgumentsInput>(["bob", "-5", "Blue", "x", "y"]);

        Assert.Equal("bob", input.Name);
        Assert.Equal(-5, input.Count);
        Assert.Equal(Color.Blue, input.Color);
        Assert.Equal(["x", "y"], input.Rest);
    }

    [Fact]
    public void binds_value_flags_by_long_short_and_alias_names()
    {
        // ExtraFlag is named twice, through --extra and then its alias -x, so the later value "b"
        // is the one kept.
        var input = InputParser.Parse<FlagsInput>(
            ["--name", "bob", "-l", "3", "-e", "prod", "--extra", "a", "-x", "b", "--port", "80"]);

        Assert.Equal("bob", input.NameFlag);
        Assert.Equal(3, input.LogLevelFlag);
        Assert.Equal("prod", input.Env);
        Assert.Equal("b", input.ExtraFlag);
        Assert.Equal(80, input.PortFlag);

        Assert.Equal(3, InputParser.Parse<FlagsInput>(["--log-level", "3"]).LogLevelFlag);
        Assert.Equal("prod", InputParser.Parse<FlagsInput>(["--environment", "prod"]).Env);
        // PortFlag's alias is long-form only, and FlagsInput has no positional member, so no
        // handler takes "-p".
        Assert.Throws<ArgumentException>(() => InputParser.Parse<FlagsInput>(["-p", "80"]));
    }

    [Fact]
    public void binds_boolean_enumerable_and_dictionary_flags()
    {
        var input = InputParser.Parse<FlagsInput>(
            ["-v", "--tags", "a", "b", "--settings", "k=v", "-s", "x=1=2"]);

        Assert.True(input.VerboseFlag);
        Assert.Equal(["a", "b"], input.TagsFlag);
        Assert.Equal(new Dictionary<string, string> { ["k"] = "v", ["x"] = "1=2" }, input.SettingsFlag);
    }

    [Fact]
    public void converts_flag_values()
    {
        var id = Guid.NewGuid();
        var input = InputParser.Parse<ConversionsInput>(
        [
            "--text", "EMPTY", "--shade", "NULL", "--id", id.ToString(), "--when", "2026-12-13T10:30:00",
            "--delay", "01:02:03", "--limit", "7", "--colors", "Green", "Blue"
        ]);

        Assert.Equal("", input.TextFlag);
        Assert.Null(input.ShadeFlag);
        Assert.Equal(id, input.IdFlag);
        Assert.Equal(new DateTime(2026, 12, 13, 10, 30, 0), input.WhenFlag);
        Assert.Equal(new TimeSpan(1, 2, 3), input.DelayFlag);
        Assert.Equal(7, input.LimitFlag);
        Assert.Equal([Color.Green, Color.Blue], input.ColorsFlag);
        Assert.Equal(Color.Green, InputParser.Parse<ConversionsInput>(["--shade", "Green"]).ShadeFlag);
    }

    [Fact]
    public void binds_fields_and_base_members_and_skips_ignored_ones()
    {
        var input = InputParser.Parse<MembersInput>(["home", "--repeat", "2", "--debug", "--files", "a", "b"]);

        Assert.Equal("home", input.Target);
        Assert.Equal(2, input.RepeatFlag);
        Assert.True(input.DebugFlag);
        Assert.Equal(["a", "b"], input.FilesFlag);
        Assert.Equal("away", InputParser.Parse<Other.MembersInput>(["away"]).Target);

        var handlers = GeneratedParserRegistry.TryGetHandlers(typeof(MembersInput))!;
        // The derived type's own members come first in declaration order, then the inherited
        // DebugFlag; Secret, Owner and Origin get no handler.
        Assert.Equal(["Target", "RepeatFlag", "FilesFlag", "DebugFlag"], handlers.Select(h => h.MemberName));
        // A member without a Description attribute carries its member name instead.
        Assert.Equal(["Target", "How many times", "Kept in C:\\logs\n\"as is\"", "DebugFlag"],
            handlers.Select(h => h.Description));
    }

    [Theory]
    [InlineData("--nope")]
    [InlineData("stray")]
    [InlineData("--name")]
    [InlineData("--settings", "novalue")]
    public void refuses_bad_usage_naming_the_token(params string[] args)
    {
        var error = Assert.Throws<ArgumentException>(() => InputParser.Parse<FlagsInput>(args));

        Assert.Contains(args[^1], error.Message);
    }
}
