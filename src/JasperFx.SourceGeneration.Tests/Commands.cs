/*
 * Declares sample inputs and commands for the parser tests. Each is shaped to exercise one binding
 * rule: positional arguments, flags with aliases, value conversions, inherited and attributed
 * members, and types left without a parser. AbstractOnlyInput belongs only to an abstract command.
 * UnboundInput has no settable member. The tests expect neither of them to be registered.
 */
using JasperFx.CommandLine;

namespace JasperFx.SourceGeneration.Tests;

public enum Color
{
    Red,
    Green,
    Blue
}

public class ArgumentsInput
{
    public string Name { get; set; } = "";
    public int Count { get; set; }
    public Color Color { get; set; }
    public List<string> Rest { get; set; } = new();
}

public class ArgumentsCommand : JasperFxCommand<ArgumentsInput>
{
    public override bool Execute(ArgumentsInput input) => true;
}

public class FlagsInput
{
    public string NameFlag { get; set; } = "";
    public int LogLevelFlag { get; set; }

    [FlagAlias("environment", 'e')]
    public string Env { get; set; } = "";

    [FlagAlias('x')]
    public string ExtraFlag { get; set; } = "";

    [FlagAlias("port", true)]
    public int PortFlag { get; set; }

    public bool VerboseFlag { get; set; }
    public List<string> TagsFlag { get; set; } = new();
    public Dictionary<string, string>? SettingsFlag { get; set; }
}

public class FlagsCommand : JasperFxAsyncCommand<FlagsInput>
{
    public override Task<bool> Execute(FlagsInput input) => Task.FromResult(true);
}

public class ConversionsInput
{
    public string TextFlag { get; set; } = "";
    /// <summary>
    /// Starts as Red, so a null after parsing shows that the NULL token was converted.
    /// </summary>
    public Color? ShadeFlag { get; set; } = Color.Red;
    public Guid IdFlag { get; set; }
    public DateTime WhenFlag { get; set; }
    public TimeSpan DelayFlag { get; set; }
    public int? LimitFlag { get; set; }
    public List<Color> ColorsFlag { get; set; } = new();
}

public class ConversionsCommand : JasperFxCommand<ConversionsInput>
{
    public override bool Execute(ConversionsInput input) => true;
}

public class BaseInput
{
    public bool DebugFlag { get; set; }
}

public class MembersInput : BaseInput
{
    /// <summary>
    /// A public field rather than a property; the tests expect it bound as the first positional
    /// argument.
    /// </summary>
    public string Target = "";

    [IgnoreOnCommandLine]
    public string Secret { get; set; } = "";

    [Description("How many times")]
    public int RepeatFlag { get; set; }

    /// <summary>
    /// The escaped backslash, newline and quotes let the tests check that the description reaches
    /// the handler unchanged.
    /// </summary>
    [Description("Kept in C:\\logs\n\"as is\"")]
    public string[] FilesFlag { get; set; } = [];

    /// <summary>
    /// With a private setter here and init-only below, the tests expect no handler for either
    /// member.
    /// </summary>
    public string Owner { get; private set; } = "";
    public string Origin { get; init; } = "";
}

/// <summary>
/// An abstract generic layer between a command and JasperFxCommand; MembersCommand derives through
/// it and its input is still expected to be registered.
/// </summary>
public abstract class CommandBase<TInput> : JasperFxCommand<TInput>
{
}

public class MembersCommand : CommandBase<MembersInput>
{
    public override bool Execute(MembersInput input) => true;
}

public class AbstractOnlyInput
{
    public string Name { get; set; } = "";
}

public abstract class AbstractOnlyCommand : JasperFxCommand<AbstractOnlyInput>
{
}

public class UnboundInput
{
    public string Name { get; } = "";
}

public class UnboundCommand : JasperFxCommand<UnboundInput>
{
    public override bool Execute(UnboundInput input) => true;
}
