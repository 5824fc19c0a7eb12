namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A parser that the source generator writes for one input type.
/// </summary>
public interface IGeneratedInputParser
{
    Type InputType { get; }

    /// <summary>
    /// New handlers, one per bindable member, in member order.
    /// </summary>
    List<ITokenHandler> BuildHandlers();
}
