using JasperFx.CommandLine;

namespace JasperFx.SourceGeneration.Tests.Other;

/// <summary>
/// Shares its simple name with the input in the parent namespace.
/// </summary>
public class MembersInput
{
    public string Target = "";
}

public class MembersCommand : JasperFxCommand<MembersInput>
{
    public override bool Execute(MembersInput input) => true;
}
