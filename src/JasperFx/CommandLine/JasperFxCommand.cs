namespace JasperFx.CommandLine;

/// <summary>
/// A command that runs synchronously on its parsed input. The source generator writes a parser for
/// <typeparamref name="TInput"/> for every concrete class deriving from this one.
/// </summary>
public abstract class JasperFxCommand<TInput>
{
    /// <summary>
    /// Runs the command; true means it succeeded.
    /// </summary>
    public abstract bool Execute(TInput input);
}
