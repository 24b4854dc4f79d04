// Stand-in for the maker's Solribex.Validation guard helpers.
namespace Solribex.Validation;

public static class Requires
{
    public static void NotNull(object? valor, string nome) => ArgumentNullException.ThrowIfNull(valor, nome);
}

public static class Verify
{
    public static void Operation(bool condition, string message)
    {
        if (!condition)
            throw new InvalidOperationException(message);
    }
}
