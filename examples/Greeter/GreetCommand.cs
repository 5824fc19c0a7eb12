/*
 * Defines the options of a greeting command and prints from them. Execute refuses an empty Name.
 * It then greets Name and each friend in turn with the chosen greeting, upper-cased when Loud is
 * set, and last lists any tags and extra pairs.
 */
using JasperFx.CommandLine;

namespace Greeter;

public class GreetInput
{
    [Description("Who to greet first")]
    public string Name { get; set; } = "";

    public List<string> Friends { get; set; } = new();

    public string GreetingFlag { get; set; } = "Hello";

    [FlagAlias("shout", 's')]
    public bool Loud { get; set; }

    public List<string> TagsFlag { get; set; } = new();

    public Dictionary<string, string>? ExtrasFlag { get; set; }
}

public class GreetCommand : JasperFxCommand<GreetInput>
{
    public override bool Execute(GreetInput input)
    {
        if (input.Name == "")
        {
            Console.Error.WriteLine("Say whom to greet.");
            return false;
        }

        foreach (var name in input.Friends.Prepend(input.Name))
        {
            var line = $"{input.GreetingFlag}, {name}!";
            Console.WriteLine(input.Loud ? line.ToUpperInvariant() : line);
        }

        if (input.TagsFlag.Count > 0) Console.WriteLine($"Tags: {string.Join(", ", input.TagsFlag)}");
        // ExtrasFlag stays null unless its flag was used, so an empty dictionary stands in for it
        // here.
        foreach (var (key, value) in input.ExtrasFlag ?? new Dictionary<string, string>())
        {
            Console.WriteLine($"{key} = {value}");
        }

        return true;
    }
}
