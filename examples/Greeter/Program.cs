/*
 * Parses the arguments into GreetInput and runs the greeting; a usage error or a failed run exits
 * with 1.
 */
using Greeter;
using JasperFx.CommandLine.Parsing;

GreetInput input;
try
{
    input = InputParser.Parse<GreetInput>(args);
}
catch (ArgumentException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

return new GreetCommand().Execute(input) ? 0 : 1;
